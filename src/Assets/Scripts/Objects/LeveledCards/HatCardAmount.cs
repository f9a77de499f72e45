/*
 * Per-ID counts of hat cards, kept as a list in which AddCardAmount keeps at most one entry per
 * ID. MergeCardAmounts folds a source list into a destination by calling AddCardAmount for each
 * source entry. That call adds to an existing entry's Value or appends a copy.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Data.Character;

namespace Assets.Scripts.Objects.LeveledCards
{
    [System.Serializable]
    public class HatCardAmount : BaseCardAmount<HatID>
    {
        public HatCardAmount()
        {
        }
        public HatCardAmount(HatID cardID, int value)
        {
            this.CardID = cardID;
            this.Value = value;
        }
        public void Set(HatID cardID, int value)
        {
            this.CardID = cardID;
            this.Value = value;
        }
        public HatCardAmount Copy()
        {
            return new HatCardAmount(CardID, Value);
        }
        public static HatCardAmount GetNew(HatID cardID, int value)
        {
            return new HatCardAmount(cardID, value);
        }
        /// <summary>
        /// Joins the ID's name and the count with a colon, e.g. Value 4 gives the ID name followed
        /// by ":4".
        /// </summary>
        public String ToCustomString()
        {
            String result = CardID.ToString();
            result += ":" + Value;
            return result;
        }
        
        /// <summary>
        /// Example: dest [A:1] merged with source [A:2, B:3] becomes [A:3, B:3]. Source entries
        /// stay unchanged.
        /// </summary>
        public static void MergeCardAmounts(ref List<HatCardAmount> destCardAmounts, List<HatCardAmount> sourceCardAmounts)
        {
            for (int i = 0; i < sourceCardAmounts.Count; i++)
            {
                AddCardAmount(ref destCardAmounts, sourceCardAmounts[i]);
            }
        }
        
        /// <summary>
        /// Undefined IDs and amounts of zero or less are skipped. The first entry with the same ID
        /// receives the amount; otherwise a new entry is appended.
        /// </summary>
        public static void AddCardAmount(ref List<HatCardAmount> cardAmounts, HatID cardID, int amount)
        {
            if (cardAmounts == null || cardID == HatID.Undefined || amount <= 0)
            {
                return;
            }
            for (int i = 0; i < cardAmounts.Count; i++)
            {
                HatCardAmount cardAmount = cardAmounts[i];
                if (cardAmount.CardID == cardID)
                {
                    cardAmount.Value += amount;
                    return;
                }
            }
            cardAmounts.Add(new HatCardAmount(cardID, amount));
        }
        public static void AddCardAmount(ref List<HatCardAmount> cardAmounts, HatCardAmount HatCardAmount)
        {
            if (cardAmounts == null || HatCardAmount.CardID == HatID.Undefined || HatCardAmount.Value <= 0)
            {
                return;
            }
            for (int i = 0; i < cardAmounts.Count; i++)
            {
                HatCardAmount cardAmount = cardAmounts[i];
                if (cardAmount.CardID == HatCardAmount.CardID)
                {
                    cardAmount.Value += HatCardAmount.Value;
                    return;
                }
            }
            // Appending a copy keeps the destination list from sharing objects with the caller's
            // source.
            cardAmounts.Add(HatCardAmount.Copy());
        }
    }
}
