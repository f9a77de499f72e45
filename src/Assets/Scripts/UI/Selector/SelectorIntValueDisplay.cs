using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace Assets.Scripts.UI.Selector
{
    /// <summary>
    /// Binds the display to a serialized IntSelector.
    /// </summary>
    public class SelectorIntValueDisplay : SelectorValueDisplay<int>
    {
        [SerializeField]
        private IntSelector IntSelector;

        private void Awake()
        {
            // Awake runs before OnEnable, so the selector is set before the base class subscribes.
            Selector = IntSelector;
        }
    }
}
