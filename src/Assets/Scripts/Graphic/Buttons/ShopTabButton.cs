/*
 * A toggle-image tab that forwards its Button's clicks to one assignable Action. The Button is
 * cached in Awake, and the forwarding listener is attached in OnEnable and detached in OnDisable.
 */
using System;
using Assets.Scripts.Core.Graphic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class ShopTabButton : ToggleImage
    {
        private Button _button;

        private event Action ClickEvent;

        /// <summary>
        /// The setter replaces every existing subscriber, and assigning null clears them.
        /// </summary>
        public Action OnClickEvent
        {
            get { return ClickEvent; }
            set { ClickEvent = value; }
        }

        public void DispatchClickEvent()
        {
            // When nothing is subscribed, a click does nothing.
            if (ClickEvent != null)
            {
                ClickEvent();
            }
        }

        public Button Button => _button;

        protected override void Awake()
        {
            base.Awake();
            _button = GetComponent<Button>();
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(DispatchClickEvent);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(DispatchClickEvent);
            }
        }
    }
}
