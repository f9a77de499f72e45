/*
 * Reports ad events to Firebase Analytics through FirebaseManager: each closed interstitial, each
 * completed rewarded video and each time a banner becomes visible. It listens to the ads manager's
 * signals only while enabled.
 */
namespace Assets.Scripts.Utils.Analytics {
    using Assets.Scripts.Utils.Firebase;
    using DorlaVia.Adverts;
    using DorlaVia.Utils;
    using UnityEngine;

    public class AdTracker : Singleton<AdTracker> {
        private void OnEnable() {
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal
                .AddListener(this.OnRewardedVideoResult);
            Singleton<AAdsManager>.Instance.OnInterstitialClosedSignal
                .AddListener(this.OnInterstitialClosed);
            Singleton<AAdsManager>.Instance.OnBannerVisibilityChangSignal
                .AddListener(this.OnBannerActiveChanged);
        }

        private void OnDisable() {
            // During shutdown the ads manager may already be destroyed; the listeners are then not
            // removed.
            if (Singleton<AAdsManager>.Instance != null) {
                Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal
                    .RemoveListener(this.OnRewardedVideoResult);
                Singleton<AAdsManager>.Instance.OnInterstitialClosedSignal
                    .RemoveListener(this.OnInterstitialClosed);
                Singleton<AAdsManager>.Instance.OnBannerVisibilityChangSignal
                    .RemoveListener(this.OnBannerActiveChanged);
            }
        }

        private void OnInterstitialClosed() {
            FirebaseManager.LogAdInterstitial();
        }

        /// <summary>
        /// The video id is ignored, and skipped or failed videos log nothing.
        /// </summary>
        private void OnRewardedVideoResult(string uniqueVideoID, bool completed) {
            if (completed) {
                FirebaseManager.LogAdRewardedVideo();
            }
        }

        /// <summary>
        /// Only a banner becoming visible is logged; hiding one logs nothing.
        /// </summary>
        private void OnBannerActiveChanged(bool active) {
            if (active) {
                FirebaseManager.LogAdBanner();
            }
        }
    }
}
