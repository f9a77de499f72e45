/*
 * Defines a reward node that either grants a random currency or card amount itself or combines
 * child nodes, where OR picks one child by weight and AND runs every child. GenerateRewards
 * appends to lists the caller passes in, so one call on the root collects the result of the whole
 * tree. Subclasses supply the children through GetRewardsAt and GetNumOfRewards.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Reward;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Data.ConditionalReward
{
    [Serializable]
    public abstract class AConditionalReward:IConditionalReward
    {
        public ConditionalRewardType Type;
        /// <summary>
        /// Only the member that matches Type is used for leaf rewards.
        /// </summary>
        public RandomCurrencyAmount RandomCurrencyAmount;
        public RandomCardAmount RandomCardAmount;
        /// <summary>
        /// The default of 100 makes the node always pay out unless the data sets a lower value.
        /// </summary>
        [SerializeField] private float _probability = 100f;
        /// <summary>
        /// One generator is shared by every reward node. System.Random is not thread-safe, so
        /// generation has to stay on one thread.
        /// </summary>
        private static readonly System.Random Rng = new System.Random();

        public float Probability { get { return _probability; } set { _probability = value; } }

        public void GenerateRewards(ref System.Collections.Generic.List<CurrencyAmount> currencyAmounts,
            ref System.Collections.Generic.List<CharacterCardAmount> cardAmounts, bool useProbability = true)
        {
            // Probability is a percentage. At 25, the node is skipped whenever NextDouble returns
            // 0.25 or more, about three times in four; a value of 100 or more always passes, and 0
            // or below always skips.
            if (useProbability
                && Probability < 100f
                && Rng.NextDouble() >= Probability*0.01f)
            {
                return;
            }

            int childRewardsAmount = GetNumOfRewards();
            switch (Type)
            {
                case ConditionalRewardType.Currency:
                    CurrencyID id;
                    long amount;
                    RandomCurrencyAmount.GetCurrencyAmount(out id, out amount);
                    CurrencyAmount.AddCurrencyAmount(ref currencyAmounts, id, amount);
                    break;
                case ConditionalRewardType.Card:
                    CharacterCardAmount.AddCardAmount(ref cardAmounts, RandomCardAmount.GenerateCardAmount());
                    break;
                // Here the children's Probability values act as weights. The chosen child runs
                // with useProbability false, so its own chance roll is not applied on top of the
                // weighting.
                case ConditionalRewardType.OR:
                    if (childRewardsAmount > 0)
                    {
                        float[] weights = new float[childRewardsAmount];
                        for (int i = 0; i < childRewardsAmount; ++i)
                        {
                            weights[i] = GetRewardsAt(i).Probability;
                        }
                        int choice = MathHelper.RandomWeighted(weights);
                        GetRewardsAt(choice).GenerateRewards(ref currencyAmounts, ref cardAmounts, false);
                    }
                    break;
                // Each child gets its own independent chance roll, so an AND node can grant only
                // some of its children, or none of them.
                case ConditionalRewardType.AND:
                    for (int i = 0; i < childRewardsAmount; ++i)
                    {
                        GetRewardsAt(i).GenerateRewards(ref currencyAmounts, ref cardAmounts, true);
                    }
                    break;
                default:
                    // An unknown Type throws. Anything already appended to the lists by earlier
                    // nodes stays there.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// OR and AND call this with indices from 0 to GetNumOfRewards() - 1.
        /// </summary>
        internal abstract IConditionalReward GetRewardsAt(int index);

        internal abstract int GetNumOfRewards();
    }
}
