using System.Collections.Generic;

namespace Assets.Scripts.Playfab.Seasons.DataModels
{
    public class TierDefinition
    {
        public int Promote;
        public int Relegate;
        public List<PositionDefinition> RwdPositions;

        /// <summary>
        /// RwdPositions must be in ascending Position order. Returns the rewards of the smallest
        /// Position at or above pos; with 1, 3, 10, pos 2 gives entry 3 and pos 11 gives null.
        /// </summary>
        public List<RewardDefinition> GetRewardByPosition(int pos)
        {
            List<RewardDefinition> retVal = null;

            if (pos < 0)
                return retVal;

            for (var i = RwdPositions.Count - 1; i >= 0; i--)
            {
                if (pos > RwdPositions[i].Position)
                    break;

                retVal = RwdPositions[i].Rewards;
            }

            return retVal;
        }
    }
}
