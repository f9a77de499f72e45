/*
 * Shows an open-briefcase hint for SelectedCurrency during early app opens until the briefcase is
 * unlocked. On enable it either plays the hint at once or waits for that currency to change. It
 * also subscribes to the shared hint-disappear signal, which plays the exit animation. Outside the
 * allowed window the object switches itself off.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints {
    public class OpenBriefcaseHintController : MonoBehaviour {

        public CurrencyID SelectedCurrency;
         public OpenBriefcaseHintController() {}

         /// <summary>
         /// Uses a strict bound: the hint is allowed only while AppOpenCount is below 20. Whether
         /// it plays now depends on a positive balance; otherwise it waits for a currency event.
         /// </summary>
         void OnEnable() {
             if (ApplicationData.AppOpenCount < HintConstants.NumOfAppStartsActive && !HintsData.BriefcaseUnlocked) {
                 if (IsBriefcaseAvailable()) {
                     ActivateHint();
                 } else if (Assets.Scripts.Core.Dough.Currency.Instance != null) {
                     Assets.Scripts.Core.Dough.Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
                 }
                 HintsData.OnHintDissapearSignal.AddListener(DeactivateHint);
             } else {
                 this.gameObject.SetActive(false);
             }
         }
         
         void OnDisable() {
             // Removes only this controller's listener from the shared HintsData signal.
             HintsData.OnHintDissapearSignal.RemoveListener(DeactivateHint);
             if (Assets.Scripts.Core.Dough.Currency.Instance != null) {
                 Assets.Scripts.Core.Dough.Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
             }
         }

         private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position) {
             // Any change to SelectedCurrency plays the hint; the new amount is not checked.
             if (currencyID == SelectedCurrency) {
                 ActivateHint();
             }
         }

         private bool IsBriefcaseAvailable() {
             var currency = Assets.Scripts.Core.Dough.Currency.Instance;
             if (currency != null) {
                 return currency.GetCurrency(SelectedCurrency) > 0;
             }

             return false;
         }

         private void ActivateHint() {
             GetComponent<Animator>().SetBool("Created", true);
         }

         /// <summary>
         /// Clears Created and fires Destroy, so the animator leaves the shown state and plays its
         /// exit.
         /// </summary>
         private void DeactivateHint() {
             GetComponent<Animator>().SetBool("Created", false);
             GetComponent<Animator>().SetTrigger("Destroy");
         }

    }

}
