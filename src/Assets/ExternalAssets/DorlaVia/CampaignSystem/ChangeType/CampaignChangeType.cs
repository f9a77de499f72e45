/*
 * What changed in one season, as the season tells its own listeners.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public enum CampaignChangeType
    {
        Explicit,
        Unlock,
        MatchUnlock,
        Stars,
        Reset,
        RewardUnlocked,
        RewardClaimed
    }
}
