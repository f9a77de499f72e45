using Assets.Scripts.Core;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Mobile.Adverts;
using Assets.Scripts.Mobile.Adverts.AdMob;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.ExternalAssets.DorlaVia.View.Window;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    /// <summary>
    /// Picks ads from three tiers in this order: FirstPriority, then MiddleRoundRobin, then
    /// BackFill. The first loaded one wins. Banners use only Adverts.
    /// </summary>
    public class MobileManager : Singleton<MobileManager>
    {
        public int MatchesPlayedForInterstitial = 5;
        /// <summary>
        /// Number of interstitial attempts between cross-promo attempts. With 5, calls one to five
        /// show ads and the sixth tries a cross promo.
        /// </summary>
        public int AdvertVSPromoRatio = 5;

        public NotificationsManager NotificationsManager;
        public bool StopShowInterstitialAd;

        [Header("Adverts")]
        public AAdverts[] FirstPriority;
        public AAdverts[] MiddleRoundRobin;
        public AAdverts[] BackFill;

        [Space(10)]
        public AAdverts Adverts;
        /// <summary>
        /// Start and DisableHighFloorAdmobVideo cast RewardedVideo on these two to
        /// AdMobRewardedVideoAds. Both fields must be assigned, and a different type throws
        /// InvalidCastException.
        /// </summary>
        public AAdverts AdmobHFloorAdverts;
        public AAdverts AdmobAdverts;
        public AAdverts AdColonyAdverts;
        public AAdverts UnityAdverts;
        public AAdverts OguryAdverts;

        private int _crossPromoCounter;
        private int _roundRobinIndex;

        private Signal<bool> _onVideoLoadedChangeSignal = new Signal<bool>();
        private Signal<string, bool> _onRewardedVideoCompletedSignal = new Signal<string, bool>();

        private Signal<bool> _onInterstitialLoadedSignal = new Signal<bool>();
        private Signal _onInterstitialClosedSignal = new Signal();
        
        public bool IsInterstitialReady
        {
            get { return GetHighestPriorityLoadedInterstitial() != null; }
        }

        public bool IsRewardedVideoReady
        {
            get { return GetHighestPriorityLoadedVideo() != null; }
        }

        public bool IsBannerReady
        {
            get
            {
                return Adverts != null && Adverts.Banner != null && Adverts.Banner.IsBannerLoaded(BannerPosition.Top);
            }
        }

        public Signal<bool> OnVideoLoadedChangeSignal
        {
            get { return _onVideoLoadedChangeSignal; }
        }

        private void OnVideoLoadedChange(bool loaded)
        {
            _onVideoLoadedChangeSignal.Dispatch(loaded);
        }

        public Signal<string, bool> OnRewardedVideoCompletedSignal
        {
            get { return _onRewardedVideoCompletedSignal; }
        }

        private void OnVideoWatchResult(string uniqueVideoID, bool completed)
        {
            _onRewardedVideoCompletedSignal.Dispatch(uniqueVideoID, completed);
        } 

        public Signal<bool> OnInterstitialLoadedSignal
        {
            get { return _onInterstitialLoadedSignal; }
        }

        private void OnInterstitialLoaded(bool loaded)
        {
            _onInterstitialLoadedSignal.Dispatch(loaded);
        }

        public Signal OnInterstitialClosedSignal
        {
            get { return _onInterstitialClosedSignal; }
        }

        private void OnInterstitialClosed()
        {
            _onInterstitialClosedSignal.Dispatch();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected void Start()
        {
            // Every tier entry must be non-null here, because LinkAdvertSignals dereferences each
            // one even though the lookups skip nulls. An entry listed twice is linked twice and
            // forwards each event twice.
            LinkSignalsInPriorityArray(FirstPriority);
            LinkSignalsInPriorityArray(MiddleRoundRobin);
            LinkSignalsInPriorityArray(BackFill);

            if (AdmobHFloorAdverts.RewardedVideo != null)
            {
                AdMobRewardedVideoAds admobHFloorVideo = (AdMobRewardedVideoAds)AdmobHFloorAdverts.RewardedVideo;
                // The failure may have fired before Start, when a listener would miss it, so check
                // the flag first.
                if (admobHFloorVideo.FailedToLoadAd)
                {
                    DisableHighFloorAdmobVideo();
                }
                else
                {
                    admobHFloorVideo.OnFailedToLoadAdSignal.AddListener(OnFailedToLoadAdmobHighFloorVideo);
                }
            }
            // Starts full, so the first attempts go to ads rather than a cross promo.
            _crossPromoCounter = AdvertVSPromoRatio;
        }

        public bool ShowInterstitialIfReady()
        {
            // Returns before touching the counter, so while stopped no attempt counts toward the
            // ratio.
            if (StopShowInterstitialAd)
            {
                return false;
            }
            // Check if every x count we are gonna to a cross promo window
            if (_crossPromoCounter <= 0)
            {
                // Reset even when no cross promo is available. That slot then returns false
                // without trying an ad.
                _crossPromoCounter = AdvertVSPromoRatio;
                CrossPromoRecord crossPromo = Singleton<PlayfabManager>.Instance.CrossPromo.GetActualCrossPromo();
                if (crossPromo != null)
                {
                    WindowMgr.OpenWindow(WindowID.CrossPromoWindow, null, crossPromo);
                    return true;
                }
            }
            else
            {
                // Decrements even when no ad is loaded, so failed attempts still count toward the
                // ratio.
                _crossPromoCounter--;
                IInterstitialAds highestPriorityInterstitial = GetHighestPriorityLoadedInterstitial();
                if (highestPriorityInterstitial != null)
                {
                    bool shown = highestPriorityInterstitial.ShowIfReady();
                    int served = System.Array.FindIndex(MiddleRoundRobin, a => a != null && a.Interstitial == highestPriorityInterstitial);
                    if (shown && served >= 0)
                    {
                        _roundRobinIndex = (served + 1) % MiddleRoundRobin.Length;
                    }
                    return shown;
                }
            }
            return false;
        }

        public bool ShowRewardedVideoIfReady(string locationID)
        {
            IRewardedVideoAds highestPriorityVideo = GetHighestPriorityLoadedVideo(); 
            if (highestPriorityVideo != null)
            {
                bool shown = highestPriorityVideo.ShowIfReady(locationID);
                int served = System.Array.FindIndex(MiddleRoundRobin, a => a != null && a.RewardedVideo == highestPriorityVideo);
                if (shown && served >= 0)
                {
                    _roundRobinIndex = (served + 1) % MiddleRoundRobin.Length;
                }
                return shown;
            }
            return false;
        }

        public bool ShowBanner(BannerPosition position, BannerAlignment alignment = BannerAlignment.Center, BannerSize size = BannerSize.Normal)
        {
            if (Adverts != null && Adverts.Banner != null)
            {
                return Adverts.Banner.ShowBanner(position, alignment, size);
            }
            return false;
        }

        public void HideBanner(BannerPosition position)
        {
            if (Adverts != null && Adverts.Banner != null)
            {
                Adverts.Banner.HideBanner(position);
            }
        }

        private void LinkSignalsInPriorityArray(AAdverts[] priorityAdvertsArray)
        {
            for (int i = 0; i < priorityAdvertsArray.Length; i++)
            {
                LinkAdvertSignals(priorityAdvertsArray[i]);
            }
        }

        private void LinkAdvertSignals(AAdverts advertsSystem)
        {
            if (advertsSystem.RewardedVideo != null)
            {
                advertsSystem.RewardedVideo.OnVideoWatchResultSignal.AddListener(OnVideoWatchResult);
                advertsSystem.RewardedVideo.OnVideoLoadedChangeSignal.AddListener(OnVideoLoadedChange);
            }

            if (advertsSystem.Interstitial != null)
            {
                advertsSystem.Interstitial.OnInterstitialLoadedChangeSignal.AddListener(OnInterstitialLoaded);
                advertsSystem.Interstitial.OnInterstitialClosedSignal.AddListener(OnInterstitialClosed);
            }
        }

        #region Priority Systems

        /// <summary>
        /// Returns null when no tier has a loaded interstitial. Null entries and networks without
        /// an interstitial are skipped.
        /// </summary>
        private IInterstitialAds GetHighestPriorityLoadedInterstitial()
        {
            IInterstitialAds advert;
            // Check First Priority
            for (int i = 0; i < FirstPriority.Length; i++)
            {
                AAdverts firstPriorityAdvert = FirstPriority[i];
                if (firstPriorityAdvert != null)
                {
                    advert = firstPriorityAdvert.Interstitial;
                    if (advert != null && advert.IsLoaded())
                    {
                        return advert;
                    }
                }
            }

            // Check MiddleRoundRobin
            for (int i = 0; i < MiddleRoundRobin.Length; i++)
            {
                // Starts at _roundRobinIndex and wraps. For example, start 2 of 3 visits 2, 0, 1.
                // An empty array skips the loop, so the modulo never divides by zero.
                int index = (_roundRobinIndex + i) % MiddleRoundRobin.Length;
                AAdverts middlePriorityAdvert = MiddleRoundRobin[index];
                if (middlePriorityAdvert != null)
                {
                    advert = middlePriorityAdvert.Interstitial;
                    if (advert != null && advert.IsLoaded())
                    {
                        return advert;
                    }
                }
            }

            // Check BackFill
            for (int i = 0; i < BackFill.Length; i++)
            {
                AAdverts backFillAdvert = BackFill[i];
                if (backFillAdvert != null)
                {
                    advert = backFillAdvert.Interstitial;
                    if (advert != null && advert.IsLoaded())
                    {
                        return advert;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same tier order as the interstitial lookup.
        /// </summary>
        private IRewardedVideoAds GetHighestPriorityLoadedVideo()
        {
            IRewardedVideoAds advert;
            // Check First Priority
            for (int i = 0; i < FirstPriority.Length; i++)
            {
                AAdverts firstPriorityAdvert = FirstPriority[i];
                if (firstPriorityAdvert != null)
                {
                    advert = firstPriorityAdvert.RewardedVideo;
                    if (advert != null && advert.IsLoaded())
                    {
                        return advert;
                    }
                }
            }

            // Check MiddleRoundRobin
            for (int i = 0; i < MiddleRoundRobin.Length; i++)
            {
                int index = (_roundRobinIndex + i) % MiddleRoundRobin.Length;
                AAdverts middlePriorityAdvert = MiddleRoundRobin[index];
                if (middlePriorityAdvert != null)
                {
                    advert = middlePriorityAdvert.RewardedVideo;
                    if (advert != null && advert.IsLoaded())
                    {
                        return advert;
                    }
                }
            }

            // Check BackFill
            for (int i = 0; i < BackFill.Length; i++)
            {
                AAdverts backFillAdvert = BackFill[i];
                if (backFillAdvert != null)
                {
                    advert = backFillAdvert.RewardedVideo;
                    if (advert != null && advert.IsLoaded())
                    {
                        return advert;
                    }
                }
            }

            return null;
        }

        private void OnFailedToLoadAdmobHighFloorVideo()
        {
            if (AdmobHFloorAdverts.RewardedVideo != null)
            {
                AdMobRewardedVideoAds admobHFloorVideo = (AdMobRewardedVideoAds)AdmobHFloorAdverts.RewardedVideo;
                // Unsubscribes first so a repeated failure signal cannot run the fallback again.
                admobHFloorVideo.OnFailedToLoadAdSignal.RemoveListener(OnFailedToLoadAdmobHighFloorVideo);
            }
            DisableHighFloorAdmobVideo();
        }

        private void DisableHighFloorAdmobVideo()
        {
            if (AdmobHFloorAdverts.RewardedVideo != null)
            {
                AdMobRewardedVideoAds admobHFloorVideo = (AdMobRewardedVideoAds)AdmobHFloorAdverts.RewardedVideo;
                // Unity destroys the component at the end of the frame, not at once. Enabling the
                // regular AdMob video lets it take over as the fallback.
                Destroy(admobHFloorVideo);
            }

            if (AdmobAdverts.RewardedVideo != null)
            {
                AdMobRewardedVideoAds admobVideo = (AdMobRewardedVideoAds)AdmobAdverts.RewardedVideo;
                admobVideo.enabled = true;
            }
        }
        #endregion
    }
}
