/*
 * A display with an on and an off look made of two objects: setting the state shows the one and
 * hides the other (a star that is earned or not, a requirement that is met or not).
 */
using UnityEngine;

namespace Assets.Scripts.Core.Graphic
{
    public class ToggleDisplays : MonoBehaviour
    {
        public GameObject OnDisplay;
        public GameObject OffDisplay;

        [SerializeField]
        private bool _state;

        public bool State
        {
            get { return _state; }
        }

        private void Awake()
        {
            ApplyState();
        }

        public void SetState(bool state)
        {
            _state = state;
            ApplyState();
        }

        private void ApplyState()
        {
            if (OnDisplay != null)
            {
                OnDisplay.SetActive(_state);
            }
            if (OffDisplay != null)
            {
                OffDisplay.SetActive(!_state);
            }
        }
    }
}
