using Assets.Scripts.Playfab.Data;
using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    /// <summary>
    /// Rewards earned at Position within Tier for leaderboard version LbVer.
    /// </summary>
    public class UserSeasonReward
    {
        public int LbVer;
        public int Position;
        public SeasonTierID Tier;
        public List<RewardDefinition> Rews;
    }
}
