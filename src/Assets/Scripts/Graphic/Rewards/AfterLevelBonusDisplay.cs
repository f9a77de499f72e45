/*
 * Turns per-level stat counts into a coin bonus. Each count is multiplied by its per-unit rate set
 * in the Inspector, and each product and their total are shown. The total is then paid into the
 * player's coins once. RewardAndDisplayBonus must run first to fill _sum. OnAnimationFinished then
 * pays it at the total display's screen position, and the _rewardApplied flag, cleared on each
 * enable, stops a second payout during that showing.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Graphic.Rewards
{
    public class AfterLevelBonusDisplay : MonoBehaviour
    {
        public CurrencyDisplay Goals;
        public CurrencyDisplay PowerUps;
        public CurrencyDisplay Saves;
        public CurrencyDisplay GoalHits;
        public CurrencyDisplay Abilities;

        public CurrencyDisplayMultiplied CurrencyDisplayMultiplied;

        /// <summary>
        /// Coins paid per unit of each counted stat; a rate of zero makes that line show and add
        /// nothing.
        /// </summary>
        [Space(10)]
        public int RewardGoals = 0;
        public int RewardPowerUps = 0;
        public int RewardSaves = 0;
        public int RewardGoalHits = 0;
        public int RewardAbilities = 0;

        int _sum = 0;
        bool _rewardApplied = false;
        bool _ready;

        private void OnEnable()
        {
            _rewardApplied = false;
        }

        private void OnDisable()
        {
            if (!_rewardApplied && _ready && _sum != 0 && Currency.Instance != null)
            {
                ApplyReward();
            }
        }

        /// <summary>
        /// Each line's value is rate times count, so RewardGoals 10 with 3 goals shows 30. _sum is
        /// reset first, so a second call replaces the earlier total rather than adding to it.
        /// </summary>
        public void RewardAndDisplayBonus(int goals, int powerUps, int saves, int goalHits, int abilities)
        {
            _sum = 0;

            int val = RewardGoals * goals;
            _sum += val;

            if (Goals != null)
                Goals.SetCurrency(CurrencyID.Coins, val);

            val = RewardPowerUps * powerUps;
            _sum += val;

            if (PowerUps != null)
                PowerUps.SetCurrency(CurrencyID.Coins, val);

            val = RewardSaves * saves;
            _sum += val;

            if (Saves != null)
                Saves.SetCurrency(CurrencyID.Coins, val);

            val = RewardGoalHits * goalHits;
            _sum += val;

            if (GoalHits != null)
                GoalHits.SetCurrency(CurrencyID.Coins, val);

            val = RewardAbilities * abilities;
            _sum += val;

            if (Abilities != null)
                Abilities.SetCurrency(CurrencyID.Coins, val);

            if (CurrencyDisplayMultiplied != null)
                CurrencyDisplayMultiplied.SetCurrency(CurrencyID.Coins, _sum);

            _ready = true;
        }

        public void OnAnimationFinished()
        {
            var pos = Vector3.zero;
            if (CurrencyDisplayMultiplied != null)
            {
                var rTransform = CurrencyDisplayMultiplied.GetComponent<RectTransform>();
                if (rTransform != null)
                {
                    pos = rTransform.position;
                }
            }

            ApplyReward(pos);
        }

        /// <summary>
        /// A default-constructed Vector3 is the zero vector. The amount paid is the shown total
        /// scaled by the global coin multiplier, so _sum 50 with a multiplier of 2 adds 100 coins.
        /// </summary>
        void ApplyReward(Vector3 pos = new Vector3())
        {
            if (!_rewardApplied && _ready)
            {
                Currency.Instance.AddCoins((long)(GlobalData.ApplicationData.CoinsMultiplier * _sum), pos, true);
                _rewardApplied = true;
                _ready = false;
            }
        }
    }
}
