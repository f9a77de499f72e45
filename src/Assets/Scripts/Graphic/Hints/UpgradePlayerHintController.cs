/*
 * Plays a card-upgrade hint during the first app opens until an upgrade is bought, and plays its
 * exit animation when the shared hint-disappear signal fires. Outside that window the object
 * deactivates itself on enable.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Graphic.Player;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Graphic.Hints {
    public class UpgradePlayerHintController : MonoBehaviour {
        public UpgradePlayerHintController() {}

        /// <summary>
        /// Like the briefcase hint, it needs AppOpenCount below 20. It subscribes before setting
        /// Created, so a disappear signal can reach it once it is shown.
        /// </summary>
        private void OnEnable() {
            if (ApplicationData.AppOpenCount < HintConstants.NumOfAppStartsActive && !HintsData.CardUpgradeBought) {
                HintsData.OnHintDissapearSignal.AddListener(DeactivateHint);
                GetComponent<Animator>().SetBool("Created", true);
            } else {
                this.gameObject.SetActive(false);
            }
            
        }

        private void OnDisable() {
            // Removes only this controller's listener from the shared signal.
            HintsData.OnHintDissapearSignal.RemoveListener(DeactivateHint);
        }

        private void DeactivateHint() {
            GetComponent<Animator>().SetBool("Created", false);
            GetComponent<Animator>().SetTrigger("Destroy");
        }

        
    }
}
