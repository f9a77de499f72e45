/*
 * Shows up to six daily reward amounts in fixed slots, where list entry i feeds the i-th item
 * display. SetAmounts and Clear each refresh every slot at once. ItemsInside reports whether a
 * non-empty list was last applied, not how many slots ended up visible.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using UnityEngine;

namespace Assets.Scripts.Graphic.Rewards
{
    public class DailyRewardDisplay : MonoBehaviour
    {
        [Header("Items")]
        public CurrencyDisplay Item1;
        public CurrencyDisplay Item2;
        public CurrencyDisplay Item3;
        public CurrencyDisplay Item4;
        public CurrencyDisplay Item5;
        public CurrencyDisplay Item6;

        /// <summary>
        /// Assigning this field directly does not refresh the slots; only SetAmounts and Clear
        /// redraw them.
        /// </summary>
        public List<CurrencyAmount> CurrentAmounts;

        public bool ItemsInside { get; private set; }

        public void Clear()
        {
            CurrentAmounts = null;
            UpdateGraphic();
        }

        public void SetAmounts(List<CurrencyAmount> currencyAmounts)
        {
            CurrentAmounts = currencyAmounts;
            UpdateGraphic();
        }

        void UpdateGraphic()
        {
            // A null or empty list hides every slot, and slots left unassigned in the Inspector
            // are skipped.
            if (CurrentAmounts == null || CurrentAmounts.Count == 0)
            {
                if (Item1 != null)
                    Item1.gameObject.SetActive(false);

                if (Item2 != null)
                    Item2.gameObject.SetActive(false);

                if (Item3 != null)
                    Item3.gameObject.SetActive(false);

                if (Item4 != null)
                    Item4.gameObject.SetActive(false);

                if (Item5 != null)
                    Item5.gameObject.SetActive(false);

                if (Item6 != null)
                    Item6.gameObject.SetActive(false);

                ItemsInside = false;
            }
            else
            {
                if (Item1 != null)
                    SetItem(Item1, 0);

                if (Item2 != null)
                    SetItem(Item2, 1);

                if (Item3 != null)
                    SetItem(Item3, 2);

                if (Item4 != null)
                    SetItem(Item4, 3);

                if (Item5 != null)
                    SetItem(Item5, 4);

                if (Item6 != null)
                    SetItem(Item6, 5);

                ItemsInside = true;
            }
        }

        /// <summary>
        /// A slot is shown only when the list reaches its index and that amount is above zero. A
        /// list of two amounts hides items three to six, and a zero amount hides its own slot.
        /// </summary>
        void SetItem(CurrencyDisplay item, int index)
        {
            if (CurrentAmounts.Count > index && CurrentAmounts[index].Value > 0)
            {
                CurrencyAmount amount = CurrentAmounts[index];
                item.gameObject.SetActive(true);
                // These three currency IDs get an "x" suffix after the number; other IDs are drawn
                // without it.
                if (amount.ID == CurrencyID.Dumb1 ||
                    amount.ID == CurrencyID.Shields ||
                    amount.ID == CurrencyID.Brick)
                {
                    item.UseTextAdditions = true;
                    item.Sufix = "x";
                }
                else
                {
                    item.UseTextAdditions = false;
                }
                item.SetCurrency(amount);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
