/*
 * Switches the game between its screens. ChangeScreen loads the screen's prefab from Resources
 * (Screens/<id>), closes and destroys the screen shown so far, and opens the new one with the given
 * arguments; OnScreenChangedSignal then announces the new ID. The active screen is the parent of
 * the window manager's event tree, so game events sent from windows reach it last. It has focus
 * while no window is open, and a screen implementing IWindowManagerUpdateCallback receives every
 * window event.
 */
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.View.Screen
{
    public class ScreenManager : MonoBehaviour
    {
        public string PathToScreensPrefix = "Screens/";

        private readonly Signal<string> _onScreenChangedSignal = new Signal<string>();
        private WindowManager _windowManager;

        /// <summary>
        /// Dispatched with the new screen's ID once it is shown.
        /// </summary>
        public Signal<string> OnScreenChangedSignal
        {
            get { return _onScreenChangedSignal; }
        }

        /// <summary>
        /// Null until the first screen is opened.
        /// </summary>
        public string CurrentScreenID { get; private set; }

        public BaseScreenController ActiveSceneController { get; private set; }

        protected virtual void Start()
        {
            HookWindowManager();
        }

        protected virtual void OnDestroy()
        {
            if (_windowManager != null && _windowManager.OnWindowEventSignal != null)
            {
                _windowManager.OnWindowEventSignal.RemoveListener(OnWindowEvent);
            }
            _windowManager = null;
        }

        /// <summary>
        /// Opens the screen with the given ID in place of the current one. When its prefab is
        /// missing or has no BaseScreenController, the current screen stays.
        /// </summary>
        public void ChangeScreen(string screenID, params object[] args)
        {
            HookWindowManager();

            GameObject prefab = Resources.Load<GameObject>(PathToScreensPrefix + screenID);
            if (prefab == null)
            {
                Debug.LogErrorFormat("[ScreenManager] Screen '{0}' not found in Resources/{1}.", screenID, PathToScreensPrefix);
                return;
            }
            if (prefab.GetComponent<BaseScreenController>() == null)
            {
                Debug.LogErrorFormat("[ScreenManager] Screen '{0}' has no BaseScreenController.", screenID);
                return;
            }

            CloseActiveScreen();

            GameObject root = Instantiate(prefab);
            root.name = screenID;
            BaseScreenController controller = root.GetComponent<BaseScreenController>();

            CurrentScreenID = screenID;
            ActiveSceneController = controller;

            // Game events sent from windows travel up through the window layers to the screen below
            // them.
            if (_windowManager != null && _windowManager.RootViewEventBehaviour != null)
            {
                controller.AddChildBehaviour(_windowManager.RootViewEventBehaviour);
            }

            controller.InitializeScreen();
            controller.PrepareScreen(args ?? new object[0]);
            // Opened first (the navigation bar is set there, which the screen's tutorials look for),
            // then the views are shown, so they hear what the activated screen announces.
            controller.OnScreenOpened();
            controller.ShowScreenViews();
            controller.OnScreenActiveChange(true);

            _onScreenChangedSignal.Dispatch(screenID);

            // A listener may already have changed the screen again.
            if (ActiveSceneController != controller)
                return;

            UpdateFocus();
            controller.OnScreenReady();
        }

        private void CloseActiveScreen()
        {
            BaseScreenController screen = ActiveSceneController;
            ActiveSceneController = null;
            if (screen == null)
                return;

            if (_windowManager != null && _windowManager.RootViewEventBehaviour != null)
            {
                _windowManager.RootViewEventBehaviour.RemoveFromParent();
            }

            screen.SetFocus(false);
            screen.OnScreenClosing();
            screen.HideScreenViews();
            screen.OnScreenActiveChange(false);
            Destroy(screen.gameObject);
        }

        private void HookWindowManager()
        {
            if (_windowManager != null)
                return;

            _windowManager = WindowManager.Instance;
            if (_windowManager != null && _windowManager.OnWindowEventSignal != null)
            {
                _windowManager.OnWindowEventSignal.AddListener(OnWindowEvent);
            }
        }

        private void OnWindowEvent(WindowEventType eventType, WindowDetail windowDetail)
        {
            var callback = ActiveSceneController as IWindowManagerUpdateCallback;
            if (callback != null)
            {
                callback.OnWindowManagerUpdate(eventType, windowDetail);
            }
            UpdateFocus();
        }

        /// <summary>
        /// The active screen has focus while the window manager has no open window (opening,
        /// opened or closing).
        /// </summary>
        private void UpdateFocus()
        {
            if (ActiveSceneController == null)
                return;

            bool windowOpen = _windowManager != null && _windowManager.OpenedWindows != null && _windowManager.OpenedWindows.Count > 0;
            ActiveSceneController.SetFocus(!windowOpen);
        }
    }
}
