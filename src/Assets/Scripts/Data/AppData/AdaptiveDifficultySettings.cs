using System;
using UnityEngine;

namespace Assets.Scripts.Data.AppData
{
    /// <summary>
    /// Serializable so Unity can store these fields; stored values replace these initializers.
    /// </summary>
    [Serializable]
    public class AdaptiveDifficultySettings
    {
        public float ProbabilityModifierPerGoal = 0.2f;
        public float StatModifierPerGoal = 0.075f;
        public float KickStrengthChangePerGoal = 0.025f;
        public float KickNerfMaxScoreDiff = 4f;
        public float LastMatchScoreWeight = 0.667f;
        public int WinningStreakOffset = 1;
        public float WinningStreakWeight = 3f;
        public float LastMatchScoreWeightForNerf = 0.5f;
    }
}
