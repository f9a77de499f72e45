/*
 * The saved state of one season match: its ID, whether it is unlocked and its star total.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    public interface ISeasonMatchSO
    {
        string ID { get; set; }
        bool Unlocked { get; set; }
        int Stars { get; set; }
    }
}
