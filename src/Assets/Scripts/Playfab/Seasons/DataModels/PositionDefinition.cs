using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    /// <summary>
    /// Rewards for positions up to and including Position; see TierDefinition.GetRewardByPosition.
    /// </summary>
    public class PositionDefinition
    {
        public int Position;
        public List<RewardDefinition> Rewards;
    }
}
