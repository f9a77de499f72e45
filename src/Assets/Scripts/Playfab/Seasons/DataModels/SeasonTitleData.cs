using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    /// <summary>
    /// Season configuration. Tiers maps each tier key to its promotion, relegation and reward
    /// positions.
    /// </summary>
    public class SeasonTitleData
    {
        public ResetSchedule ResetSchedule;
        public int LbVer;
        public int SegmentSize;
        public Dictionary<string, TierDefinition> Tiers;
    }
}
