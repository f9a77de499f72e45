/*
 * The AdMob network as a scene object. It starts the Google Mobile Ads SDK and builds the one ad
 * request its child rewarded video and interstitial components load with; until then, or after it
 * is destroyed, those components load nothing.
 */
using GoogleMobileAds.Api;

namespace DorlaVia.Adverts.AdMob
{
    public class AdMobAdverts : AAdverts
    {
        public string AndroidAppID;

        /// <summary>
        /// Shared by every AdMob ad component; null while no AdMobAdverts is alive.
        /// </summary>
        public static AdRequest AdRequest { get; private set; }

        private void Awake()
        {
            MobileAds.Initialize(AndroidAppID);
            AdRequest = new AdRequest.Builder().Build();
        }

        private void OnDestroy()
        {
            AdRequest = null;
        }
    }
}
