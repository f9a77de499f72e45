/*
 * An amount of one currency. Like CharacterCardAmount for cards, it is a mutable class, so
 * everyone holding the same entry sees changes made to it, and AddCurrencyAmount keeps at most one
 * entry per currency in a list by adding to the entry that is already there.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Dough
{
    [Serializable]
    public class CurrencyAmount
    {
        public CurrencyID ID;

        public long Value;

        public CurrencyAmount()
        {
        }

        public CurrencyAmount(CurrencyID id, long value)
        {
            ID = id;
            Value = value;
        }

        public static CurrencyAmount GetNew(CurrencyID id, long value)
        {
            return new CurrencyAmount(id, value);
        }

        public CurrencyAmount Copy()
        {
            return new CurrencyAmount(ID, Value);
        }

        /// <summary>
        /// Example: [Coins:20] with Coins 30 added becomes [Coins:50], and Diamonds 5 is appended
        /// as a new entry. Undefined currencies and amounts of zero or less are ignored.
        /// </summary>
        public static void AddCurrencyAmount(ref List<CurrencyAmount> currencyAmounts, CurrencyID id, long value)
        {
            if (currencyAmounts == null || id == CurrencyID.Undefined || value <= 0)
            {
                return;
            }
            for (int i = 0; i < currencyAmounts.Count; i++)
            {
                CurrencyAmount currencyAmount = currencyAmounts[i];
                if (currencyAmount.ID == id)
                {
                    currencyAmount.Value += value;
                    return;
                }
            }
            currencyAmounts.Add(new CurrencyAmount(id, value));
        }

        public override string ToString()
        {
            return ID + ":" + Value;
        }
    }
}
