/*
 * What changed in one season match.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public enum CampaignMatchChangeType
    {
        /// <summary>
        /// Sent when the match gets another saved state object.
        /// </summary>
        Explicit,
        Unlock,
        Stars,
        Reset
    }
}
