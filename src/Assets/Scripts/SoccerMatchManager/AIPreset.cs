/*
 * Tuning of the AI opponent's score-based scaling: how much its stats move per goal of score
 * difference and the limits of the resulting modifier.
 */
using System;

namespace Assets.Scripts.SoccerMatchManager
{
    [Serializable]
    public class AIPreset
    {
        /// <summary>
        /// Stat change per goal the AI is behind (or ahead, negated).
        /// </summary>
        public float DeltaModPerScorePoint;
        public float MinDynamicMod;
        public float MaxDynamicMod;

        /// <summary>
        /// A preset that moves the stats by a tenth per goal, between half and double.
        /// </summary>
        public static AIPreset Default()
        {
            return new AIPreset
            {
                DeltaModPerScorePoint = 0.1f,
                MinDynamicMod = 0.5f,
                MaxDynamicMod = 2f
            };
        }
    }
}
