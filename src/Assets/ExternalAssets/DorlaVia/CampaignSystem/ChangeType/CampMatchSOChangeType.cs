/*
 * What changed in a match's saved state object.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType
{
    public enum CampMatchSOChangeType
    {
        Unlock,
        Stars,
        Reset
    }
}
