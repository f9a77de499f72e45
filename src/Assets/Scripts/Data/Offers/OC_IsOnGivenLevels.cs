/*
 * Offer condition that passes when the multiplayer match count equals one of the Levels values, so
 * "levels" here are counts of matches played.
 */
using UnityEngine;

namespace Assets.Scripts.Data.Offers
{
    [CreateAssetMenu(fileName = "OC_IsOnGivenLevels", menuName = "DorlaVia/OfferConditions/Is on the given levels")]
    public class OC_IsOnGivenLevels : OfferCondition
    {
        public int[] Levels;

        private void Start()
        {
        }
        private void Update()
        {
        }

        public override bool CheckCondition()
        {
            for (int i = 0; i < Levels.Length; i++)
            {
                if (Levels[i] == GlobalData.StatsData.MatchesPlayedMultiplayer)
                    return true;
            }
            return false;
        }
    }
}
