using Assets.Scripts.Objects.Chests;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;

namespace Assets.Scripts.Mobile
{
    /// <summary>
    /// Offered after a chest's rewards have all been revealed: watching a video opens another
    /// chest of the same kind, whose rewards are rolled on the device from the chest's reward
    /// table. ChestID is set by the claim window for the chest it shows.
    /// </summary>
    public class OpenChestVideoReward : VideoRewardButton
    {
        public ChestID ChestID;

        /// <summary>
        /// Only a real chest can be opened again.
        /// </summary>
        public override bool CanBeActivated()
        {
            return ChestID != ChestID.Undefined && ChestID != ChestID.None && base.CanBeActivated();
        }

        protected override void OnRewarded()
        {
            base.OnRewarded();
            Singleton<PlayfabManager>.Instance.LogUseVideoReward();
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ClaimChest,
                new ChestFullID(ChestID, ChestSecondaryID.Undefined));
        }
    }
}
