/*
 * Ad manager for one real provider plus a mock provider that developer sessions use first, but
 * only when the mock ad is already loaded. Readiness checks and show calls for interstitials and
 * rewarded videos follow the same order: the loaded mock if IsDeveloper, else the real provider,
 * else false. Banners use only the real provider. Start hooks handlers to the real provider's
 * signals, and the rewarded playing state and banner visibility are reported through the base
 * class's change methods.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Adverts.Managers
{
    public class SingleAdsManager : AAdsManager
    {
        [Header("Adverts")]
        public AAdverts Adverts;
        public AAdverts MockAdverts;

        /// <summary>
        /// True after the last ShowBannerIfReady succeeded. HideBanner acts only while it is set,
        /// and it does not track which position was shown.
        /// </summary>
        bool _bannerVisible;

        /// <summary>
        /// Lists only the real provider; MockAdverts is never included, and the list is empty when
        /// Adverts is unset.
        /// </summary>
        public override List<AAdverts> GetAdverts()
        {
            List<AAdverts> result = new List<AAdverts>();

            if (Adverts != null)
            {
                result.Add(Adverts);
            }

            return result;
        }

        public override bool IsInterstitialReady
        {
            get
            {
                // The mock path is taken only when its interstitial is already loaded, so it
                // always reports ready; otherwise the real provider decides.
                if (IsDeveloper && MockAdverts != null && MockAdverts.Interstitial != null && MockAdverts.Interstitial.IsLoaded())
                {
                    return MockAdverts.Interstitial.IsLoaded();
                }
                else if (Adverts != null && Adverts.Interstitial != null)
                {
                    return Adverts.Interstitial.IsLoaded();
                }

                return false;
            }
        }

        public override bool IsRewardedVideoReady
        {
            get
            {
                if (IsDeveloper && MockAdverts != null && MockAdverts.RewardedVideo != null && MockAdverts.RewardedVideo.IsLoaded())
                {
                    return MockAdverts.RewardedVideo.IsLoaded();
                }
                else if (Adverts != null && Adverts.RewardedVideo != null)
                {
                    return Adverts.RewardedVideo.IsLoaded();
                }

                return false;
            }
        }

        public override bool IsBannerReady
        {
            get
            {
                if (Adverts != null && Adverts.Banner != null)
                {
                    // Readiness is checked for the bottom position only, whatever position a later
                    // show uses.
                    return Adverts.Banner.IsLoaded(BannerPosition.BOTTOM);
                }

                return false;
            }
        }

        protected virtual void Start()
        {
            // Adverts must be assigned by Start, since it is dereferenced here without a null
            // check. Only the real provider's signals are subscribed, so mock ads raise none of
            // these handlers.
            if (Adverts.RewardedVideo != null)
            {
                Adverts.RewardedVideo.OnVideoWatchResultSignal.AddListener(OnRewardedVideoWatchResult);
                Adverts.RewardedVideo.OnVideoLoadedChangeSignal.AddListener(OnRewardedVideoAvailabilityChange);

            }

            if (Adverts.Interstitial != null)
            {
                Adverts.Interstitial.OnInterstitialLoadedChangeSignal.AddListener(OnInterstitialLoaded);
                Adverts.Interstitial.OnInterstitialClosedSignal.AddListener(OnInterstitialClosed);
            }
        }

        /// <summary>
        /// Does nothing here; subclasses may override this and UnmuteSoundsAndMusic.
        /// </summary>
        public virtual void MuteSoundsAndMusic()
        {
        }

        public virtual void UnmuteSoundsAndMusic()
        {
        }

        public override bool ShowInterstitialIfReady(string sourceForAnalytics)
        {
            // Remove-ads blocks only interstitials; rewarded videos and banners do not check
            // HasRemoveAds.
            if (HasRemoveAds)
            {
                return false;
            }

            if (IsDeveloper && MockAdverts != null && MockAdverts.Interstitial != null && MockAdverts.Interstitial.IsLoaded())
            {
                return MockAdverts.Interstitial.ShowIfReady();
            }
            else if (Adverts != null && Adverts.Interstitial != null)
            {
                return Adverts.Interstitial.ShowIfReady();
            }

            return false;
        }

        public override bool ShowRewardedVideoIfReady(string locationID)
        {
            if (IsDeveloper && MockAdverts != null && MockAdverts.RewardedVideo != null && MockAdverts.RewardedVideo.IsLoaded())
            {
                return MockAdverts.RewardedVideo.ShowIfReady(locationID);
            }
            else if (Adverts != null && Adverts.RewardedVideo != null)
            {
                // Playing state is raised before the real video is shown and cleared in
                // OnRewardedVideoWatchResult, or at once if the show fails; the mock path raises neither.
                OnRewardedVideoPlayingChange(true);
                bool shown = Adverts.RewardedVideo.ShowIfReady(locationID);
                if (!shown)
                {
                    OnRewardedVideoPlayingChange(false);
                }
                return shown;
            }

            return false;
        }

        protected override void OnRewardedVideoWatchResult(string uniqueVideoID, bool completed)
        {
            base.OnRewardedVideoWatchResult(uniqueVideoID, completed);
            OnRewardedVideoPlayingChange(false);
        }

        public override bool ShowBannerIfReady(BannerPosition position, BannerSize size = BannerSize.STANDARD)
        {
            if (Adverts != null && Adverts.Banner != null)
            {
                // The flag takes the provider's result, and a visibility change is reported on
                // each success, even when the banner was already showing.
                _bannerVisible = Adverts.Banner.ShowIfReady(position, size);
                if (_bannerVisible)
                {
                    OnBannerVisibilityChange(true);
                }
                return _bannerVisible;
            }

            return false;
        }

        public override void HideBanner(BannerPosition position)
        {
            // Nothing is hidden unless the last show succeeded; the hide goes to the given
            // position even if the banner was shown at another one.
            if (Adverts != null && Adverts.Banner != null && _bannerVisible)
            {
                Adverts.Banner.Hide(position);
                if (_bannerVisible)
                {
                    _bannerVisible = false;
                    OnBannerVisibilityChange(false);
                }
            }
        }
    }
}
