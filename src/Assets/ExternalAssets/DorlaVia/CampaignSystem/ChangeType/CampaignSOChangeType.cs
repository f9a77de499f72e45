/*
 * What changed in a season's saved state object.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public enum CampaignSOChangeType
    {
        Unlock,
        Stars,
        Reset
    }
}
