/*
 * Forwards clicks from the required Button to the OnClickEvent delegate while enabled. State is a
 * flag mirrored by an optional DisabledSprite, which is visible when State is false. The flag does
 * not change the button's interactable setting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class CustomButtonEnabler : MonoBehaviour
    {
        public Image DisabledSprite;
        
        private bool _state;
        private Button _button;

        private event Action ClickEvent;
        /// <summary>
        /// The setter replaces the whole delegate, so adding handlers needs +=. Clicks are ignored
        /// while it is null.
        /// </summary>
        public Action OnClickEvent {
            get { return ClickEvent; }
            set { ClickEvent = value; }
        }

        public void DispatchClickEvent() {
            if (ClickEvent != null) {
                ClickEvent();
            }
        }
        
        public Button Button {
            get { return _button; }
        }

        void Awake()
        {
            _button = GetComponent<Button>();
            if (DisabledSprite != null)
            {
                // The starting State is read from the sprite: a hidden sprite means true. Without
                // a DisabledSprite, State starts false.
                _state = !DisabledSprite.gameObject.activeSelf;
            }
        }

        void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(DispatchClickEvent);
            }
        }

        void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(DispatchClickEvent);
            }
        }

        public bool State
        {
            get { return _state; }
            // The sprite is touched only when the value actually changes.
            set
            {
                if (_state != value)
                {
                    _state = value;
                    if (DisabledSprite != null)
                    {
                        DisabledSprite.gameObject.SetActive(!_state);
                    }
                }
            }
        }
    }
}
