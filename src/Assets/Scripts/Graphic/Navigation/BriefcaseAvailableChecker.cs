/*
 * Shows TargetObject while the player holds at least one basic, rare or legendary briefcase and
 * hides it otherwise. The check runs on enable and on each currency change for one of those three
 * kinds, and Available keeps the last result.
 */
using Assets.Scripts.Core.Dough;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class BriefcaseAvailableChecker : MonoBehaviour
    {
        public GameObject TargetObject;
        public bool Available { get; private set; }

        private void OnEnable()
        {
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
            }
            // Forced refresh: Available starts false, so without it a target left active would
            // never be hidden when no briefcases are held.
            CheckState(false);
        }

        private void OnDisable()
        {
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        public void CheckState(bool actOnlyOnChange = true)
        {
            Currency currency = Currency.Instance;
            if (currency != null)
            {
                // For example, 0 basic, 2 rare and 0 legendary briefcases give true.
                bool newState = currency.GetCurrency(CurrencyID.BrfCsBasic) > 0 || currency.GetCurrency(CurrencyID.BrfCsRare) > 0 || currency.GetCurrency(CurrencyID.BrfCsLegendary) > 0;
                // By default SetState runs only when the result differs from Available.
                if (!actOnlyOnChange || (newState != Available))
                {
                    SetState(newState);
                }
            }
        }

        private void SetState(bool newState)
        {
            Available = newState;
            if (TargetObject != null)
            {
                TargetObject.SetActive(Available);
            }
        }

        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            // Other currencies cannot change the result, so they are skipped.
            if ((currencyID == CurrencyID.BrfCsBasic) || (currencyID == CurrencyID.BrfCsRare) || (currencyID == CurrencyID.BrfCsLegendary))
            {
                CheckState();
            }
        }
    }
}
