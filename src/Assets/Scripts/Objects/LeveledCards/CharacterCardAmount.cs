/*
 * Per-ID counts of character cards, kept as a list in which AddCardAmount keeps at most one entry
 * per ID. MergeCardAmounts folds one list into another by calling AddCardAmount for each source
 * entry. That call either adds to the matching entry's Value or appends a new entry.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    [Serializable]
    public class CharacterCardAmount : BaseCardAmount<CharacterCardID>
    {
        public CharacterCardAmount()
        {
        }
        public CharacterCardAmount(CharacterCardID cardID, int value)
        {
            this.CardID = cardID;
            this.Value = value;
        }
        public void Set(CharacterCardID cardID, int value)
        {
            this.CardID = cardID;
            this.Value = value;
        }
        public CharacterCardAmount Copy()
        {
            return new CharacterCardAmount(CardID, Value);
        }
        public static CharacterCardAmount GetNew(CharacterCardID cardID, int value)
        {
            return new CharacterCardAmount(cardID, value);
        }
        public String ToCustomString()
        {
            String result = CardID.ToString();
            result += ":" + Value;
            return result;
        }
        
        /// <summary>
        /// Example: dest [A:2] merged with source [A:3, B:1] becomes [A:5, B:1]. Source entries are
        /// not modified.
        /// </summary>
        public static void MergeCardAmounts(ref List<CharacterCardAmount> destCardAmounts, List<CharacterCardAmount> sourceCardAmounts)
        {
            for (int i = 0; i < sourceCardAmounts.Count; i++)
            {
                AddCardAmount(ref destCardAmounts, sourceCardAmounts[i]);
            }
        }
        
        /// <summary>
        /// Undefined IDs and non-positive amounts are ignored, so counts can only grow here. The
        /// scan is linear and stops at the first entry with the same ID.
        /// </summary>
        public static void AddCardAmount(ref List<CharacterCardAmount> cardAmounts, CharacterCardID cardID, int amount)
        {
            if (cardAmounts == null || cardID == CharacterCardID.Undefined || amount <= 0)
            {
                return;
            }
            for (int i = 0; i < cardAmounts.Count; i++)
            {
                CharacterCardAmount cardAmount = cardAmounts[i];
                if (cardAmount.CardID == cardID)
                {
                    cardAmount.Value += amount;
                    return;
                }
            }
            cardAmounts.Add(new CharacterCardAmount(cardID, amount));
        }
        public static void AddCardAmount(ref List<CharacterCardAmount> cardAmounts, CharacterCardAmount characterCardAmount)
        {
            if (cardAmounts == null || characterCardAmount.CardID == CharacterCardID.Undefined || characterCardAmount.Value <= 0)
            {
                return;
            }
            for (int i = 0; i < cardAmounts.Count; i++)
            {
                CharacterCardAmount cardAmount = cardAmounts[i];
                if (cardAmount.CardID == characterCardAmount.CardID)
                {
                    cardAmount.Value += characterCardAmount.Value;
                    return;
                }
            }
            // A copy is appended rather than the passed object, so later additions to the
            // destination don't change the caller's source entry.
            cardAmounts.Add(characterCardAmount.Copy());
        }
    }
}
