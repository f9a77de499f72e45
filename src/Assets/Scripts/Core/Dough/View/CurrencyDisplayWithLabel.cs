using TMPro;

namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// A currency display that also names the currency in a second text.
    /// </summary>
    public class CurrencyDisplayWithLabel : CurrencyDisplay
    {
        public TextMeshProUGUI LabelText;

        public override void SetCurrency(CurrencyID currencyID, long amount)
        {
            base.SetCurrency(currencyID, amount);
            if (LabelText != null)
            {
                LabelText.text = CurrencyUtils.IDToSaveID(currencyID);
            }
        }
    }
}
