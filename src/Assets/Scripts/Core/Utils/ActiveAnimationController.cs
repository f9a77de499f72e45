/*
 * Switches a looping "attention" animation on a view on and off (a chest that can be opened, a
 * goal reached). The animator's bool parameter follows IsActive.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Utils
{
    public class ActiveAnimationController : MonoBehaviour
    {
        public Animator Animator;

        /// <summary>
        /// The animator's bool parameter that plays the animation while true.
        /// </summary>
        public string ActiveParameter = "Active";

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (Animator != null)
                {
                    Animator.SetBool(ActiveParameter, value);
                }
            }
        }
    }
}
