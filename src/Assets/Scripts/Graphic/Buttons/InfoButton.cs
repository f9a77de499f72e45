/*
 * Starts with InfoBubble hidden, and each ToggleBubble call flips its visibility.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons {
public class InfoButton : MonoBehaviour {
        public GameObject InfoBubble;

        void Start() {
            InfoBubble.SetActive(false);
        }

        void OnValidate() {

        }

        public void ToggleBubble() {
            if (InfoBubble != null) {
                InfoBubble.SetActive(!InfoBubble.activeSelf);
            }
        }
    }
}
