/*
 * What changed in a season reward.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public enum CampaignRewardChangeType
    {
        /// <summary>
        /// Sent when the reward gets another saved state object.
        /// </summary>
        Explicit,
        Unlock,
        Claim
    }
}
