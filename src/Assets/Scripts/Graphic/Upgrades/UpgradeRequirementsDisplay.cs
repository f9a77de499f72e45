/*
 * Shows up to three upgrade costs as owned over required, coloured by whether the player has
 * enough, and redraws when a relevant currency changes. SetAmounts stores the cost array and draws
 * it. While enabled, the view listens to the currency change signal and redraws only when the
 * changed currency appears among the costs.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.Upgrades
{
    public class UpgradeRequirementsDisplay : MonoBehaviour
    {
        [Header("Items")]
        public CurrencyDisplay Item1;
        public CurrencyDisplay Item2;
        public CurrencyDisplay Item3;

        [Header("Colors")]
        public Color CorrectAmountColor;
        public Color NotEnoughColor;
        
        /// <summary>
        /// Entry i feeds the i-th item; a missing entry, or one with a value of zero or less, hides
        /// its item.
        /// </summary>
        public CurrencyAmount[] CurrentAmounts;

        void OnEnable()
        {
            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
        }
        void OnDisable()
        {
            if (Currency.Instance != null)
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
        }

        public void SetAmounts(CurrencyAmount[] currencyAmounts)
        {
            CurrentAmounts = currencyAmounts;
            UpdateGraphic();
        }

        /// <summary>
        /// A change to a currency not in the costs is ignored. The first match triggers one full
        /// redraw and ends the scan, so duplicate IDs still cause only one redraw.
        /// </summary>
        void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            if(CurrentAmounts == null)
                return;
            
            foreach (var currencyAmount in CurrentAmounts)
            {
                if(currencyAmount.ID == currencyID)
                {
                    UpdateGraphic();
                    return;
                }
            }
        }

        /// <summary>
        /// A null array hides all three items, and an empty array hides them too through the length
        /// checks below.
        /// </summary>
        void UpdateGraphic()
        {
            if (CurrentAmounts == null)
            {
                if (Item1 != null)
                    Item1.gameObject.SetActive(false);

                if (Item2 != null)
                    Item2.gameObject.SetActive(false);

                if (Item3 != null)
                    Item3.gameObject.SetActive(false);
            }
            else
            {
                if (Item1 != null)
                {
                    if (CurrentAmounts.Length > 0 && CurrentAmounts[0].Value > 0)
                    {
                        Item1.gameObject.SetActive(true);
                        SetItem(Item1, CurrentAmounts[0]);
                    }
                    else
                    {
                        Item1.gameObject.SetActive(false);
                    }
                }

                if (Item2 != null)
                {
                    if (CurrentAmounts.Length > 1 && CurrentAmounts[1].Value > 0)
                    {
                        Item2.gameObject.SetActive(true);
                        SetItem(Item2, CurrentAmounts[1]);
                    }
                    else
                    {
                        Item2.gameObject.SetActive(false);
                    }
                }

                if (Item3 != null)
                {
                    if (CurrentAmounts.Length > 2 && CurrentAmounts[2].Value > 0)
                    {
                        Item3.gameObject.SetActive(true);
                        SetItem(Item3, CurrentAmounts[2]);
                    }
                    else
                    {
                        Item3.gameObject.SetActive(false);
                    }
                }
            }

        }

        void SetItem(CurrencyDisplay item, CurrencyAmount currencyAmount)
        {
            // The owned amount is capped at the requirement, so the text never shows more than is
            // needed. Owning 250 against 100 shows 100/100 in the enough colour; owning 40 shows
            // 40/100 in the not-enough colour.
            var currentAmount = Mathf.Min((int) Currency.Instance.GetCurrency(currencyAmount.ID), (int) currencyAmount.Value);
            var isCorrectAmount = currentAmount == (int) currencyAmount.Value;
            var color = isCorrectAmount ? CorrectAmountColor : NotEnoughColor;
            // The builder comes from a shared helper and is cleared before use, since it may still
            // hold earlier text.
            var sb = StringHelper.StringBuilder;
            sb.Length = 0;
            sb.Append(currentAmount);
            sb.Append("/");
            sb.Append(currencyAmount.Value);
            item.SetCurrencyText(currencyAmount.ID, sb.ToString(), color);
        }
    }
}
