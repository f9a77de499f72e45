/*
 * Shows a gift badge while the player holds any basic, rare or legendary BrfCs currency. It
 * listens for currency changes only while enabled. CheckState reads the three balances, and
 * SetState shows the badge with its Created animation or plays the Destroy animation. The badge
 * only appears during the first NumOfAppStartsActive app opens.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Graphic.Hints {
    public class GetFreeGiftHintController : MonoBehaviour {
        public GameObject TargetObject;

        /// <summary>
        /// The last computed availability. It can be true while the badge stays hidden, once the
        /// app-open limit has passed.
        /// </summary>
        public bool Available { get; private set; }

        /// <summary>
        /// Passing false forces SetState even if Available already matches, so that TargetObject is
        /// synced on every enable.
        /// </summary>
        private void OnEnable() {
            if (Assets.Scripts.Core.Dough.Currency.Instance != null) {
                Assets.Scripts.Core.Dough.Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
            }

            CheckState(false);
        }
        
        private void OnDisable() {
            if (Assets.Scripts.Core.Dough.Currency.Instance != null) {
                Assets.Scripts.Core.Dough.Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        /// <summary>
        /// With actOnlyOnChange true, SetState runs only when the combined result flips, which
        /// avoids restarting animations on every currency event. Nothing happens if the Currency
        /// instance is missing.
        /// </summary>
        public void CheckState(bool actOnlyOnChange = true) {
            var currency = Assets.Scripts.Core.Dough.Currency.Instance;
            if (currency != null) {
                var anyCsValue = currency.GetCurrency(CurrencyID.BrfCsBasic) > 0
                                 || currency.GetCurrency(CurrencyID.BrfCsRare) > 0
                                 || currency.GetCurrency(CurrencyID.BrfCsLegendary) > 0;
                
                if (!actOnlyOnChange || anyCsValue != Available) {
                    SetState(anyCsValue);
                }
            }
        }

        /// <summary>
        /// Showing needs AppOpenCount of at most 20. For example, at 21 opens Available becomes
        /// true but TargetObject is left untouched. Hiding an object that is visible fires the
        /// Destroy trigger so the exit animation plays; an object that is not visible is simply
        /// deactivated.
        /// </summary>
        private void SetState(bool newState) {
            Available = newState;
            if (TargetObject != null) {
                if (Available) {
                    if (ApplicationData.AppOpenCount <= HintConstants.NumOfAppStartsActive) {
                        TargetObject.SetActive(Available);
                        TargetObject.GetComponent<Animator>().SetBool("Created", true);
                    }
                } else {
                    if (TargetObject.activeInHierarchy) {
                        TargetObject.GetComponent<Animator>().SetTrigger("Destroy");
                    } else {
                        TargetObject.SetActive(Available);
                    }
                }
            }
        }

        /// <summary>
        /// Other currencies cannot change the result, so they are filtered out before CheckState.
        /// </summary>
        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position) {
            if (currencyID == CurrencyID.BrfCsBasic ||
                currencyID == CurrencyID.BrfCsRare ||
                currencyID == CurrencyID.BrfCsLegendary) {
                
                CheckState();
            }
        }
    }
}
