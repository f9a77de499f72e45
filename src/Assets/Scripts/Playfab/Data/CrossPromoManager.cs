/*
 * The cross promotion of the studio's other games, read with JsonUtility from the title data key
 * "CrossPromo". ShowedGames, the games this player has already claimed the promotion reward for,
 * comes from the player's publisher data.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Data
{
    [Serializable]
    public class CrossPromoManager
    {
        public List<CrossPromoRecord> Games = new List<CrossPromoRecord>();

        [NonSerialized]
        public List<string> ShowedGames = new List<string>();

        /// <summary>
        /// The first promoted game this player has not claimed yet, or null when every one has
        /// been claimed (or none is promoted).
        /// </summary>
        public CrossPromoRecord GetActualCrossPromo()
        {
            if (Games == null)
            {
                return null;
            }

            foreach (var game in Games)
            {
                if (game != null && !string.IsNullOrEmpty(game.Name) && (ShowedGames == null || !ShowedGames.Contains(game.Name)))
                {
                    return game;
                }
            }

            return null;
        }
    }
}
