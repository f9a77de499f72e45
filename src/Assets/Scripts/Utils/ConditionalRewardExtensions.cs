/*
 * Works out the lowest and highest amount of coins, diamonds and each card rarity that a
 * conditional reward tree can grant. The AConditionalReward overload of CountRewards recurses
 * through the tree: currency and card leaves turn one configured amount into a range, AND nodes
 * sum their children's ranges, OR nodes keep the lowest minimum and highest maximum across their
 * children, and a node with Probability under 100 then drops every minimum to 0. Each result is an
 * Amounts object holding one AmountRange per category. Add and Aggregate always build new objects,
 * while ZeroMin changes the ranges in place.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Reward;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class ConditionalRewardExtensions
    {
        /// <summary>
        /// Recursive entry point: leaves give their own ranges and inner nodes combine the ranges
        /// of their children. Example: an AND of a fixed 100 coins and a random 50–80 coins yields
        /// coins 150–180, and every other category stays at 0–0.
        /// </summary>
        public static Amounts CountRewards(this AConditionalReward reward)
        {
            // All-zero ranges: returned as they are when a leaf has no amount data, and used as
            // the seed that the AND loop folds its children into.
            var result = new Amounts();
            
            switch(reward.Type)
            {
                case ConditionalRewardType.Currency:
                {
                    // A null amount on a leaf leaves the result at 0–0 instead of failing.
                    if(reward.RandomCurrencyAmount != null)
                        result = reward.RandomCurrencyAmount.CountRewards();
                    
                    break;
                }

                case ConditionalRewardType.Card:
                {
                    if(reward.RandomCardAmount != null)
                        result = reward.RandomCardAmount.CountRewards();
                    
                    break;
                }

                case ConditionalRewardType.AND:
                {
                    for(var i = 0; i < reward.GetNumOfRewards(); i++)
                    {
                        // Children must be AConditionalReward instances, because the as-cast gives
                        // null otherwise and the recursive call then reads Type from that null.
                        var itemReward = reward.GetRewardsAt(i) as AConditionalReward;
                        // Sums the child into the running total, so an AND reports the smallest
                        // and largest totals when all children are paid out together.
                        result = Amounts.Add(result, CountRewards(itemReward));
                    }
                    
                    break;
                }

                case ConditionalRewardType.OR:
                {
                    for(var i = 0; i < reward.GetNumOfRewards(); i++)
                    {
                        var itemReward = reward.GetRewardsAt(i) as AConditionalReward;
                        // The fold starts from the first child's ranges. Example: an OR of 5–10
                        // diamonds and a fixed 20 diamonds traces Min(5,20)=5 and Max(10,20)=20,
                        // giving 5–20.
                        var childAmounts = CountRewards(itemReward);
                        result = i == 0 ? childAmounts : Amounts.Aggregate(result, childAmounts);
                    }
                    
                    break;
                }

                default:
                    // Any reward type other than the four handled above stops the whole count with
                    // an exception.
                    throw new Exception("Unknown reward type");
            }

            // Applied after the children are combined and at every level of recursion; only Min
            // changes. Example: a fixed 100 coins with Probability 50 reports 0–100, and a
            // Probability of 100 or more keeps 100–100.
            if(reward.Probability < 100)
                result.ZeroMin();

            return result;
        }

        /// <summary>
        /// Only Coins and Diamonds are counted. Any other currency logs an error and returns all
        /// zeros, so the surrounding count still finishes.
        /// </summary>
        public static Amounts CountRewards(this RandomCurrencyAmount currency)
        {
            var result = new Amounts();
            switch(currency.CurrencyID)
            {
                case CurrencyID.Coins:
                    CountCurrencyRewardSingle(currency, ref result.Coins);
                    break;
                case CurrencyID.Diamonds:
                    CountCurrencyRewardSingle(currency, ref result.Diamonds);
                    break;
                default:
                    Debug.LogErrorFormat("Conditional reward contains currency '{0}', which won't be counted.", currency.CurrencyID);
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Each of the four rarities goes to its own range. Any other rarity logs an error and
        /// contributes nothing.
        /// </summary>
        public static Amounts CountRewards(this RandomCardAmount cards)
        {
            var result = new Amounts();
            switch(cards.Rarity)
            {
                case RarityTag.Common:
                    CountCardRewardSingle(cards, ref result.CommonCards);
                    break;
                case RarityTag.Rare:
                    CountCardRewardSingle(cards, ref result.RareCards);
                    break;
                case RarityTag.Epic:
                    CountCardRewardSingle(cards, ref result.EpicCards);
                    break;
                case RarityTag.Legendary:
                    CountCardRewardSingle(cards, ref result.LegendaryCards);
                    break;
                default:
                    Debug.LogErrorFormat("Conditional reward contains card of rarity '{0}', which won't be counted.", cards.Rarity);
                    break;
            }
            
            return result;
        }
        
        /// <summary>
        /// Adds into the range passed by reference. A random reward contributes MinAmount to Min
        /// and MaxAmount to Max, and a fixed reward adds Amount to both, for example a fixed 3
        /// cards gives 3–3.
        /// </summary>
        private static void CountCardRewardSingle(RandomCardAmount cards, ref AmountRange target)
        {
            if(cards.IsRandom)
            {
                target.Min += cards.MinAmount;
                target.Max += cards.MaxAmount;
            }
            else
            {
                target.Min += cards.Amount;
                target.Max += cards.Amount;
            }
        }

        /// <summary>
        /// Same rule as the card case, except that each amount goes through an int cast before it
        /// is added.
        /// </summary>
        private static void CountCurrencyRewardSingle(RandomCurrencyAmount currency, ref AmountRange target)
        {
            if(currency.IsRandom)
            {
                target.Min += (int) currency.MinAmount;
                target.Max += (int) currency.MaxAmount;
            }
            else
            {
                target.Min += (int) currency.Amount;
                target.Max += (int) currency.Amount;
            }
        }

        /// <summary>
        /// One range per currency and rarity, each starting at 0–0. The public fields are what
        /// Unity's serializer reads.
        /// </summary>
        [Serializable]
        public class Amounts
        {
            public AmountRange Coins = new AmountRange();
            public AmountRange Diamonds = new AmountRange();
            public AmountRange CommonCards = new AmountRange();
            public AmountRange RareCards = new AmountRange();
            public AmountRange EpicCards = new AmountRange();
            public AmountRange LegendaryCards = new AmountRange();

            /// <summary>
            /// Sums each category's range into a fresh object and leaves both inputs unchanged; AND
            /// nodes use it.
            /// </summary>
            public static Amounts Add(Amounts amounts1, Amounts amounts2)
            {
                return new Amounts
                {
                    Coins = AmountRange.Add(amounts1.Coins, amounts2.Coins),
                    Diamonds = AmountRange.Add(amounts1.Diamonds, amounts2.Diamonds),
                    CommonCards = AmountRange.Add(amounts1.CommonCards, amounts2.CommonCards),
                    RareCards = AmountRange.Add(amounts1.RareCards, amounts2.RareCards),
                    EpicCards = AmountRange.Add(amounts1.EpicCards, amounts2.EpicCards),
                    LegendaryCards = AmountRange.Add(amounts1.LegendaryCards, amounts2.LegendaryCards),
                };
            }

            /// <summary>
            /// Per category, keeps the smaller Min and the larger Max in a fresh object; OR nodes
            /// use it.
            /// </summary>
            public static Amounts Aggregate(Amounts amounts1, Amounts amounts2)
            {
                return new Amounts
                {
                    Coins = AmountRange.Aggregate(amounts1.Coins, amounts2.Coins),
                    Diamonds = AmountRange.Aggregate(amounts1.Diamonds, amounts2.Diamonds),
                    CommonCards = AmountRange.Aggregate(amounts1.CommonCards, amounts2.CommonCards),
                    RareCards = AmountRange.Aggregate(amounts1.RareCards, amounts2.RareCards),
                    EpicCards = AmountRange.Aggregate(amounts1.EpicCards, amounts2.EpicCards),
                    LegendaryCards = AmountRange.Aggregate(amounts1.LegendaryCards, amounts2.LegendaryCards),
                };
            }

            /// <summary>
            /// Changes this object's ranges in place and leaves every Max as it is.
            /// </summary>
            public void ZeroMin()
            {
                Coins.ZeroMin();
                Diamonds.ZeroMin();
                CommonCards.ZeroMin();
                RareCards.ZeroMin();
                EpicCards.ZeroMin();
                LegendaryCards.ZeroMin();
            }

            /// <summary>
            /// Rebuilt on every read from the four card ranges. Example: common 2–4, rare 0–1 and
            /// nothing else gives 2–5.
            /// </summary>
            public AmountRange TotalCards
            {
                get
                {
                    AmountRange result = new AmountRange();

                    foreach(AmountRange item in new AmountRange[] {CommonCards, RareCards, EpicCards, LegendaryCards})
                    {
                        result = AmountRange.Add(result, item);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// A reference type, so ZeroMin on an instance affects every holder of that same instance.
        /// </summary>
        [Serializable]
        public class AmountRange
        {
            public int Min;
            public int Max;

            public static AmountRange Add(AmountRange range1, AmountRange range2)
            {
                return new AmountRange
                {
                    Min = range1.Min + range2.Min,
                    Max = range1.Max + range2.Max
                };
            }

            /// <summary>
            /// Widens to cover both ranges. Example: 5–10 and 20–20 give 5–20.
            /// </summary>
            public static AmountRange Aggregate(AmountRange range1, AmountRange range2)
            {
                return new AmountRange
                {
                    Min = Mathf.Min(range1.Min, range2.Min),
                    Max = Mathf.Max(range1.Max, range2.Max)
                };
            }

            public void ZeroMin()
            {
                Min = 0;
            }
        }
    }    
}
