// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): a plain stand-in ad service. An ad
// loads on the next frame (it fails to load without a network); shown, it opens, plays at once, is
// watched to the end (a rewarded video reports its reward) and closes, all during Show.
using System;
using Stubs.Ads;
using Stubs.Engine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            UnityEngine.Debug.Log("[GoogleMobileAds] initialized for app " + appId);
        }
    }

    /// <summary>The SDK's one shared rewarded-video object.</summary>
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;
        private readonly StandInAd _ad = new StandInAd("rewarded video");

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RewardBasedVideoAd();
                }
                return _instance;
            }
        }

        /// <summary>Drops the shared object, its ad and its handlers (a fresh start).</summary>
        internal static void ResetInstance()
        {
            _instance = null;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _ad.Load(adUnitId,
                () => Raise(OnAdLoaded, EventArgs.Empty),
                message => Raise(OnAdFailedToLoad, new AdFailedToLoadEventArgs { Message = message }));
        }

        public bool IsLoaded()
        {
            return _ad.IsLoaded;
        }

        public void Show()
        {
            if (!_ad.TakeForShow())
            {
                return;
            }
            Raise(OnAdOpening, EventArgs.Empty);
            Raise(OnAdStarted, EventArgs.Empty);
            Raise(OnAdRewarded, new Reward { Type = AdService.RewardType, Amount = AdService.RewardAmount });
            Raise(OnAdClosed, EventArgs.Empty);
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private readonly StandInAd _ad = new StandInAd("interstitial");

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            _ad.Load(_adUnitId,
                () => Raise(OnAdLoaded, EventArgs.Empty),
                message => Raise(OnAdFailedToLoad, new AdFailedToLoadEventArgs { Message = message }));
        }

        public bool IsLoaded()
        {
            return _ad.IsLoaded;
        }

        public void Show()
        {
            if (!_ad.TakeForShow())
            {
                return;
            }
            Raise(OnAdOpening, EventArgs.Empty);
            Raise(OnAdClosed, EventArgs.Empty);
        }

        /// <summary>Drops the ad; it loads no more and cannot be shown.</summary>
        public void Destroy()
        {
            _ad.Destroy();
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
