/*
 * Shows or hides the shop badge from the state of the free-offer timer. SetStatus is the only
 * refresh path. It runs once on enable and again whenever the free-offer timer expires, a free
 * offer is obtained, the offers update, or the special-offer timer expires. Each run rebuilds
 * _count and _state through ConditionsCheck and then sets the hint, the backgrounds and the
 * number. Listeners added in OnEnable are removed in OnDisable, so the badge only reacts while the
 * object is active.
 */
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation {
    public class ShopChangeChecker : MonoBehaviour {
        public GameObject Hint;
        public GameObject FreeBG;
        public GameObject OfferBG;
        public TextMeshProUGUI Number;

        /// <summary>
        /// _count and _state are reset on every ConditionsCheck: -1 hides the hint, 0 shows the
        /// free background and 1 shows the offer background.
        /// </summary>
        private int _count;
        private int _state = -1;

        private void OnEnable() {
            SetStatus();
            ConsumedTimersChecker.OnFreeOfferTimerExpired.AddListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.AddListener(SetStatus);
            Singleton<OfferManager>.Instance.SignalOnUpdateOffers.AddListener(SetStatus);
            // The special-offer timer reference can be null; the subscription is then skipped and
            // stays missing until the component is enabled again.
            if (OfferManager.SpecialOfferTimerRef != null) {
                OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.AddListener(SetStatus);
            }
        }

        private void OnDisable() {
            ConsumedTimersChecker.OnFreeOfferTimerExpired.RemoveListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.RemoveListener(SetStatus);
            // Unity's bool conversion skips the removal when the manager is null or already
            // destroyed, as can happen during scene teardown.
            if (Singleton<OfferManager>.Instance)
                Singleton<OfferManager>.Instance.SignalOnUpdateOffers.RemoveListener(SetStatus);
            if (OfferManager.SpecialOfferTimerRef != null) {
                OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.RemoveListener(SetStatus);
            }
        }


        private void ConditionsCheck() {
            _count = 0;
            _state = -1; //unknown

            // A free-offer timer that has expired or is not running counts as one claimable free
            // offer, giving _count 1 and _state 0.
            if (Singleton<TimerManager>.Instance.tm.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID) ||
                !Singleton<TimerManager>.Instance.tm.IsTimerRunning(FreeOfferTimerController.FreeOfferTimerID)) {
                _count++;
                _state = 0;
            }
        }

        /// <summary>
        /// Inspector context-menu commands that mark the named timer expired if it is running.
        /// </summary>
        [ContextMenu("Expire freechest1 ")]
        private void ExpireTimersFreeChest1() {
            Singleton<TimerManager>.Instance.tm.SetExpiredIfRunning(FreeChestTimer.Timer1ID);
        }

        [ContextMenu("Expire freeoffer ")]
        private void ExpireTimersFreeOffer() {
            Singleton<TimerManager>.Instance.tm.SetExpiredIfRunning(FreeOfferTimerController.FreeOfferTimerID);
        }

        private void SetStatus() {
            ConditionsCheck();

            // Each required reference is checked before use. A missing one logs an error and hides
            // the hint, except Hint itself, which has nothing to hide.
            if (Hint == null) {
                Debug.LogError("Hint object not set.");
                return;
            }
            if (OfferBG == null) {
                Hint.SetActive(false);
                Debug.LogError("OfferBG object not set.");
                return;
            }
            if (FreeBG == null) {
                Hint.SetActive(false);
                Debug.LogError("FreeBG object not set.");
                return;
            }
            if (Number == null) {
                Hint.SetActive(false);
                Debug.LogError("Number object not set.");
                return;
            }

            // Example: the free timer has expired, so _state is 0 and _count is 1; the hint shows
            // the free background with the text "1".
            switch (_state) {
                case 0:
                    Hint.SetActive(true);
                    FreeBG.SetActive(true);
                    OfferBG.SetActive(false);
                    Number.text = _count.ToString();
                    break;
                case 1:
                    Hint.SetActive(true);
                    OfferBG.SetActive(true);
                    FreeBG.SetActive(false);
                    Number.text = _count.ToString();
                    break;
                default:
                    Hint.SetActive(false);
                    break;
            }

            // The second check recomputes from the same timer state, so the fields end with the
            // values just displayed.
            ConditionsCheck();
        }
    }
}
