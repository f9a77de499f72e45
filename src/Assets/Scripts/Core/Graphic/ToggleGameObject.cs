using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    /// <summary>
    /// Shows its target object while State is on and hides it while off.
    /// </summary>
    public class ToggleGameObject : MonoBehaviour
    {
        public GameObject Target;

        public bool State
        {
            get { return Target != null && Target.activeSelf; }
            set
            {
                if (Target != null)
                {
                    Target.SetActive(value);
                }
            }
        }
    }
}
