/*
 * Defines a serializable, three-level reward table. ConditionalRewardLevel3 holds Level2 entries,
 * Level2 holds Level1 entries, and Level1 holds ConditionalRewardBase entries. Each level exposes
 * its children by index and by count through the AConditionalReward overrides. Only the base entry
 * produces a reward: it rolls its percent chance and, on success, adds its random currency amount
 * to the caller's list.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Objects.LeveledCards;
using strange.extensions.signal.impl;
using UnityEngine;
using Random = System.Random;

namespace Assets.Scripts.Data.ConditionalReward
{
    [Serializable]
    public class ConditionalRewardBase : RandomCurrencyAmount, IConditionalReward
    {
        /// <summary>
        /// The chance is in percent, not a fraction, so the default of 100 means the entry always
        /// pays out.
        /// </summary>
        [SerializeField]
        private float _probability = 100;
        public float Probability
        {
            get { return _probability; }
            set { _probability = value; }
        }

        private static readonly Random Rng = new Random();

        public void GenerateRewards(ref List<CurrencyAmount> currencyAmounts, ref List<CharacterCardAmount> cardAmounts, bool useProbability = true)
        {
            // The percent is scaled to a fraction and compared with a draw in [0,1). With 25,
            // draws of 0.25 or more skip, so about one call in four pays out. A value of 100 or
            // more never rolls, and 0 or less always skips. Passing useProbability false grants
            // the reward every time.
            if (useProbability && Probability < 100f && Rng.NextDouble() >= Probability * 0.01f)
            {
                return;
            }

            CurrencyID currencyID;
            long amount;
            GetCurrencyAmount(out currencyID, out amount);
            // The amount is merged into the caller's list through
            // CurrencyAmount.AddCurrencyAmount, and the list is passed by ref so that helper may
            // replace it.
            CurrencyAmount.AddCurrencyAmount(ref currencyAmounts, currencyID, amount);
        }
    }

    [Serializable]
    public class ConditionalRewardLevel1 : AConditionalReward
    {
        public List<ConditionalRewardBase> Rewards = new List<ConditionalRewardBase>();

        /// <summary>
        /// An out-of-range index or a null list returns null instead of throwing, and the other two
        /// levels behave the same way.
        /// </summary>
        internal override IConditionalReward GetRewardsAt(int index)
        {
            if (Rewards != null && index >= 0 && index < Rewards.Count)
            {
                return Rewards[index];
            }
            return null;
        }

        /// <summary>
        /// A null list counts as zero children.
        /// </summary>
        internal override int GetNumOfRewards()
        {
            return Rewards?.Count ?? 0;
        }
    }

    [Serializable]
    public class ConditionalRewardLevel2 : AConditionalReward
    {
        public List<ConditionalRewardLevel1> Rewards = new List<ConditionalRewardLevel1>();

        internal override IConditionalReward GetRewardsAt(int index)
        {
            if (Rewards != null && index >= 0 && index < Rewards.Count)
            {
                return Rewards[index];
            }
            return null;
        }

        internal override int GetNumOfRewards()
        {
            return Rewards?.Count ?? 0;
        }
    }

    [Serializable]
    public class ConditionalRewardLevel3 : AConditionalReward
    {
        public List<ConditionalRewardLevel2> Rewards = new List<ConditionalRewardLevel2>();

        internal override IConditionalReward GetRewardsAt(int index)
        {
            if (Rewards != null && index >= 0 && index < Rewards.Count)
            {
                return Rewards[index];
            }
            return null;
        }

        internal override int GetNumOfRewards()
        {
            return Rewards?.Count ?? 0;
        }
    }
}
