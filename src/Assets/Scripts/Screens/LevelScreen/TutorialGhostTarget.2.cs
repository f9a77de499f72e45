/*
 * Raises OnTriggerEntered whenever any 2D collider enters this object's trigger, without checking
 * what entered.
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
            if (OnTriggerEntered != null)
            {
                OnTriggerEntered();
            }
        }
    }
}
