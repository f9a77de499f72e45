/*
 * One window instance as the window manager tracks it: its definition, its root object and
 * controller, its state and focus, the result it was closed with and the callbacks of whoever
 * opened it. Details are recycled through WindowDetailPool, so Clear drops only what belonged to
 * the destroyed object and Recycle resets everything.
 */
using System;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.View.Window
{
    public class WindowDetail
    {
        public enum WindowState
        {
            Pooled,
            Opening,
            Opened,
            Closing,
            Closed
        }

        /// <summary>
        /// Asks the window manager to close a window (true: immediately). Window controllers close
        /// themselves through it.
        /// </summary>
        public static readonly Signal<WindowDetail, bool> WindowCloseRequest = new Signal<WindowDetail, bool>();

        private static int _lastUniqueID;

        private WindowState _state = WindowState.Closed;
        private bool _hasFocus;
        private object _result;

        /// <summary>
        /// Called with the detail when the window becomes Opened, then cleared.
        /// </summary>
        public Action<WindowDetail> OnOpened;

        /// <summary>
        /// Called with the window's return data by DispatchOnClosed, then cleared.
        /// </summary>
        public Action<WindowReturnData> OnClosed;

        public WindowDefinition WindowDefinition { get; private set; }
        public BaseWindowController WindowController { get; private set; }
        public GameObject RootGameObject { get; private set; }
        public RectTransform RootRectTransform { get; private set; }

        /// <summary>
        /// New for every loaded instance, so two open copies of one definition differ.
        /// </summary>
        public int UniqueID { get; private set; }

        /// <summary>
        /// Setting a new state tells the controller (OnWindowStateChange); becoming Opened also
        /// runs the controller's OnWindowOpened, the OnOpened callbacks and OnWindowReady.
        /// </summary>
        public WindowState State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                    return;
                _state = value;

                if (WindowController == null)
                    return;

                WindowController.OnWindowStateChange();
                if (_state == WindowState.Opened)
                {
                    WindowController.OnWindowOpened();
                    var onOpened = OnOpened;
                    OnOpened = null;
                    if (onOpened != null)
                        onOpened(this);
                    WindowController.OnWindowReady();
                }
            }
        }

        public bool HasFocus
        {
            get { return _hasFocus; }
            set
            {
                if (_hasFocus == value)
                    return;
                _hasFocus = value;

                if (WindowController == null)
                    return;

                WindowController.OnWindowFocusChange(_hasFocus);
                WindowController.OnWindowStateChange();
            }
        }

        /// <summary>
        /// Instantiates the definition's prefab under the parent and links its BaseWindowController
        /// to this detail. Returns false, leaving nothing behind, when there is no prefab or it has
        /// no controller.
        /// </summary>
        public bool LoadWindow(WindowDefinition windowDefinition, RectTransform parent)
        {
            GameObject prefab = windowDefinition.Prefab;
            if (prefab == null)
            {
                prefab = Resources.Load<GameObject>(WindowManager.Instance.PathToPrefabsPrefix + windowDefinition.ID);
            }
            if (prefab == null)
            {
                Debug.LogErrorFormat("[WindowDetail] No prefab for window '{0}'.", windowDefinition.ID);
                return false;
            }

            GameObject root = UnityEngine.Object.Instantiate(prefab, parent, false);
            BaseWindowController controller = root.GetComponent<BaseWindowController>();
            if (controller == null)
            {
                Debug.LogErrorFormat("[WindowDetail] Prefab of window '{0}' has no BaseWindowController.", windowDefinition.ID);
                UnityEngine.Object.Destroy(root);
                return false;
            }

            root.name = windowDefinition.ID;
            WindowDefinition = windowDefinition;
            RootGameObject = root;
            RootRectTransform = root.GetComponent<RectTransform>();
            WindowController = controller;
            UniqueID = ++_lastUniqueID;
            _state = WindowState.Closed;
            _hasFocus = false;

            controller.LinkWindowDetail(this);
            controller.InitializeWindow();
            return true;
        }

        public void SetWindowResult(object result)
        {
            _result = result;
        }

        /// <summary>
        /// Makes the window visible and shows its views.
        /// </summary>
        public void OpenBehavior()
        {
            if (RootGameObject != null && !RootGameObject.activeSelf)
                RootGameObject.SetActive(true);
            WindowController.ShowWindowViews();
        }

        /// <summary>
        /// Hides the window's views and the window. A window parked right after loading (still
        /// Pooled here) reports a close on preload.
        /// </summary>
        public void ClosedBehavior()
        {
            bool onPreload = _state == WindowState.Pooled;
            WindowController.HideWindowViews();
            if (RootGameObject != null)
                RootGameObject.SetActive(false);
            WindowController.OnWindowClosed(onPreload);
        }

        /// <summary>
        /// Hands the return data to the OnClosed callbacks once, then forgets them and the result.
        /// </summary>
        public void DispatchOnClosed()
        {
            var onClosed = OnClosed;
            var returnData = new WindowReturnData(_result);
            OnClosed = null;
            _result = null;
            if (onClosed != null)
                onClosed(returnData);
        }

        /// <summary>
        /// Forgets the destroyed window object; the definition, result and callbacks stay until
        /// the closing is dispatched.
        /// </summary>
        public void Clear()
        {
            if (WindowController != null)
                WindowController.LinkWindowDetail(null);
            WindowController = null;
            RootGameObject = null;
            RootRectTransform = null;
            _hasFocus = false;
        }

        /// <summary>
        /// Resets the detail for its next window.
        /// </summary>
        public void Recycle()
        {
            Clear();
            WindowDefinition = null;
            UniqueID = 0;
            OnOpened = null;
            OnClosed = null;
            _result = null;
            _state = WindowState.Closed;
        }
    }
}
