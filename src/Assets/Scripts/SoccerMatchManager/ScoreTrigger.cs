/*
 * Raises OnTriggered on every physics step while any collider stays inside this object's 2D
 * trigger, without checking what that collider is.
 */
using UnityEngine;
using Assets.Scripts.Objects.Player;

namespace Assets.Scripts.SoccerMatchManager
{
    [RequireComponent(typeof(Collider2D))]
    public class ScoreTrigger : MonoBehaviour
    {
        public delegate void TriggerAction();
        public event TriggerAction OnTriggered;

        private void OnTriggerStay2D(Collider2D other)
        {
            if (OnTriggered != null)
            {
                OnTriggered();
            }
        }
    }
}
