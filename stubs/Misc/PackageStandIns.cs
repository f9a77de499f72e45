// Stand-in internals (not a package API): one call that puts every package stand-in back to its
// starting state, as the engine's Stubs.Engine.Engine.Reset does for the engine: the declining store,
// no purchasing controller, Facebook before FB.Init, no scheduled notifications, no sound state, the
// default language, fresh shared ad and analytics objects.
using Stubs.Ads;
using Stubs.Purchasing;

namespace Stubs.Packages
{
    public static class PackageStandIns
    {
        public static void Reset()
        {
            Store.BackEnd = new DecliningStore();
            StandInStoreController.Active = null;
            Facebook.Unity.FB.Reset();
            Stubs.UTNotifications.NotificationSchedule.Reset();
            SoundManager.Reset();
            I2.Loc.LocalizationManager.Reset();
            GoogleMobileAds.Api.RewardBasedVideoAd.ResetInstance();
            AdService.RewardType = "reward";
            AdService.RewardAmount = 1;
            AdService.ShownCount = 0;
            Infinario.Infinario.ResetInstance();
        }
    }
}
