/*
 * Raises OnTriggerEntered whenever any 2D collider enters this object's trigger, with no filtering
 * by collider.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class TutorialGhostTarget : MonoBehaviour
    {
        public event Action OnTriggerEntered;

        private void OnTriggerEnter2D(Collider2D other)
        {
            // The check skips the call when nothing has subscribed.
            if (OnTriggerEntered != null)
            {
                OnTriggerEntered.Invoke();
            }
        }
    }
}
