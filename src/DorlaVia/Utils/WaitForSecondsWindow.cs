using DorlaVia.View.Window;
using UnityEngine;

namespace DorlaVia.Utils
{
    /// <summary>
    /// A coroutine wait of real seconds that count only while the window has focus, so a window
    /// opened above it (or a paused game) holds the countdown.
    /// </summary>
    public class WaitForSecondsWindow : CustomYieldInstruction
    {
        private readonly BaseWindowController _window;
        private float _remaining;

        public WaitForSecondsWindow(BaseWindowController window, float seconds)
        {
            _window = window;
            _remaining = seconds;
        }

        public override bool keepWaiting
        {
            get
            {
                if (_window != null && _window.HasFocus)
                {
                    _remaining -= Time.unscaledDeltaTime;
                }
                return _remaining > 0f;
            }
        }
    }
}
