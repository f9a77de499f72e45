using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Selector
{
    /// <summary>
    /// Writes the selected value into a Text. It subscribes only if Selector is already set by the
    /// time it is enabled.
    /// </summary>
    public class SelectorValueDisplay<T> : MonoBehaviour
    {
        protected Selector<T> Selector;
        public Text TextDisplay;

        private bool _bListenersRegistered;

        private void OnEnable()
        {
            // Without a Selector, nothing subscribes until the object is enabled again.
            if (!_bListenersRegistered && Selector != null)
            {
                Selector.OnSelectedValueChanged.AddListener(OnValueChanged);
                _bListenersRegistered = true;
            }
        }

        private void OnDisable()
        {
            if (_bListenersRegistered)
            {
                if (Selector != null)
                {
                    Selector.OnSelectedValueChanged.RemoveListener(OnValueChanged);
                }
                _bListenersRegistered = false;
            }
        }

        private void OnValueChanged(T value)
        {
            // This throws for a null reference-type value.
            TextDisplay.text = value.ToString();
        }
    }
}
