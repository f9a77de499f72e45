/*
 * Same index-driven switching as the plain switch display, but built on the addition display so
 * the bonus label is available too. Setters clamp the index, switch objects, and write the value
 * only when the chosen slot is assigned. The difference is what happens to this object when the
 * chosen slot is null, which DeactiveteSelfIfObjectNull controls.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoDisplaySwitchObjectAddition : CardDetailInfoDisplayAddition {
        public GameObject[] ObjectToSwitch;
        /// <summary>
        /// When true, a null slot hides this object. When false, a null slot forces it active,
        /// while still hiding every alternative and skipping the value.
        /// </summary>
        public bool DeactiveteSelfIfObjectNull = true;

        public void Set(int value, int objectIndex) {
            if (this.ObjectToSwitch.Length > 0) {
                objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
                if (this.SetObjectActive(objectIndex)) {
                    // This resolves to the base Set(int), so a value equal to DefaultValue hides
                    // this object after SetObjectActive turned it on.
                    this.Set(value);
                }
            }
        }

        public void SetPercent(int value, int objectIndex) {
            if (this.ObjectToSwitch.Length > 0) {
                objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
                if (this.SetObjectActive(objectIndex)) {
                    this.SetPercent(value);
                }
            }
        }

        public void SetPercent(string value, int objectIndex) {
            if (this.ObjectToSwitch.Length > 0) {
                objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
                if (this.SetObjectActive(objectIndex)) {
                    // Passes the string through unchanged, so the caller supplies any "%" sign.
                    this.Set(value);
                }
            }
        }

        /// <summary>
        /// The index must already be in range, because it is not clamped here. Unlike the plain
        /// switch display there is no flag to leave this object alone: a valid slot always
        /// activates it.
        /// </summary>
        public bool SetObjectActive(int objectIndex) {
            if (this.ObjectToSwitch[objectIndex] == null) {
                base.gameObject.SetActive(!DeactiveteSelfIfObjectNull);
                for (int i = 0; i < this.ObjectToSwitch.Length; i++) {
                    if (this.ObjectToSwitch[i] != null) {
                        this.ObjectToSwitch[i].gameObject.SetActive(false);
                    }
                }
                return false;
            }
             base.gameObject.SetActive(true);
            for (int j = 0; j < this.ObjectToSwitch.Length; j++) {
                if (this.ObjectToSwitch[j] != null) {
                    if (j != objectIndex) {
                        this.ObjectToSwitch[j].gameObject.SetActive(false);
                    } else {
                        this.ObjectToSwitch[j].gameObject.SetActive(true);
                    }
                }
            }
            return true;
        }
    }
}
