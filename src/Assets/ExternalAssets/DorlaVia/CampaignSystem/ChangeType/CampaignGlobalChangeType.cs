/*
 * What changed anywhere in a campaign, as the manager and each season announce it to views.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public enum CampaignGlobalChangeType
    {
        /// <summary>
        /// Anything may have changed (a reset or an explicit refresh); listeners redraw everything.
        /// </summary>
        ALL,
        CampaignUnlock,
        MatchUnlock,
        SeasonStars,
        TotalStars,
        RewardUnlocked,
        RewardClaimed
    }
}
