/*
 * Animates four layered fill bars for a stat, each set to a value divided by MaxVal. Each bar has
 * its own coroutine handle. Starting a new animation stops that bar's running one, so repeated
 * calls retarget from whatever fill the bar shows now instead of fighting each other.
 */
using System.Collections;
using UnityEngine;
using Image = UnityEngine.UI.Image;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class CardStatProgressBar : MonoBehaviour
    {
        public Image CurrentFill;
        public Image NextLevelFill;
        public Image MaxLevelFill;
        public Image FromOtherTabsFill;

        /// <summary>
        /// Divisor for every value passed to SetupProgressBar; with the default 100, a level of 45
        /// fills 0.45 of the bar.
        /// </summary>
        public int MaxVal = 100;

        private Coroutine _coroutineMaxLevel;
        private Coroutine _coroutineCurrentLevel;
        private Coroutine _coroutineNextLevel;
        private Coroutine _coroutineFromOtherTabs;

        #region Monobehaviour methods

        private void Awake()
        {
            CurrentFill.fillAmount = 0;
            MaxLevelFill.fillAmount = 0;
            NextLevelFill.fillAmount = 0;
        }
        #endregion

        #region Public methods and actions
        public void SetupProgressBar( int currentLevel, int maxLevel, int nextLevel, int fromOtherTabs )
        {
            if( CurrentFill != null )
            {
                // Starts from the bar's present fillAmount, so an interrupted animation carries on
                // smoothly from where it stopped.
                StartBarAnimation( CurrentFill, ref _coroutineCurrentLevel, CurrentFill.fillAmount, ((float)currentLevel/(float)MaxVal), 0.3f );
            }
            if (MaxLevelFill != null)
            {
                StartBarAnimation( MaxLevelFill, ref _coroutineMaxLevel, MaxLevelFill.fillAmount, ((float)maxLevel/(float)MaxVal), 0.3f );
            }
            if (NextLevelFill != null)
            {
                StartBarAnimation( NextLevelFill, ref _coroutineNextLevel, NextLevelFill.fillAmount, ((float)nextLevel/(float)MaxVal), 0.3f );
            }
            if (FromOtherTabsFill != null)
            {
                StartBarAnimation( FromOtherTabsFill, ref _coroutineFromOtherTabs, FromOtherTabsFill.fillAmount, ((float)fromOtherTabs / (float)MaxVal), 0.3f );
            }
        }

        /// <summary>
        /// The handle is passed by ref so the new coroutine is written back into the matching
        /// field, where the next call can stop it.
        /// </summary>
        private void StartBarAnimation ( Image progressBar, ref Coroutine targetCoroutine, float startingPercentage, float targetPercentage, float durationInSeconds )
        {
            if (progressBar == null)
            {
                return;
            }

            if ( targetCoroutine != null )
            {
                StopCoroutine( targetCoroutine );
            }

            targetCoroutine = StartCoroutine( AnimateBar( progressBar, startingPercentage, targetPercentage, durationInSeconds ) );
        }
        private IEnumerator AnimateBar ( Image progressBar, float startingPercentage, float targetPercentage, float durationInSeconds )
        {
            if (progressBar == null)
            {
                yield break;
            }

            float currentFill = startingPercentage;
            float targetFill = targetPercentage;
            // Uses unscaled time, so the bar still moves while Time.timeScale is 0. Over 0.3 s,
            // frames of 0.03 s advance t by 0.1 each.
            for (float t = 0f; t < 1f; t+=Time.unscaledDeltaTime/durationInSeconds)
            {
                // Quadratic ease-out: interp = 1 - (t - 1)^2, so t = 0 gives 0, t = 0.5 gives 0.75
                // and t near 1 gives nearly 1. The bar moves fast at first and slows at the end.
                var interp = t - 1;
                interp = 1f - interp * interp;

                progressBar.fillAmount = Mathf.Lerp( currentFill, targetFill, interp );

                yield return null;
            }
            // The loop ends before t reaches 1, so this snaps the bar exactly to the target.
            progressBar.fillAmount = targetFill;
        }
        #endregion
    }

}
