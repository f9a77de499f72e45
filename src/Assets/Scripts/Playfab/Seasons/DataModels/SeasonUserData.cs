using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Playfab.Seasons.DataModels;

using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    /// <summary>
    /// Both LbVer fields start at -1 until stored data sets them.
    /// </summary>
    public class SeasonUserData
    {
        public int LbVer = -1;
        public int LastLbVerClaimed = -1;

        public SeasonTierID Tier;

        public List<UserSeasonReward> UnclaimedRewards;
    }
}
