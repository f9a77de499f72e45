/*
 * Shows the shop coins badge while the free offer can be claimed. The check runs on enable, when
 * the offer timer expires and when the offer is taken.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine.Events;

namespace Assets.Scripts.Graphic.Hints.ShopHints {
    public class ShopCoinsHintController : UnityEngine.MonoBehaviour {
        public UnityEngine.GameObject Hint;
        public ShopCoinsHintController() {}

        /// <summary>
        /// Listens to two sources: expiry can turn the badge on, and taking the offer can turn it
        /// off.
        /// </summary>
        void OnEnable() {
            SetStatus();
            ConsumedTimersChecker.OnFreeOfferTimerExpired.AddListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.AddListener(SetStatus);
        }

        void OnDisable() {
            ConsumedTimersChecker.OnFreeOfferTimerExpired.RemoveListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.RemoveListener(SetStatus);
        }

        /// <summary>
        /// A timer that has expired or is not running counts as available. For example, a timer
        /// that was never started is not running, so the badge shows.
        /// </summary>
        private bool ConditionsCheck() {
            if (TimerManager.Instance.tm.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID)
                || !TimerManager.Instance.tm.IsTimerRunning(FreeOfferTimerController.FreeOfferTimerID)) {
                return true;
            }
            
            return false;
        }

        private void SetStatus() {
            if (Hint != null) {
                Hint.SetActive(ConditionsCheck());
            }
        }
    }
}
