/*
 * Plays star animations one after another with a realtime delay, using one-based star numbers. It
 * also sets the ToggleDisplays so that a leading run of them is on. Every animated object is
 * hidden on enable, so each showing starts blank.
 */
using System.Collections;
using Assets.Scripts.Core.Graphic;
using UnityEngine;

namespace Assets.Scripts.Graphic {
    public class AnimatedStarsDisplay : MonoBehaviour {
        public ToggleDisplays[] ToggleDisplays;
        public GameObject[] AnimatedObjects;
        public float AnimationDelay;

        private int _lastAnimatedStar = 0;
        private int _currentAnimatedStar = 0;

        private void OnEnable() {
            DisableAnimatedStars();
        }

        private IEnumerator AnimationCoroutine(float delay) {
            // Star numbers are one-based, so star n uses AnimatedObjects[n - 1]. For example,
            // AnimateFromTo(0, 3) starts at 1 and restarts indices 0, 1 and 2, waiting the delay
            // after each. A "to" value past the array length ends the run early.
            while (_currentAnimatedStar <= _lastAnimatedStar) {
                var index = _currentAnimatedStar - 1;
                if (index >= AnimatedObjects.Length) {
                    yield break;
                }

                AnimatedObjects[index].GetComponent<Animator>().SetTrigger("Restart");
                AnimatedObjects[index].SetActive(true);
                _currentAnimatedStar++;

                yield return new WaitForSecondsRealtime(delay);
            }
        }

        private void DisableAnimatedStars() {
            for (int i = 0; i < AnimatedObjects.Length; i++) {
                AnimatedObjects[i].SetActive(false);
            }
        }
        
        /// <summary>
        /// The first numOfToggledDisplays entries are switched on and the rest off. For example, 2
        /// of 3 gives on, on, off. Null entries are skipped.
        /// </summary>
        public virtual void SetContinuousToggledState(int numOfToggledDisplays) {
            if (ToggleDisplays != null) {
                for (int i = 0; i < ToggleDisplays.Length; ++i) {
                    if (ToggleDisplays[i] != null) {
                        ToggleDisplays[i].SetState(i < numOfToggledDisplays);
                    }
                }
            }
        }

        public void AnimateFromTo(int from, int to) {
            AnimateFromTo(from, to, AnimationDelay);
        }

        public void AnimateFromTo(int from, int to, float delay) {
            // A "from" value below 1 is raised to 1, so the computed index never goes negative.
            _currentAnimatedStar = Mathf.Max(from, 1);
            _lastAnimatedStar = to;
            StartCoroutine(AnimationCoroutine(delay));
        }
    }
}
