using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// Shows only a currency's icon.
    /// </summary>
    public class CurrencyIconDisplay : MonoBehaviour
    {
        public Image Icon;

        public CurrencyID CurrentCurrencyID { get; private set; }

        public void SetCurrency(CurrencyID currencyID)
        {
            CurrentCurrencyID = currencyID;
            if (Icon != null)
            {
                Icon.sprite = Currency.Instance.GetCurrencyDefinition(currencyID).NormalSprite;
            }
        }
    }
}
