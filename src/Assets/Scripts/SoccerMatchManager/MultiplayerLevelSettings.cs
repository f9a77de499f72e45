/*
 * Level settings that also carry the season and match IDs by which a campaign level is looked up.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;

namespace Assets.Scripts.SoccerMatchManager
{
    public class MultiplayerLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public MultiplayerLevelSettings()
        {
        }

        public string SeasonID { get; set; }

        public string MatchID { get; set; }
    }
}
