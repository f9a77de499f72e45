/*
 * Serializable reward rule for a currency, the currency twin of RandomCardAmount: a fixed Amount,
 * or, when IsRandom is set, an amount drawn between MinAmount and MaxAmount, both included.
 */
using System;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    [Serializable]
    public class RandomCurrencyAmount
    {
        public CurrencyID CurrencyID;

        public bool IsRandom;

        public long MinAmount;

        public long MaxAmount = 1;

        public long Amount = 1;

        /// <summary>
        /// One generator is shared by every rule, as in AConditionalReward, so generation has to
        /// stay on one thread.
        /// </summary>
        private static readonly Random Rng = new Random();

        /// <summary>
        /// A random range given the wrong way round (MaxAmount below MinAmount) yields MinAmount.
        /// </summary>
        public void GetCurrencyAmount(out CurrencyID currencyID, out long amount)
        {
            currencyID = CurrencyID;
            if (IsRandom)
            {
                amount = MaxAmount > MinAmount ? Rng.NextInt64(MinAmount, MaxAmount + 1) : MinAmount;
            }
            else
            {
                amount = Amount;
            }
        }
    }
}
