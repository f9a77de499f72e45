namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// A currency display that follows the player's balance of CurrencyID while AutoUpdate is set.
    /// Turning AutoUpdate off lets the owner show its own figure through SetCurrency.
    /// </summary>
    public class CurrencyController : CurrencyDisplay
    {
        public CurrencyID CurrencyID;
        public bool AutoUpdate = true;

        private void OnEnable()
        {
            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
            if (AutoUpdate)
            {
                SetCurrency(CurrencyID, Currency.Instance.GetCurrency(CurrencyID));
            }
        }

        private void OnDisable()
        {
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, UnityEngine.Vector3 position)
        {
            if (AutoUpdate && currencyID == CurrencyID)
            {
                SetCurrency(currencyID, amount);
            }
        }
    }
}
