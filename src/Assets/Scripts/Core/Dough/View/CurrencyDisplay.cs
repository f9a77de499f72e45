/*
 * Shows an amount of one currency: the number in its text and, when an icon is assigned, the
 * currency's sprite. SetCurrency with an amount only keeps the current currency, so a display can
 * also count things that are not currencies, such as seconds or points. With UseTextAdditions the
 * Sufix follows the number, for example "5x".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Dough.View
{
    public class CurrencyDisplay : MonoBehaviour
    {
        public TextMeshProUGUI AmountText;
        public Image CurrencyImage;

        public bool UseTextAdditions;
        public string Sufix = "";

        [SerializeField]
        private CurrencyID _currencyID;
        [SerializeField]
        private long _amount;

        public CurrencyID CurrentCurrencyID
        {
            get { return _currencyID; }
        }

        public long Amount
        {
            get { return _amount; }
        }

        public void SetCurrency(CurrencyAmount currencyAmount)
        {
            SetCurrency(currencyAmount.ID, currencyAmount.Value);
        }

        public virtual void SetCurrency(CurrencyID currencyID, long amount)
        {
            _currencyID = currencyID;
            _amount = amount;
            UpdateIcon();
            UpdateText();
        }

        /// <summary>
        /// Changes the currency and its icon and keeps the amount.
        /// </summary>
        public void SetCurrency(CurrencyID currencyID)
        {
            SetCurrency(currencyID, _amount);
        }

        /// <summary>
        /// Changes the amount and keeps the currency.
        /// </summary>
        public void SetCurrency(long amount)
        {
            SetCurrency(_currencyID, amount);
        }

        /// <summary>
        /// Shows any text, such as "N/A", in the given colour instead of an amount.
        /// </summary>
        public void SetCurrencyText(CurrencyID currencyID, string text, Color color)
        {
            _currencyID = currencyID;
            UpdateIcon();
            if (AmountText != null)
            {
                AmountText.text = text;
                AmountText.color = color;
            }
        }

        /// <summary>
        /// The text shown for the amount; subclasses may show another figure.
        /// </summary>
        protected virtual string FormatAmount(long amount)
        {
            return UseTextAdditions ? amount + Sufix : amount.ToString();
        }

        protected void UpdateText()
        {
            if (AmountText != null)
            {
                AmountText.text = FormatAmount(_amount);
            }
        }

        private void UpdateIcon()
        {
            if (CurrencyImage != null && _currencyID != CurrencyID.Undefined && Currency.Instance != null)
            {
                CurrencyImage.sprite = Currency.Instance.GetCurrencyDefinition(_currencyID).NormalSprite;
            }
        }
    }
}
