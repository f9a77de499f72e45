/*
 * An ads manager over several ad networks in three tiers: each request is served by the first
 * network with a loaded ad in FirstPriority, else in MiddleRoundRobin (whose starting network moves
 * on after each ad it serves, so those networks take turns), else in BackFill. For developer
 * accounts a loaded mock ad comes before all tiers. Sound and music are muted while a rewarded
 * video or an interstitial plays, and rewarded videos can be turned off altogether.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Adverts
{
    public class PriorityAdsManager : AAdsManager
    {
        [Header("Adverts")]
        public AAdverts[] FirstPriority = new AAdverts[0];
        public AAdverts[] MiddleRoundRobin = new AAdverts[0];
        public AAdverts[] BackFill = new AAdverts[0];

        /// <summary>
        /// Served before the tiers to developer accounts while its ad is loaded.
        /// </summary>
        public AAdverts MockAdverts;

        private int _roundRobinIndex;
        private bool _interstitialShowing;
        private readonly List<AAdverts> _linkedAdverts = new List<AAdverts>();
        private readonly List<BannerPosition> _visibleBanners = new List<BannerPosition>();

        /// <summary>
        /// While true no rewarded video is offered or shown.
        /// </summary>
        public virtual bool IsRewardedVideoTurnedOff
        {
            get { return false; }
        }

        public override bool IsRewardedVideoReady
        {
            get { return !IsRewardedVideoTurnedOff && GetRewardedVideoToShow() != null; }
        }

        public override bool IsInterstitialReady
        {
            get { return GetInterstitialToShow() != null; }
        }

        public override bool IsBannerReady
        {
            get
            {
                IBannerAds banner = GetBanner();
                return banner != null && banner.IsLoaded(BannerPosition.BOTTOM);
            }
        }

        protected virtual void Start()
        {
            LinkSignals(FirstPriority);
            LinkSignals(MiddleRoundRobin);
            LinkSignals(BackFill);
            LinkSignals(MockAdverts);
        }

        protected virtual void OnDestroy()
        {
            for (int i = 0; i < _linkedAdverts.Count; i++)
            {
                AAdverts adverts = _linkedAdverts[i];
                if (adverts == null)
                {
                    continue;
                }

                if (adverts.RewardedVideo != null)
                {
                    adverts.RewardedVideo.OnVideoWatchResultSignal.RemoveListener(OnRewardedVideoWatchResult);
                    adverts.RewardedVideo.OnVideoLoadedChangeSignal.RemoveListener(OnRewardedVideoAvailabilityChange);
                }

                if (adverts.Interstitial != null)
                {
                    adverts.Interstitial.OnInterstitialLoadedChangeSignal.RemoveListener(OnInterstitialLoaded);
                    adverts.Interstitial.OnInterstitialClosedSignal.RemoveListener(OnInterstitialClosed);
                }
            }
            _linkedAdverts.Clear();
        }

        public virtual void MuteSoundsAndMusic()
        {
        }

        public virtual void UnmuteSoundsAndMusic()
        {
        }

        /// <summary>
        /// Every network listed once, in tier order; the mock adverts are not included.
        /// </summary>
        public override List<AAdverts> GetAdverts()
        {
            List<AAdverts> result = new List<AAdverts>();
            AddAdverts(result, FirstPriority);
            AddAdverts(result, MiddleRoundRobin);
            AddAdverts(result, BackFill);
            return result;
        }

        public override bool ShowRewardedVideoIfReady(string locationID)
        {
            if (IsRewardedVideoTurnedOff)
            {
                return false;
            }

            AAdverts adverts = GetRewardedVideoAdverts();
            if (adverts == null)
            {
                return false;
            }

            OnRewardedVideoPlayingChange(true);
            bool shown = adverts.RewardedVideo.ShowIfReady(locationID);
            if (shown)
            {
                OnAdvertsServed(adverts);
                // The shown video is used up; the networks announce only new loads.
                OnRewardedVideoAvailabilityChange(false);
            }
            else
            {
                OnRewardedVideoPlayingChange(false);
            }
            return shown;
        }

        /// <summary>
        /// Players who bought ad removal never see interstitials, mock ones included.
        /// </summary>
        public override bool ShowInterstitialIfReady(string sourceForAnalytics)
        {
            if (HasRemoveAds)
            {
                return false;
            }

            AAdverts adverts = GetInterstitialAdverts();
            if (adverts == null)
            {
                return false;
            }

            _interstitialShowing = true;
            MuteSoundsAndMusic();
            bool shown = adverts.Interstitial.ShowIfReady();
            if (shown)
            {
                Debug.LogFormat("[PriorityAdsManager] Interstitial shown ({0})", sourceForAnalytics);
                OnAdvertsServed(adverts);
            }
            else
            {
                _interstitialShowing = false;
                UnmuteSoundsAndMusic();
            }
            return shown;
        }

        public override bool ShowBannerIfReady(BannerPosition position, BannerSize size = BannerSize.STANDARD)
        {
            IBannerAds banner = GetBanner();
            if (banner == null || !banner.ShowIfReady(position, size))
            {
                return false;
            }

            if (!_visibleBanners.Contains(position))
            {
                _visibleBanners.Add(position);
                OnBannerVisibilityChange(true);
            }
            return true;
        }

        public override void HideBanner(BannerPosition position)
        {
            IBannerAds banner = GetBanner();
            if (banner == null || !_visibleBanners.Contains(position))
            {
                return;
            }

            banner.Hide(position);
            _visibleBanners.Remove(position);
            OnBannerVisibilityChange(false);
        }

        /// <summary>
        /// Sound comes back when the result arrives, before the game hears of it.
        /// </summary>
        protected override void OnRewardedVideoWatchResult(string uniqueVideoID, bool completed)
        {
            OnRewardedVideoPlayingChange(false);
            base.OnRewardedVideoWatchResult(uniqueVideoID, completed);
        }

        /// <summary>
        /// A network's own loaded state is not passed on: the game hears whether any network can
        /// now serve a video.
        /// </summary>
        protected override void OnRewardedVideoAvailabilityChange(bool available)
        {
            base.OnRewardedVideoAvailabilityChange(IsRewardedVideoReady);
        }

        protected override void OnRewardedVideoPlayingChange(bool playing)
        {
            if (playing == IsRewardedVideoPlaying)
            {
                return;
            }

            base.OnRewardedVideoPlayingChange(playing);
            if (playing)
            {
                MuteSoundsAndMusic();
            }
            else
            {
                UnmuteSoundsAndMusic();
            }
        }

        protected override void OnInterstitialClosed()
        {
            if (_interstitialShowing)
            {
                _interstitialShowing = false;
                UnmuteSoundsAndMusic();
            }
            base.OnInterstitialClosed();
        }

        private void LinkSignals(AAdverts[] tier)
        {
            if (tier == null)
            {
                return;
            }

            for (int i = 0; i < tier.Length; i++)
            {
                LinkSignals(tier[i]);
            }
        }

        /// <summary>
        /// A network listed in more than one tier is linked once, so its events arrive once.
        /// </summary>
        private void LinkSignals(AAdverts adverts)
        {
            if (adverts == null || _linkedAdverts.Contains(adverts))
            {
                return;
            }

            _linkedAdverts.Add(adverts);

            if (adverts.RewardedVideo != null)
            {
                adverts.RewardedVideo.OnVideoWatchResultSignal.AddListener(OnRewardedVideoWatchResult);
                adverts.RewardedVideo.OnVideoLoadedChangeSignal.AddListener(OnRewardedVideoAvailabilityChange);
            }

            if (adverts.Interstitial != null)
            {
                adverts.Interstitial.OnInterstitialLoadedChangeSignal.AddListener(OnInterstitialLoaded);
                adverts.Interstitial.OnInterstitialClosedSignal.AddListener(OnInterstitialClosed);
            }
        }

        private static void AddAdverts(List<AAdverts> result, AAdverts[] tier)
        {
            if (tier == null)
            {
                return;
            }

            for (int i = 0; i < tier.Length; i++)
            {
                if (tier[i] != null && !result.Contains(tier[i]))
                {
                    result.Add(tier[i]);
                }
            }
        }

        /// <summary>
        /// After a middle-tier network served an ad, the next one in that tier is asked first.
        /// </summary>
        private void OnAdvertsServed(AAdverts adverts)
        {
            if (MiddleRoundRobin == null || MiddleRoundRobin.Length == 0)
            {
                return;
            }

            int index = System.Array.IndexOf(MiddleRoundRobin, adverts);
            if (index >= 0)
            {
                _roundRobinIndex = (index + 1) % MiddleRoundRobin.Length;
            }
        }

        private IRewardedVideoAds GetRewardedVideoToShow()
        {
            AAdverts adverts = GetRewardedVideoAdverts();
            return adverts != null ? adverts.RewardedVideo : null;
        }

        private IInterstitialAds GetInterstitialToShow()
        {
            AAdverts adverts = GetInterstitialAdverts();
            return adverts != null ? adverts.Interstitial : null;
        }

        private AAdverts GetRewardedVideoAdverts()
        {
            return FindAdverts(HasLoadedRewardedVideo);
        }

        private AAdverts GetInterstitialAdverts()
        {
            return FindAdverts(HasLoadedInterstitial);
        }

        private static bool HasLoadedRewardedVideo(AAdverts adverts)
        {
            return adverts.RewardedVideo != null && adverts.RewardedVideo.IsLoaded();
        }

        private static bool HasLoadedInterstitial(AAdverts adverts)
        {
            return adverts.Interstitial != null && adverts.Interstitial.IsLoaded();
        }

        /// <summary>
        /// The first network, in serving order, for which hasLoadedAd holds; null when none does.
        /// </summary>
        private AAdverts FindAdverts(System.Predicate<AAdverts> hasLoadedAd)
        {
            if (IsDeveloper && MockAdverts != null && hasLoadedAd(MockAdverts))
            {
                return MockAdverts;
            }

            AAdverts found = FindInTier(FirstPriority, 0, hasLoadedAd);
            if (found == null)
            {
                found = FindInTier(MiddleRoundRobin, _roundRobinIndex, hasLoadedAd);
            }
            if (found == null)
            {
                found = FindInTier(BackFill, 0, hasLoadedAd);
            }
            return found;
        }

        /// <summary>
        /// Walks the tier from start and wraps; for example start 2 of 3 visits 2, 0, 1.
        /// </summary>
        private static AAdverts FindInTier(AAdverts[] tier, int start, System.Predicate<AAdverts> hasLoadedAd)
        {
            if (tier == null)
            {
                return null;
            }

            for (int i = 0; i < tier.Length; i++)
            {
                AAdverts adverts = tier[(start + i) % tier.Length];
                if (adverts != null && hasLoadedAd(adverts))
                {
                    return adverts;
                }
            }
            return null;
        }

        /// <summary>
        /// Banners come from the first network in tier order that has them.
        /// </summary>
        private IBannerAds GetBanner()
        {
            List<AAdverts> adverts = GetAdverts();
            for (int i = 0; i < adverts.Count; i++)
            {
                if (adverts[i].Banner != null)
                {
                    return adverts[i].Banner;
                }
            }
            return null;
        }
    }
}
