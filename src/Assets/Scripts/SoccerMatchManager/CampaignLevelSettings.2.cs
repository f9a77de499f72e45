/*
 * Campaign level settings that extend LevelSettings. They add the level number, season and match
 * IDs, a star preset and the unlocked star count. They also hold an opponent lineup of four card
 * IDs with matching levels, plus the opponent's scale and shield count.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.CupSystem;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.CupMapScreen.CupObjects;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.MapScreen.CampaignObjects;
using strange.extensions.promise.api;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.SoccerMatchManager
{
    public class CampaignLevelSettings : LevelSettings, ICampaignLevelSettings
    {
        public int              LevelNumber;
        public string SeasonID { get; set; }
        public string MatchID { get; set; }

        public MatchStarsPreset MatchStarsPreset;
        public int              UnlockedStars;

        public float            OpponentScale;
        public int              OpponentShields = 0;

        public CardID           Opponent1;
        public CardID           Opponent2;
        public CardID           Opponent3;
        public CardID           Opponent4;

        public int              Level1;
        public int              Level2;
        public int              Level3;
        public int              Level4;

        /// <summary>
        /// Maps a 1-based player index to Level1 through Level4. Index 1 returns Level1 and index 4
        /// returns Level4, while 0, 5 or a negative index returns -1. A caller counting from 0
        /// therefore gets -1 for its first player.
        /// </summary>
        public int GetSelectedPlayerLevel(int playerIndex)
        {
            switch (playerIndex)
            {
                case 1:
                    return Level1;
                case 2:
                    return Level2;
                case 3:
                    return Level3;
                case 4:
                    return Level4;
                default:
                    return -1;
            }
        }
    }
}
