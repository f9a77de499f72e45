/*
 * Passes whenever the multiplayer match count is a multiple of LevelMultiply. With the default of
 * 5, counts 0, 5 and 10 pass. A value of zero throws DivideByZeroException.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    [CreateAssetMenu(fileName = "OC_IsOnLevelMultiply", menuName = "DorlaVia/OfferConditions/Is on the level multiply")]
    public class OC_IsOnLevelMultiply : OfferCondition
    {
        public int LevelMultiply = 5;
        
        public override bool CheckCondition()
        {
            if (GlobalData.StatsData.MatchesPlayedMultiplayer%LevelMultiply == 0) return true;
            return false;
        }
    }
}
