/*
 * Names the world picture behind a campaign season; the campaign manager maps each ID to its
 * sprite.
 */
namespace Assets.Scripts.Data.Campaign
{
    public enum CampaignBackgroundID
    {
        Undefined,
        Stadium1,
        Stadium2,
        Stadium3,
        Stadium4,
        Stadium5
    }
}
