/*
 * Sits on the animated chest of the chest-opening view and tells when the chest has opened. The
 * open clip ends with an animation event that calls ChestOpenedAnimationEvent; without clips
 * (nothing plays them) the script follows the chest animator's "open" flag itself and reports the
 * opening OpenAnimationDuration seconds after the flag turns on, the length of the open clip.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class ChestAnimationControllerScript : MonoBehaviour
    {
        public Animator ChestAnimator;

        /// <summary>
        /// Seconds of unscaled time the open clip takes.
        /// </summary>
        public float OpenAnimationDuration = 0.5f;

        private readonly Signal _onChestOpened = new Signal();

        /// <summary>
        /// -1 while the chest is not opening; otherwise the unscaled time the opening reports.
        /// </summary>
        private float _openedAt = -1f;
        private bool _wasOpen;

        /// <summary>
        /// Dispatched once each time the chest finishes opening.
        /// </summary>
        public Signal OnChestOpened
        {
            get { return _onChestOpened; }
        }

        private void Awake()
        {
            if (ChestAnimator == null)
            {
                ChestAnimator = GetComponent<Animator>();
            }
        }

        private void OnEnable()
        {
            _openedAt = -1f;
            _wasOpen = ChestAnimator != null && ChestAnimator.GetBool("open");
        }

        private void Update()
        {
            if (ChestAnimator == null)
            {
                return;
            }

            bool open = ChestAnimator.GetBool("open");
            if (open && !_wasOpen)
            {
                _openedAt = Time.unscaledTime + OpenAnimationDuration;
            }
            _wasOpen = open;

            if (_openedAt >= 0f && Time.unscaledTime >= _openedAt)
            {
                ChestOpenedAnimationEvent();
            }
        }

        /// <summary>
        /// Called by the open clip's animation event when the lid is up.
        /// </summary>
        public void ChestOpenedAnimationEvent()
        {
            _openedAt = -1f;
            _onChestOpened.Dispatch();
        }
    }
}
