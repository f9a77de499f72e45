/*
 * One ad network's interstitials, as the ads managers drive them: load one, show it when ready and
 * hear when it closes.
 */
using strange.extensions.signal.impl;

namespace DorlaVia.Adverts
{
    public interface IInterstitialAds
    {
        /// <summary>
        /// Dispatches whether an interstitial is loaded each time a load finishes or a show uses it up.
        /// </summary>
        Signal<bool> OnInterstitialLoadedChangeSignal { get; }

        /// <summary>
        /// Dispatched when a shown interstitial has been closed by the player.
        /// </summary>
        Signal OnInterstitialClosedSignal { get; }

        void Load(string adTag = null);

        /// <summary>
        /// Shows a loaded interstitial and returns true, or returns false when none is ready.
        /// </summary>
        bool ShowIfReady(string adTag = null);

        bool IsLoaded(string adTag = null);
    }
}
