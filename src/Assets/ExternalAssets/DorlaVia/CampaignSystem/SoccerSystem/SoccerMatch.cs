/*
 * A campaign season match: the opponents met (only the first plays), how the opponent is chosen
 * from the season's four when no card is named (OpponentIndex, or random), its level, size,
 * shields and AI tuning.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerMatch : ASeasonMatch
    {
        public List<CampaignOpponent> OpponentCards = new List<CampaignOpponent>();
        public string OpponentName;

        /// <summary>
        /// One-based index into the season's Opponent1..Opponent4.
        /// </summary>
        public int OpponentIndex = 1;
        public bool RandomOpponent;
        public int Opponent1Level = 1;
        public int Opponent2Level = 1;
        public int Opponent3Level = 1;
        public int Opponent4Level = 1;
        public float OpponentScale = 1f;
        public int BaseShields = 1;
        public AIPreset AIPreset = AIPreset.Default();

        /// <summary>
        /// The level set for the opponent at a one-based index.
        /// </summary>
        public int GetOpponentLevel(int opponentIndex)
        {
            switch (opponentIndex)
            {
                case 2:
                    return Opponent2Level;
                case 3:
                    return Opponent3Level;
                case 4:
                    return Opponent4Level;
                default:
                    return Opponent1Level;
            }
        }
    }
}
