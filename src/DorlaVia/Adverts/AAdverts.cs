/*
 * One ad network as a scene object: its rewarded video, interstitial and banner components sit on
 * this object or its children, and each is found there the first time it is asked for. A network
 * without one of the three kinds reports null for it.
 */
using UnityEngine;

namespace DorlaVia.Adverts
{
    public abstract class AAdverts : MonoBehaviour
    {
        private IRewardedVideoAds _rewardedVideo;
        private IInterstitialAds _interstitial;
        private IBannerAds _banner;

        /// <summary>
        /// Looked up again when the component found earlier has been destroyed.
        /// </summary>
        public IRewardedVideoAds RewardedVideo
        {
            get
            {
                if (!IsAlive(_rewardedVideo))
                {
                    _rewardedVideo = GetComponentInChildren<IRewardedVideoAds>(true);
                }
                return _rewardedVideo;
            }
        }

        public IInterstitialAds Interstitial
        {
            get
            {
                if (!IsAlive(_interstitial))
                {
                    _interstitial = GetComponentInChildren<IInterstitialAds>(true);
                }
                return _interstitial;
            }
        }

        public IBannerAds Banner
        {
            get
            {
                if (!IsAlive(_banner))
                {
                    _banner = GetComponentInChildren<IBannerAds>(true);
                }
                return _banner;
            }
        }

        /// <summary>
        /// A destroyed component compares equal to null only through the engine's Object, not
        /// through the interface.
        /// </summary>
        private static bool IsAlive(object component)
        {
            return component is Object unityObject && unityObject != null;
        }
    }
}
