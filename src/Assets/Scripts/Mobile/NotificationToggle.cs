using Assets.Scripts.Core.Graphic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    [RequireComponent(typeof(Button))]
    public class NotificationToggle : MonoBehaviour
    {
        public ToggleImage ToglImage;

        private Button _button;
        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
            // Refreshes on every enable so the image matches a setting changed while hidden.
            UpdateState();
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
        }

        public void UpdateState()
        {
            if (ToglImage != null)
            {
                ToglImage.SetState(GetToggleState());
            }
        }

        #region Abstract
        protected virtual bool GetToggleState()
        {
            return true;
        }

        protected virtual void SetToggleState(bool state)
        {
        }
        #endregion

        private void OnClick()
        {
            SetToggleState(!GetToggleState());
            // Reads the state back after setting it, so the image shows what the override actually
            // stored.
            UpdateState();
        }
    }
}
