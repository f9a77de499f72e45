/*
 * Shows the shop chest badge while the free chest timer has expired. The check runs on enable and
 * again whenever FreeChestTimer announces a chest change.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine.Events;

namespace Assets.Scripts.Graphic.Hints.ShopHints {
    public class ShopChestHintController : UnityEngine.MonoBehaviour {
        public UnityEngine.GameObject Hint;
        public ShopChestHintController() {}

        void OnEnable() {
            SetStatus();
            FreeChestTimer.OnFreeChestChange.AddListener(SetStatus);
        }

        void OnDisable() {
            FreeChestTimer.OnFreeChestChange.RemoveListener(SetStatus);
        }

        /// <summary>
        /// Only Timer1ID is consulted; a timer that is not expired hides the badge.
        /// </summary>
        private bool ConditionsCheck() {
           if (TimerManager.Instance.tm.IsTimerExpired(FreeChestTimer.Timer1ID)) {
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
