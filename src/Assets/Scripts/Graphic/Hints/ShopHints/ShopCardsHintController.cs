/*
 * Shows the shop cards badge until the free card has been taken, rechecking whenever offers update
 * while enabled.
 */
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Data.Offers;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints.ShopHints {
    public class ShopCardsHintController : MonoBehaviour{
        public GameObject Hint;
        public ShopCardsHintController() {}

        private void OnEnable() {
            SetStatus();
            OfferManager.Instance.SignalOnUpdateOffers.AddListener(SetStatus);
        }

        private void OnDisable() {
            OfferManager.Instance.SignalOnUpdateOffers.RemoveListener(SetStatus);
        }

        /// <summary>
        /// Reads only ApplicationData.FreeCardGot, so the offer update only acts as a cue to
        /// recheck.
        /// </summary>
        private void SetStatus() {
            if (Hint != null) {
                Hint.SetActive(!ApplicationData.FreeCardGot);
            }
        }
    }
}
