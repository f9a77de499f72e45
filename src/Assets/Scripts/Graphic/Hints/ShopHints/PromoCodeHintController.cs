/*
 * Shows a promo-code badge until a promo code has been inserted, and reports its state through
 * IAlertHint so that a group can combine it. When the promo window closes with a bool result, the
 * badge is hidden for true and shown for false.
 */
using static Assets.Scripts.Data.GlobalData;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints.ShopHints {
    public class PromoCodeHintController : MonoBehaviour, IAlertHint {
        public GameObject Hint;
        private readonly Signal<bool> _signalAlertStateChanged = new Signal<bool>();

        private void OnEnable() {
            if (Hint != null) {
                Hint.SetActive(IsAlertActive);
            }
        }

        /// <summary>
        /// The signal is sent with false whatever the result, and listeners such as AlertHintsGroup
        /// recompute from IsAlertActive anyway.
        /// </summary>
        public void OnCloseWindow(WindowReturnData data) {
            if (data != null && Hint != null && data.Result is bool) {
                Hint.SetActive(!(bool)data.Result);
                SignalAlertStateChanged.Dispatch(false);
            }
        }

        public bool IsAlertActive => !ApplicationData.PromoCodeInserted;
        public Signal<bool> SignalAlertStateChanged => _signalAlertStateChanged;
    }
}
