/*
 * Stat display that also shows one of several alternative objects, chosen by index. Each setter
 * clamps the index into the array and calls SetObjectActive. It writes the value only when the
 * chosen slot is assigned. With an empty array every setter does nothing.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class CardDetailInfoDisplaySwitchObject : CardDetailInfoDisplay {

        public GameObject[] ObjectToSwitch;

        /// <summary>
        /// Clamp example with three objects: index 5 becomes 2 and -1 becomes 0.
        /// </summary>
        public void Set(int value, int objectIndex) {
            if (this.ObjectToSwitch.Length > 0) {
                objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
                if (this.SetObjectActive(objectIndex)) {
                    // If the value equals DefaultValue, the base then hides this object again, but
                    // the chosen slot object stays active.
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

        /// <summary>
        /// The string goes to Set(string) unchanged, so no "%" is appended and the caller must
        /// include it.
        /// </summary>
        public void SetPercent(string value, int objectIndex) {
            if (this.ObjectToSwitch.Length > 0) {
                objectIndex = Mathf.Clamp(objectIndex, 0, this.ObjectToSwitch.Length - 1);
                if (this.SetObjectActive(objectIndex)) {
                    this.Set(value);
                }
            }
        }

        /// <summary>
        /// The index is not clamped here, so direct callers must pass one in range. A null slot
        /// hides every assigned alternative and returns false so callers skip the value. activeSelf
        /// decides whether this object's own state is touched. Passing false leaves it as it was in
        /// both the null and valid cases.
        /// </summary>
        public bool SetObjectActive(int objectIndex, bool activeSelf = true) {
            if (this.ObjectToSwitch[objectIndex] == null) {
                if (activeSelf) {
                    base.gameObject.SetActive(false);
                }
                for (int i = 0; i < this.ObjectToSwitch.Length; i++) {
                    if (this.ObjectToSwitch[i] != null) {
                        this.ObjectToSwitch[i].gameObject.SetActive(false);
                    }
                }
                return false;
            }
            if (activeSelf) {
                 base.gameObject.SetActive(true);
            }
            // Unassigned entries are skipped rather than dereferenced.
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
