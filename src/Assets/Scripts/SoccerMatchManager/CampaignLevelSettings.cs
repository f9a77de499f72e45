/*
 * Extends the shared match settings with campaign data: level number, opponent name and scale,
 * star preset and unlocked stars, and an energy cost that defaults to 5.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;

namespace Assets.Scripts.SoccerMatchManager
{
    public class CampaignLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public int LevelNumber;
        public string OpponentName;
        public MatchStarsPreset MatchStarsPreset;
        public int UnlockedStars;
        public int EnergyCost = 5;
        public float OpponentScale;
        // members for match with SeasonID and MatchID
        public string SeasonID { get; set; }
        public string MatchID { get; set; }
    }
}
