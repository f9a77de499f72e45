using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Turns a player's head towards a target while enabled; LookDown turns it to the ground.
    /// </summary>
    public class LookAt2DController : MonoBehaviour
    {
        public Transform Target;

        private void Update()
        {
            if (Target != null)
            {
                Vector3 dir = Target.position - transform.position;
                transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
            }
        }

        public void LookDown()
        {
            transform.rotation = Quaternion.Euler(0f, 0f, -90f);
        }
    }
}
