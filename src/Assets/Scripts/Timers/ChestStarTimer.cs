/*
 * The star chest on the main screen: shows how many chest stars the player has collected. Stars
 * earned since the count was last shown are played in with an animation: StarsAnim starts it, and
 * the animation's commit event (StarChestCommiter) calls CommitValue, which writes the new count.
 */
using Assets.Scripts.Data;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class ChestStarTimer : MonoBehaviour
    {
        public TextMeshProUGUI StarsText;
        public Animator StarsAnimator;
        public string StarsAnimTrigger = "AddStars";

        /// <summary>
        /// The count written last; -1 until the first one.
        /// </summary>
        private int _shownStars = -1;

        /// <summary>
        /// True while the collected stars differ from the count shown (after the first showing).
        /// </summary>
        public bool PlayAnimation
        {
            get { return _shownStars >= 0 && _shownStars != GlobalData.StatsData.ChestStars; }
        }

        private void OnEnable()
        {
            // The first showing writes the count at once; later changes wait for the animation.
            if (_shownStars < 0)
            {
                CommitValue();
            }
        }

        /// <summary>
        /// Plays the stars animation; without an animator the new count is written at once.
        /// </summary>
        public void StarsAnim()
        {
            if (StarsAnimator != null)
            {
                StarsAnimator.SetTrigger(StarsAnimTrigger);
            }
            else
            {
                CommitValue();
            }
        }

        /// <summary>
        /// Writes the collected stars to the label.
        /// </summary>
        public void CommitValue()
        {
            _shownStars = GlobalData.StatsData.ChestStars;
            if (StarsText != null)
            {
                StarsText.text = _shownStars.ToString();
            }
        }
    }
}
