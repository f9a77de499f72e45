/*
 * The controller on a window prefab's root. The window manager drives it through its WindowDetail:
 * WindowWillOpen and PrepareToOpenWindow before the window opens, ShowWindow when it is shown, the
 * opening and closing handlers (which call back once any transition is over; here at once), and
 * OnWindowOpened, OnWindowClosed, OnWindowFocusChange and OnWindowStateChange as the detail
 * changes. A window closes itself with CloseWindow, which hands the result to whoever opened it.
 */
using System;
using UnityEngine;

namespace DorlaVia.View.Window
{
    public abstract class BaseWindowController : EventBehaviour
    {
        [Header("Window")]
        public WindowOccludingView WindowOccludesView = WindowOccludingView.None;

        private WindowDetail _windowDetail;
        private bool _initialized;
        private bool _windowShown;
        private Action _closingCompleted;

        /// <summary>
        /// The detail of this window instance; null before it is loaded through the window manager.
        /// </summary>
        public WindowDetail GetOpenedWindowDetail()
        {
            return _windowDetail;
        }

        public int UniqueWindowID
        {
            get { return _windowDetail != null ? _windowDetail.UniqueID : 0; }
        }

        public WindowDetail.WindowState State
        {
            get { return _windowDetail != null ? _windowDetail.State : WindowDetail.WindowState.Closed; }
        }

        public bool HasFocus
        {
            get { return _windowDetail != null && _windowDetail.HasFocus; }
        }

        /// <summary>
        /// True while an occluding window lies above this one; set by the window manager.
        /// </summary>
        public bool IsOccluded { get; set; }

        internal void LinkWindowDetail(WindowDetail windowDetail)
        {
            _windowDetail = windowDetail;
        }

        internal virtual void Awake()
        {
        }

        /// <summary>
        /// Leaves the window tree, so no parent keeps a destroyed window.
        /// </summary>
        protected virtual void OnDestroy()
        {
            RemoveFromParent();
        }

        /// <summary>
        /// Runs once after the window is loaded, and again on reuse when the definition asks for it.
        /// </summary>
        protected internal virtual void InitializeWindow()
        {
            _initialized = true;
        }

        /// <summary>
        /// Makes the window active before it is placed and focused; a reused window is set up again
        /// when its pooling behaviour says so.
        /// </summary>
        public void WindowWillOpen(WindowPoolingBehaviour poolingBehaviour)
        {
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            if (!_initialized || (poolingBehaviour == WindowPoolingBehaviour.Reinitialize && State == WindowDetail.WindowState.Pooled))
                InitializeWindow();
        }

        /// <summary>
        /// Receives the context the window was opened with, before it is shown.
        /// </summary>
        protected internal virtual void PrepareToOpenWindow(object context)
        {
        }

        /// <summary>
        /// Shows the view behaviours of the window.
        /// </summary>
        protected internal virtual void ShowWindow()
        {
            ShowChildViews();
        }

        /// <summary>
        /// Hides the view behaviours of the window.
        /// </summary>
        protected internal virtual void HideWindow()
        {
            HideChildViews();
        }

        internal void ShowWindowViews()
        {
            if (_windowShown)
                return;
            _windowShown = true;
            ShowWindow();
        }

        internal void HideWindowViews()
        {
            if (!_windowShown)
                return;
            _windowShown = false;
            HideWindow();
        }

        /// <summary>
        /// Called when the window has started opening; onOpened must be called once it is open.
        /// </summary>
        public virtual void WindowOpeningHandler(Action onOpened)
        {
            if (onOpened != null)
                onOpened();
        }

        /// <summary>
        /// Called when the window has started closing; onClosed must be called once it is closed.
        /// </summary>
        public virtual void WindowClosingHandler(Action onClosed)
        {
            _closingCompleted = onClosed;
            EndClosingInProgress();
        }

        /// <summary>
        /// Called when the window must close at once; onClosed is called right away.
        /// </summary>
        public virtual void WindowClosingImmediatelyHandler(Action onClosed)
        {
            _closingCompleted = onClosed;
            EndClosingInProgress();
        }

        /// <summary>
        /// Finishes a closing that is still in progress.
        /// </summary>
        public void EndClosingInProgress()
        {
            var closingCompleted = _closingCompleted;
            _closingCompleted = null;
            if (closingCompleted != null)
                closingCompleted();
        }

        protected internal virtual void OnWindowOpened()
        {
        }

        /// <summary>
        /// Runs after OnWindowOpened and the opener's callbacks, when the window is ready for use.
        /// </summary>
        protected internal virtual void OnWindowReady()
        {
        }

        /// <summary>
        /// onPreload is true when the window was only loaded ahead and parked, never opened; the
        /// base then skips OnWindowClosed().
        /// </summary>
        protected internal virtual void OnWindowClosed(bool onPreload)
        {
            if (!onPreload)
                OnWindowClosed();
        }

        protected internal virtual void OnWindowClosed()
        {
        }

        protected internal virtual void OnWindowFocusChange(bool hasFocus)
        {
        }

        /// <summary>
        /// Called whenever the window's state or focus changes.
        /// </summary>
        protected internal virtual void OnWindowStateChange()
        {
        }

        /// <summary>
        /// Closes the window without a result; usable as a click or signal listener.
        /// </summary>
        public void CloseWindow()
        {
            CloseWindow(null, (Action<WindowReturnData>)null);
        }

        /// <summary>
        /// Asks the window manager to close this window with the given result; the completion runs
        /// with the return data after the opener's callback.
        /// </summary>
        public void CloseWindow(object payload = null, Action<WindowReturnData> completionAction = null)
        {
            if (_windowDetail == null)
            {
                Debug.LogWarningFormat("[BaseWindowController] '{0}' is not a managed window and cannot be closed.", name);
                return;
            }

            var windowDetail = _windowDetail;
            if (payload != null)
                windowDetail.SetWindowResult(payload);
            if (completionAction != null)
                windowDetail.OnClosed += completionAction;

            WindowDetail.WindowCloseRequest.Dispatch(windowDetail, false);

            // A window still opening is not closed, so its completion must not wait for a later
            // close.
            if (completionAction != null && windowDetail.State == WindowDetail.WindowState.Opening)
                windowDetail.OnClosed -= completionAction;
        }

        public void CloseWindow(object payload, Action completionAction)
        {
            CloseWindow(payload, completionAction != null ? (Action<WindowReturnData>)(returnData => completionAction()) : null);
        }

        /// <summary>
        /// Asks the window manager to close this window without any transition.
        /// </summary>
        public void CloseWindowImmediately()
        {
            if (_windowDetail == null)
                return;
            WindowDetail.WindowCloseRequest.Dispatch(_windowDetail, true);
        }
    }
}
