/*
 * The one ads manager of the game, reached as Singleton<AAdsManager>.Instance. Subclasses decide
 * which ad network serves each request; this base holds the player's ad flags and the signals the
 * game listens to, and turns the networks' callbacks into those signals.
 */
using System.Collections.Generic;
using DorlaVia.Utils;
using strange.extensions.signal.impl;

namespace DorlaVia.Adverts
{
    public abstract class AAdsManager : Singleton<AAdsManager>
    {
        /// <summary>
        /// How many matches pass between interstitials; set from the server's title data.
        /// </summary>
        public int MatchesPlayedForInterstitial = 5;

        private readonly Signal<string, bool> _onRewardedVideoResultSignal = new Signal<string, bool>();
        private readonly Signal<bool> _onRewardedVideoAvailabilityChangeSignal = new Signal<bool>();
        private readonly Signal _onInterstitialClosedSignal = new Signal();
        private readonly Signal<bool> _onBannerVisibilityChangSignal = new Signal<bool>();

        /// <summary>
        /// Set for premium players; interstitials are then not shown.
        /// </summary>
        public bool HasRemoveAds { get; set; }

        /// <summary>
        /// Set for developer accounts; managers with mock adverts then serve the mock ads first.
        /// </summary>
        public bool IsDeveloper { get; set; }

        /// <summary>
        /// True from the moment a rewarded video is shown until its result arrives.
        /// </summary>
        public bool IsRewardedVideoPlaying { get; private set; }

        /// <summary>
        /// Dispatches the location ID a video was shown for and whether it was watched to the end.
        /// </summary>
        public Signal<string, bool> OnRewardedVideoResultSignal
        {
            get { return _onRewardedVideoResultSignal; }
        }

        public Signal<bool> OnRewardedVideoAvailabilityChangeSignal
        {
            get { return _onRewardedVideoAvailabilityChangeSignal; }
        }

        public Signal OnInterstitialClosedSignal
        {
            get { return _onInterstitialClosedSignal; }
        }

        public Signal<bool> OnBannerVisibilityChangSignal
        {
            get { return _onBannerVisibilityChangSignal; }
        }

        public abstract bool IsRewardedVideoReady { get; }

        public abstract bool IsInterstitialReady { get; }

        public abstract bool IsBannerReady { get; }

        /// <summary>
        /// The real ad networks this manager serves from (mock adverts are not listed).
        /// </summary>
        public abstract List<AAdverts> GetAdverts();

        /// <summary>
        /// Shows a rewarded video under the caller's location ID; the result comes later through
        /// OnRewardedVideoResultSignal with the same ID. Returns false when no video is ready.
        /// </summary>
        public abstract bool ShowRewardedVideoIfReady(string locationID);

        public abstract bool ShowInterstitialIfReady(string sourceForAnalytics);

        public abstract bool ShowBannerIfReady(BannerPosition position, BannerSize size = BannerSize.STANDARD);

        public abstract void HideBanner(BannerPosition position);

        protected virtual void OnRewardedVideoWatchResult(string uniqueVideoID, bool completed)
        {
            _onRewardedVideoResultSignal.Dispatch(uniqueVideoID, completed);
        }

        protected virtual void OnRewardedVideoAvailabilityChange(bool available)
        {
            _onRewardedVideoAvailabilityChangeSignal.Dispatch(available);
        }

        protected virtual void OnRewardedVideoPlayingChange(bool playing)
        {
            IsRewardedVideoPlaying = playing;
        }

        /// <summary>
        /// Nothing in the game waits for interstitials to load: they are shown only when ready.
        /// </summary>
        protected virtual void OnInterstitialLoaded(bool loaded)
        {
        }

        protected virtual void OnInterstitialClosed()
        {
            _onInterstitialClosedSignal.Dispatch();
        }

        protected virtual void OnBannerVisibilityChange(bool visible)
        {
            _onBannerVisibilityChangSignal.Dispatch(visible);
        }
    }
}
