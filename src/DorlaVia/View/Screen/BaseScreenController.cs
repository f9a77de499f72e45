/*
 * The controller on a screen prefab's root. The screen manager drives it when the screen is
 * opened: InitializeScreen, PrepareScreen with the arguments of ChangeScreen, OnScreenOpened,
 * ShowScreen, OnScreenActiveChange(true), then focus and OnScreenReady; and when
 * another screen replaces it: focus lost, OnScreenClosing, HideScreen, OnScreenActiveChange(false).
 * The screen has focus while no window is open above it.
 */
using DorlaVia.View.Window;

namespace DorlaVia.View.Screen
{
    public abstract class BaseScreenController : EventBehaviour
    {
        private bool _hasFocus;
        private bool _screenShown;

        public bool HasFocus
        {
            get { return _hasFocus; }
        }

        /// <summary>
        /// Runs once for the loaded screen, before PrepareScreen.
        /// </summary>
        public virtual void InitializeScreen()
        {
        }

        /// <summary>
        /// Receives the arguments ChangeScreen was called with (an empty array when there are
        /// none).
        /// </summary>
        public virtual void PrepareScreen(params object[] list)
        {
        }

        /// <summary>
        /// Shows the view behaviours of the screen.
        /// </summary>
        protected virtual void ShowScreen()
        {
            ShowChildViews();
        }

        /// <summary>
        /// Hides the view behaviours of the screen.
        /// </summary>
        protected virtual void HideScreen()
        {
            HideChildViews();
        }

        public virtual void OnScreenOpened()
        {
        }

        /// <summary>
        /// Runs last when the screen opens, after the change was announced and focus was set.
        /// </summary>
        public virtual void OnScreenReady()
        {
        }

        public virtual void OnScreenClosing()
        {
        }

        public virtual void OnScreenActiveChange(bool active)
        {
        }

        public virtual void OnScreenFocusChange(bool hasFocus)
        {
        }

        internal void ShowScreenViews()
        {
            if (_screenShown)
                return;
            _screenShown = true;
            ShowScreen();
        }

        internal void HideScreenViews()
        {
            if (!_screenShown)
                return;
            _screenShown = false;
            HideScreen();
        }

        internal void SetFocus(bool hasFocus)
        {
            if (_hasFocus == hasFocus)
                return;
            _hasFocus = hasFocus;
            OnScreenFocusChange(hasFocus);
        }
    }
}
