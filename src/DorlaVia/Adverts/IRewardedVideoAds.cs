/*
 * One ad network's rewarded videos, as the ads managers drive them: load a video, show it under a
 * video ID chosen by the caller, and hear back whether that ID earned its reward.
 */
using strange.extensions.signal.impl;

namespace DorlaVia.Adverts
{
    public interface IRewardedVideoAds
    {
        /// <summary>
        /// Dispatches whether a video is loaded each time a load finishes or a shown video uses it up.
        /// </summary>
        Signal<bool> OnVideoLoadedChangeSignal { get; }

        /// <summary>
        /// Dispatches the video ID given to ShowIfReady and true when the video was watched to the
        /// end, false when it was skipped.
        /// </summary>
        Signal<string, bool> OnVideoWatchResultSignal { get; }

        void Load(string adTag = null);

        /// <summary>
        /// Shows a loaded video and returns true, or returns false when none is ready.
        /// </summary>
        bool ShowIfReady(string uniqueVideoID, string adTag = null);

        bool IsLoaded(string adTag = null);
    }
}
