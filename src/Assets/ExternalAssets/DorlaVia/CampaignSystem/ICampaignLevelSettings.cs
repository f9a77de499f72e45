/*
 * Match settings that name the season and match they were made for, so a started match can be
 * recorded as the last one played.
 */
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem
{
    public interface ICampaignLevelSettings
    {
        string SeasonID { get; set; }
        string MatchID { get; set; }
    }
}
