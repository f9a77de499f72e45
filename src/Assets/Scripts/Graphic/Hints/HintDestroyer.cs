/*
 * AnimationOut removes the hint: DestroyParentObject takes priority over DestroyOnAnimOut, and
 * with neither set the object is only deactivated.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints {
    public class HintDestroyer : MonoBehaviour {
        public bool DestroyOnAnimOut;
        public bool DestroyParentObject;
        public void AnimationOut() {
            if (DestroyParentObject) {
                Destroy(this.gameObject.transform.parent.gameObject);
            } else if (DestroyOnAnimOut) {
                Destroy(this.gameObject);
            } else {
                this.gameObject.SetActive(false);
            }
        }
    }
}
