/*
 * Opens and closes dialog windows under the MainUI container and follows each one through its
 * states. To open a window, a definition is found by ID. A pooled instance is reused or a new one
 * is loaded, then attached to the event-behaviour tree and the sibling order. The controller's
 * opening handler later moves it from Opening to Opened. Closing goes from Closing to Pooled or
 * Closed through the controller's closing handler; Pooled windows are kept for reuse, while Closed
 * ones are destroyed and their detail object returned to the pool. After each state change,
 * OpenedWindows, the focused detail and the occlusion flag are recomputed, and the change is
 * announced through OnWindowEventSignal. Start must run before any open call, because it creates
 * the pool, the storage and the event behaviours.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;
using DorlaVia.View.Window.DataStructures;
using DorlaVia.Utils;
using DorlaVia.ExtensionMethods;

namespace DorlaVia.View.Window
{
    public class WindowManager : Singleton<WindowManager>, IWindowManager
    {
        public static string WindowLayerName = "WindowLayer";

        [Header("Settings")]
        // show info about opening and closing windows in window manager log
        public bool ShowWindowBehaviourLogs = true;
        // the flag around NullReferenceException for cases when window controller does not have mandatory behaviour (weather controllers)
        public bool ErrorsOnMissingBehaviours = true;
    
        [Header("Window Caching")]
        public bool PreloadEnabled = true;
        /// <summary>
        /// Read only in Start; when false, nothing is preloaded until PreloadWindows is called
        /// explicitly.
        /// </summary>
        public bool PreloadWindowsOnStart = true;

        [Space(10)]
        public System.Collections.Generic.List<WindowDetail> OpenedWindows = new List<WindowDetail>(4); // should be always in opening order 

        [Header("Window Linking")]
        public string PathToPrefabsPrefix = "Windows/";
        /// <summary>
        /// Searched linearly by ID, so when two definitions share an ID the first one wins.
        /// </summary>
        public List<WindowDefinition> WindowDefinitions = new List<WindowDefinition>(); // list of all available windows

        public bool TurnOffBlurredBackgrounds = false;

        // flag if should hide Bottom UI
        public bool HideBottomUIWhenOccluded = true;
        // UI containers
        [Space(10)]
        public RectTransform TopUI;
        public RectTransform MainUI;
        public RectTransform BottomUI;

        /// <summary>
        /// Written only through UpdateFocus, which also keeps HasFocus true on this detail and
        /// clears it on the previous holder.
        /// </summary>
        [SerializeField] private WindowDetail _windowDetailInFocus;
        /// <summary>
        /// Single channel for the Opening, Open, Closing, Closed and AllClosed events; AllClosed is
        /// sent with a null detail.
        /// </summary>
        private Signal<WindowEventType, WindowDetail> _windowEventSignal = new Signal<WindowEventType, WindowDetail>();
        /// <summary>
        /// Fired by the ViewOccluded setter only when the value actually changes, so listeners see
        /// transitions rather than every recomputation.
        /// </summary>
        private Signal<bool> _onViewOcclusionChangeSignal = new Signal<bool>();

        /// <summary>
        /// Set after the first full PreloadWindows pass; later calls return early, so preloading
        /// never runs twice.
        /// </summary>
        public bool WindowsPreloadDone { get; private set; }

        protected WindowManager()
        {
        }

        /// <summary>
        /// Null until Start has run, and null again after DestroyManager.
        /// </summary>
        public EventBehaviour RootViewEventBehaviour
        {
            get { return _rootLayerViewEvents; }
        }

        public WindowDetail WindowDetailInFocus
        {
            get { return _windowDetailInFocus; }
            private set { _windowDetailInFocus = value; }
        }

        // Occlusion
        [Header("Occlusion")]
	    bool _viewOccluded;

	    public bool ViewOccluded 
	    { 
		    get { return _viewOccluded; }
		    private set {
			    // The equality check means recomputing the same occlusion value dispatches
			    // nothing.
			    if (_viewOccluded == value)
				    return;
			    _viewOccluded = value;
			    OnViewOcclusionChangeSignal.Dispatch(_viewOccluded);
		    }
	    }

        private WindowsStorage _allWindows;

        private const string Prefix = "DorlaVia_Window_";
        private const string PreloadTurnedOnName = "PreloadTurnedOn";

        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0 under the prefixed key. A missing key reads as 1, so
        /// preloading stays on until the player turns it off. Because the property is static, the
        /// setting covers every manager and persists between sessions.
        /// </summary>
        public static bool PreloadUserTurnedOn
        {
            get
            {
                return PlayerPrefs.GetInt(Prefix + PreloadTurnedOnName, 1) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(Prefix + PreloadTurnedOnName, value ? 1 : 0);
            }
        }
        
        

        public Signal<WindowEventType, WindowDetail> OnWindowEventSignal
        {
            get { return _windowEventSignal; }
        }

	    public Signal<bool> OnViewOcclusionChangeSignal 
	    { 
		    get { return _onViewOcclusionChangeSignal; }
	    }

        private Canvas _bottomCanvas;

        // Root event system
        [Header("ViewEvents")]
        private EventBehaviour _mainLayerViewEvents;
        private EventBehaviour _rootLayerViewEvents;

        private WindowDetailPool _windowDetailPool;

        protected virtual void Start()
        {
            // The pool and the storage must exist before PreloadWindows runs at the end of Start,
            // because loading goes through both.
            _windowDetailPool = new WindowDetailPool();
            _windowDetailPool.InitWindowDetailsPool(5); // inicialize pool with 5 opened window details
            
            _allWindows = new WindowsStorage(); // create storage for opened and opening windows dictionary

            // create event behaviour for main window canvas
            _mainLayerViewEvents = this.MainUI.GetOrAddComponent<EventBehaviour>();
            // create event behaviour for whole view and add main layer as child
            _rootLayerViewEvents = this.GetOrAddComponent<EventBehaviour>();
            // The main layer is a child of the root, so events routed through the root also reach
            // every root-level window added in AddWindowToParentView.
            _rootLayerViewEvents.AddChildBehaviour(_mainLayerViewEvents);
            
            // cache bottom canvas object for possibility to hide it
            _bottomCanvas = BottomUI.GetOrAddComponent<Canvas>();
            
            // Lets any WindowDetail ask to be closed through a static event; DestroyManager
            // removes this listener again.
            WindowDetail.WindowCloseRequest.AddListener(OnWindowCloseRequest);
            
            if (PreloadWindowsOnStart)
                PreloadWindows();
        }

        /// <summary>
        /// Finds the nearest BaseWindowController on the object or its ancestors and asks it for
        /// its open detail; returns null when the object is not inside a window.
        /// </summary>
        public static WindowDetail GetParentWindowDetail(GameObject gameObject)
        {
            var parentBaseWindowController = gameObject.GetComponentInParent<BaseWindowController>();

            if (parentBaseWindowController != null)
                return parentBaseWindowController.GetOpenedWindowDetail();

            return null;
        }

        public WindowDefinition GetWindowDefinitionFromID(string ID)
        {
            for (int i = 0; i<WindowDefinitions.Count; i++)
            {
                var windowDefinition = WindowDefinitions[i];
                if (windowDefinition.ID == ID) return windowDefinition;
            }
            return null;
        }

        /// <summary>
        /// A window opened with no parent goes under the main layer and becomes the last sibling of
        /// MainUI.
        /// </summary>
        public WindowDetail OpenWindowOnRoot
        (WindowDefinition windowDefinition, object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            if (windowDefinition == null)
            {
                Debug.LogError("[WindowManager] OpenWindow - parameter windowDefinition is null!");
                return null;
            }
            return OpenWindowInternal(windowDefinition, null, context, onClosedCallback, onOpenedCallback);
        }

        public WindowDetail OpenWindowOnRoot
        (string ID, object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            var windowDefinition = GetWindowDefinitionFromID(ID);
            if (windowDefinition == null)
            {
                Debug.LogErrorFormat("[WindowManager] WindowDefinition with ID {0} not found!", ID);
                return null;
            }
            return OpenWindowInternal(windowDefinition, null, context, onClosedCallback, onOpenedCallback);
        }

        public WindowDetail OpenWindow
        (WindowDefinition windowDefinition, BaseWindowController parent, object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            if (windowDefinition == null)
            {
                Debug.LogError("[WindowManager] OpenWindow - parameter windowDefinition is null!");
                return null;
            }
            // parent must be non-null. If no open window matches its UniqueWindowID, the lookup
            // gives null and the new window opens on the root instead.
            var parentWindowDetail = GetOpenedWindow(parent.UniqueWindowID);
            return OpenWindowInternal(windowDefinition, parentWindowDetail, context, onClosedCallback, onOpenedCallback);
        }

        public WindowDetail OpenWindow
        (string ID, BaseWindowController parent, object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            var parentWindowDetail = GetOpenedWindow(parent.UniqueWindowID);
            var windowDefinition = GetWindowDefinitionFromID(ID);
            if (windowDefinition == null)
            {
                Debug.LogErrorFormat("[WindowManager] WindowDefinition with ID {0} not found!", ID);
                return null;
            }
            return OpenWindowInternal(windowDefinition, parentWindowDetail, context, onClosedCallback, onOpenedCallback);
        }
        
        public WindowDetail OpenWindow
            (string ID, WindowDetail parent, object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            var windowDefinition = GetWindowDefinitionFromID(ID);
            if (windowDefinition == null)
            {
                Debug.LogErrorFormat("[WindowManager] WindowDefinition with ID {0} not found!", ID);
                return null;
            }
            return OpenWindowInternal(windowDefinition, parent, context, onClosedCallback, onOpenedCallback);
        }
        
        public WindowDetail OpenWindow
            (WindowDefinition windowDefinition, WindowDetail parent, object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            if (windowDefinition == null)
            {
                Debug.LogError("[WindowManager] OpenWindow - parameter windowDefinition is null!");
                return null;
            }
            return OpenWindowInternal(windowDefinition, parent, context, onClosedCallback, onOpenedCallback);
        }

        /// <summary>
        /// Reuses a pooled instance of the definition when storage has one, otherwise loads a new
        /// one. It then adds the callbacks, attaches the window, lists it, marks it Opening and
        /// starts the controller's opening handler. The detail it returns is still in the Opening
        /// state.
        /// </summary>
        private WindowDetail OpenWindowInternal(WindowDefinition windowDefinition, WindowDetail parent, 
            object context = null, System.Action<WindowReturnData> onClosedCallback = null, System.Action<WindowDetail> onOpenedCallback = null)
        {
            WindowDetail windowDetail = _allWindows.GetWindowDetail(windowDefinition, WindowDetail.WindowState.Pooled);
            if (windowDetail == null) // window does not exist, preload unavailable or in some illegal state
            {
                windowDetail = LoadWindow(windowDefinition);
                if (windowDetail == null)
                {
                    Debug.LogWarningFormat("[WindowManager] Unable to load window with ID '{0}'!", windowDefinition.ID);
                    return null;
                }
            }

            // Adding a null delegate with += leaves the event unchanged, so both callbacks may be
            // left out.
            windowDetail.OnOpened += onOpenedCallback;
            windowDetail.OnClosed += onClosedCallback;
            
            var windowController = windowDetail.WindowController;

            windowController.WindowWillOpen(windowDefinition.PoolingBehaviour);
            
            // Must run before UpdateFocus, which focuses the topmost active child of MainUI, so
            // the window needs its final sibling position first.
            AddWindowToParentView(windowDetail, parent);

            // add window to list
            OpenedWindows.Add(windowDetail);
            
            // prepare controller to being opened
            windowController.PrepareToOpenWindow(context);

            // The state must be Opening before UpdateFocus, which only focuses Opening or Opened
            // windows, and before occlusion is recomputed.
            windowDetail.State = WindowDetail.WindowState.Opening;

            // dispatch event
            this._windowEventSignal.Dispatch(WindowEventType.Opening, windowDetail);

            // set focus to opened window
            UpdateFocus();

            // should update states of visibility only if window will occlude since opening
            if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpening)
                UpdateOcclusionStates();

            windowDetail.OpenBehavior();

            // The completion callback may come later. Until it does, the window stays Opening:
            // CloseWindowInternal refuses to close it, but CloseWindowImmediately still works.
            windowController.WindowOpeningHandler(() =>
            {
                OnWindowOpened(windowDetail);
            });

            return windowDetail;
        }

        /// <summary>
        /// True from the start of opening until cleanup finishes, so windows that are still Opening
        /// or Closing also count.
        /// </summary>
        public bool IsWindowOpened(WindowDetail windowDetail)
        {
            // this is fastest way how to verify whether window is fully opened
            return OpenedWindows.Contains(windowDetail);
        }

        public bool IsWindowOpened(WindowDefinition windowDefinition)
        {
            return GetOpenedWindow(windowDefinition) != null;
        }

        /// <summary>
        /// Returns the earliest-opened instance when several windows with the same ID are open.
        /// </summary>
        public WindowDetail GetOpenedWindow(string windowID)
        {
            for (int i = 0; i < OpenedWindows.Count; i++)
            {
                WindowDetail windowDetail = OpenedWindows[i];
                if (windowDetail.WindowDefinition.ID == windowID)
                    return windowDetail;
            }

            return null;
        }
        
        public WindowDetail GetOpenedWindow(WindowDefinition windowDefinition)
        {
            for (int i = 0; i < OpenedWindows.Count; i++)
            {
                WindowDetail windowDetail = OpenedWindows[i];
                if (windowDetail.WindowDefinition == windowDefinition)
                    return windowDetail;
            }

            return null;
        }

        /// <summary>
        /// Walks MainUI children from the last sibling down, skipping inactive objects and children
        /// without a controller or an open detail. Returns the first child whose definition ID is
        /// not in windowsToIgnore. Example: for children A, B, C with C ignored, B is returned. A
        /// null ignore list returns the topmost window.
        /// </summary>
        public WindowDetail GetTopWindow(string[] windowsToIgnore)
        {
            for (int i = this.MainUI.childCount - 1; i >= 0; i--)
            {
                Transform t = MainUI.GetChild(i);

                if (t.gameObject.activeSelf == false)
                    continue;

                BaseWindowController baseWindowController = t.GetComponent<BaseWindowController>();
                if (baseWindowController == null)
                    continue;

                WindowDetail windowDetail = baseWindowController.GetOpenedWindowDetail();
                if (windowDetail == null)
                    continue;

                if (windowsToIgnore == null || System.Array.IndexOf(windowsToIgnore, windowDetail.WindowDefinition.ID) == -1)
                    return windowDetail;
            }
            return null;
        }

        private void OnWindowCloseRequest(WindowDetail windowDetail, bool closeImmediately)
        {
            if (closeImmediately)
                CloseWindowImmediately(windowDetail);
            else
                CloseWindow(windowDetail);
        }

        public bool CloseWindow(string windowID, object result = null)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowID);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat("[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowID);
                return false;
            }
            // A null result leaves any result already set on the window unchanged.
            if (result != null)
                windowDetail.SetWindowResult(result);

            return CloseWindowInternal(windowDetail);
        }

        public bool CloseWindow(WindowDefinition windowDefinition, object result = null)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowDefinition);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat("[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowDefinition.ID);
                return false;
            }
            if (result != null)
                windowDetail.SetWindowResult(result);

            return CloseWindowInternal(windowDetail);
        }

        public bool CloseWindow(WindowDetail windowDetail, object result = null)
        {
            if (IsWindowOpened(windowDetail) == false)
            {
                // windowDetail must be non-null, because this log reads its definition.
                Debug.LogErrorFormat("[WindowManager] Can't close window '{0}' (UID:{1}), not found in open windows.", windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                return false;
            }
            if (result != null)
                windowDetail.SetWindowResult(result);

            return CloseWindowInternal(windowDetail);
        }

        public bool CloseWindowImmediately(string windowID)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowID);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat("[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowID);
                return false;
            }

            return CloseWindowImmediatelyInternal(windowDetail);
        }

        public bool CloseWindowImmediately(WindowDefinition windowDefinition)
        {
            WindowDetail windowDetail = GetOpenedWindow(windowDefinition);
            if (windowDetail == null)
            {
                Debug.LogErrorFormat("[WindowManager] Can't close window with ID '{0}', not found in open windows.", windowDefinition.ID);
                return false;
            }

            return CloseWindowImmediatelyInternal(windowDetail);
        }

        public bool CloseWindowImmediately(WindowDetail windowDetail)
        {
            if (IsWindowOpened(windowDetail) == false)
            {
                Debug.LogErrorFormat("[WindowManager] Can't close window '{0}' (UID:{1}), not found in open windows.", windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                return false;
            }

            return CloseWindowImmediatelyInternal(windowDetail);
        }

        public void CloseAllWindows()
        {
            // Iterates over a copy because closing removes entries from OpenedWindows; windows
            // close newest first. Windows still Opening are refused by CloseWindowInternal and
            // stay open.
            List<WindowDetail> list = new List<WindowDetail>(OpenedWindows);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                CloseWindow(list[i]);
            }
        }

        public void CloseAllWindowsImmediately()
        {
            // Iterates over a copy because closing removes entries from OpenedWindows during the
            // loop; windows close newest first.
            List<WindowDetail> list = new List<WindowDetail>(OpenedWindows);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                CloseWindowImmediately(list[i]);
            }
        }

        /// <summary>
        /// Matches on the per-instance UniqueID, so two open copies of the same definition can be
        /// told apart.
        /// </summary>
        public WindowDetail GetOpenedWindow(int windowUniqueID)
        {
            return OpenedWindows.Find(openedWindow => (openedWindow.UniqueID == windowUniqueID));
        }

        /// <summary>
        /// Tears down every stored window through DestroyWindow and drops all references.
        /// Afterwards the manager cannot be used, because OpenedWindows, WindowDefinitions and both
        /// signals are null.
        /// </summary>
        public void DestroyManager()
        {
            _allWindows.RunOnAllWindowDetails(DestroyWindow);
            _allWindows.Clear();
            _allWindows = null;

            WindowDetail.WindowCloseRequest.RemoveListener(OnWindowCloseRequest);
            
            _windowDetailInFocus = null;
            OpenedWindows = null;
            WindowDefinitions = null;

            _rootLayerViewEvents.RemoveFromParent();
            _rootLayerViewEvents = null;
            _mainLayerViewEvents.RemoveFromParent();
            _mainLayerViewEvents = null;

            _windowEventSignal.RemoveListenerAll();
            _windowEventSignal = null;
            _onViewOcclusionChangeSignal.RemoveListenerAll();
            _onViewOcclusionChangeSignal = null;

            TopUI = null;
            MainUI = null;
            BottomUI = null;
            _bottomCanvas = null;

            _windowDetailPool = null;
        }

        /// <summary>
        /// Takes a detail from the pool and lets it create the definition under MainUI. On failure
        /// the detail goes straight back to the pool and null is returned, so storage only ever
        /// holds windows that loaded.
        /// </summary>
        private WindowDetail LoadWindow(WindowDefinition windowDefinition)
        {
            WindowDetail windowDetail = _windowDetailPool.GetWindowDetailFromPool(); // get opened window detail from pool
            
            if (windowDetail.LoadWindow(windowDefinition, MainUI))
            {
                _allWindows.AddWindowDetail(windowDetail);
            }
            else
            {
                _windowDetailPool.AddWindowDetailToPool(windowDetail);
                windowDetail = null;
            }
            
            return windowDetail;
        }
        
        /// <summary>
        /// Loads a window and immediately parks it as Pooled with its closed behaviour applied, so
        /// a later open finds it in storage instead of loading it.
        /// </summary>
        private WindowDetail PreloadWindow(WindowDefinition windowDefinition)
        {
            var windowDetail = LoadWindow(windowDefinition);
            if (windowDetail != null)
            {
                windowDetail.State = WindowDetail.WindowState.Pooled;
                windowDetail.ClosedBehavior();

            }   
            return windowDetail;
        }
        
        /// <summary>
        /// Preloads only LoadOnce definitions. LoadAndStore windows are loaded on first open and
        /// are kept afterwards by CleanupClosedWindow.
        /// </summary>
        public void PreloadWindows()
        {
            if (!PreloadEnabled)
                return;
            if (!PreloadUserTurnedOn)
                return;
            if (WindowsPreloadDone)
                return;
            var counter = 0;
            for (int i = 0; i < WindowDefinitions.Count; i++)
            {
                var windowDefinition = WindowDefinitions[i];
                if (windowDefinition.PreloadSetting == WindowPreloadSetting.LoadOnce)
                {
                    PreloadWindow(windowDefinition);
                    counter++;
                }
            }
            WindowsPreloadDone = true;
        }

        /// <summary>
        /// Focus goes to the topmost active MainUI child whose detail is Opening or Opened.
        /// HasFocus moves only when that window changes, and it is cleared when no window
        /// qualifies. Example: with children A (Opened) and B (Closing), B is skipped and A gets
        /// focus.
        /// </summary>
        private void UpdateFocus()
        {
            // With no children the previous focus is left as it was.
            if (MainUI.childCount <= 0)
                return;

            for (int i = MainUI.childCount - 1; i >= 0; i--)
            {
                Transform t = MainUI.GetChild(i);
                // this checks whether window is still active (if is in opening state, it is set active from start) and should be focused
                if (t.gameObject.activeSelf == false)
                    continue;

                BaseWindowController windowController = t.GetComponent<BaseWindowController>();
                if (windowController == null)
                    continue;

                WindowDetail windowDetail = windowController.GetOpenedWindowDetail();
                if (windowDetail == null)
                    continue;

                WindowDetail.WindowState windowState = windowDetail.State;
                bool shouldBeSelected = (windowState == WindowDetail.WindowState.Opened || windowState == WindowDetail.WindowState.Opening);
                if (!shouldBeSelected)
                    continue;
                
                if (windowDetail != WindowDetailInFocus)
                {
                    if (WindowDetailInFocus != null)
                        WindowDetailInFocus.HasFocus = false;

                    WindowDetailInFocus = windowDetail;
                    windowDetail.HasFocus = true;
                }

                return;
            }

            if (WindowDetailInFocus != null)
            {
                WindowDetailInFocus.HasFocus = false;
                WindowDetailInFocus = null;
            }
        }

        /// <summary>
        /// Walks OpenedWindows from newest to oldest. Windows below the first occluding one get
        /// IsOccluded true, and the others get false. A SinceOpening window occludes while Opening
        /// or Opened, a SinceOpened window only once Opened, and a Closing window never occludes.
        /// Example: A (plain), B (SinceOpened, Opened), C (plain) gives C and B not occluded, A
        /// occluded and ViewOccluded true.
        /// </summary>
        private void UpdateOcclusionStates()
        {
            // With no children, ViewOccluded and the bottom canvas keep their previous values.
            if (MainUI == null || MainUI.childCount == 0)
                return;

            bool shouldOccludeView = false;
            
            // go through windows from top
            for (int i = OpenedWindows.Count - 1; i >= 0; i--)
            {
                WindowDetail windowDetail = OpenedWindows[i];

                if (shouldOccludeView)
                {
                    windowDetail.WindowController.IsOccluded = true;
                }
                else
                {
                    windowDetail.WindowController.IsOccluded = false;

                    if (windowDetail.WindowController.WindowOccludesView != WindowOccludingView.SinceOpening
                        && windowDetail.WindowController.WindowOccludesView != WindowOccludingView.SinceOpened)
                        continue;

                    if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpening)
                    {
                        shouldOccludeView = (windowDetail.State == WindowDetail.WindowState.Opening || windowDetail.State == WindowDetail.WindowState.Opened);
                    }
                    else if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpened)
                    {
                        shouldOccludeView = (windowDetail.State == WindowDetail.WindowState.Opened);
                    }
                }
            }

            this.ViewOccluded = shouldOccludeView;

            // turn off Bottom UI
            if (HideBottomUIWhenOccluded)
            {
                _bottomCanvas.enabled = !shouldOccludeView;
            }
        }

	    /// <summary>
	    /// All closing events are dispatched from here
	    /// </summary>
	    private bool CloseWindowInternal(WindowDetail windowDetail)
        {
            // A window that is Closing or Opening is refused with false, so a close requested
            // during the opening transition is ignored, not queued.
            if (windowDetail.State == WindowDetail.WindowState.Closing)
            {
                Debug.LogWarningFormat("[WindowManager] Window '{0}' (UID:{1}) is already being closed!", windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                return false;
            }
            if (windowDetail.State == WindowDetail.WindowState.Opening)
            {
                Debug.LogWarningFormat("[WindowManager] Window '{0}' (UID:{1}) is already being opened!", windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
                return false;
            }
            if (windowDetail.State == WindowDetail.WindowState.Closed)
            {
                Debug.LogWarningFormat("[WindowManager] Window '{0}' (UID:{1}) is already closed!", windowDetail.WindowDefinition.ID, windowDetail.UniqueID);
            }

            // Setting Closing first means the occlusion pass below already treats this window as
            // non-occluding.
            windowDetail.State = WindowDetail.WindowState.Closing;
            
            // dispatch event
            this._windowEventSignal.Dispatch(WindowEventType.Closing, windowDetail);

            UpdateOcclusionStates();

            // Cleanup runs when the controller reports that closing has finished, which may be
            // later; true only means closing has begun.
            windowDetail.WindowController.WindowClosingHandler(() =>
            {
                CleanupClosedWindow(windowDetail);
            });
            return true;
        }

        /// <summary>
        /// Closes every child window controller immediately, then handles the window itself. If the
        /// window is already Closing, only EndClosingInProgress is called and no second Closing
        /// event is sent. Otherwise a full immediate close begins.
        /// </summary>
        private bool CloseWindowImmediatelyInternal(WindowDetail windowDetail)
        {
            // call close window immediately on all child windows
            List<EventBehaviour> childBehaviours = windowDetail.WindowController.ChildEventBehaviors;
            if (childBehaviours != null && childBehaviours.Count > 0)
            {
                for (int i = 0; i < childBehaviours.Count; i++)
                {
                    EventBehaviour childBehaviour = childBehaviours[i];

                    if (childBehaviour is BaseWindowController)
                        ((BaseWindowController)childBehaviour).CloseWindowImmediately();
                }
            }

            if (windowDetail.State == WindowDetail.WindowState.Closing)
            {
                windowDetail.WindowController.EndClosingInProgress();
            }
            else
            {
                windowDetail.State = WindowDetail.WindowState.Closing;

                // dispatch event
                this._windowEventSignal.Dispatch(WindowEventType.Closing, windowDetail);

                UpdateOcclusionStates();

                windowDetail.WindowController.WindowClosingImmediatelyHandler(() =>
                {
                    CleanupClosedWindow(windowDetail);
                });
            }
            return true;
        }

        /// <summary>
        /// A child window joins its parent's behaviour chain and is placed in MainUI directly above
        /// its parent; a root window goes to the very top. Example: with the parent at sibling
        /// index 2, the child is set to index 3 and the window that was at 3 moves up.
        /// </summary>
        private void AddWindowToParentView(WindowDetail windowDetail, WindowDetail parent)
        {
            // window behavior and root behavior

            if (parent == null)
            {
                _mainLayerViewEvents.AddChildBehaviour(windowDetail.WindowController);

                windowDetail.RootRectTransform.SetAsLastSibling();
            }
            else
            {
                parent.WindowController.AddChildBehaviour(windowDetail.WindowController);

                // get parent view with last children behaviour chain
                var lastChildView = parent.WindowController;
                BaseWindowController lastBehaviour;

                while ((lastBehaviour = lastChildView.GetLastChildBehaviourOfType<BaseWindowController>()) != null)
                {
                    lastChildView = lastBehaviour;
                }
                windowDetail.RootRectTransform.SetSiblingIndex(parent.RootRectTransform.GetSiblingIndex() + 1);
            }
        }

        private void RemoveWindowFromParentView(WindowDetail windowDetail)
        {
            windowDetail.WindowController.RemoveFromParent();
        }

        /// <summary>
        /// Called from the controller's opening callback. A SinceOpened window starts affecting
        /// occlusion only here.
        /// </summary>
        private void OnWindowOpened(WindowDetail windowDetail)
        {
            windowDetail.State = WindowDetail.WindowState.Opened;

            // dispatch event
            this._windowEventSignal.Dispatch(WindowEventType.Open, windowDetail);

            if (windowDetail.WindowController.WindowOccludesView == WindowOccludingView.SinceOpened)
                UpdateOcclusionStates();
        }

        /// <summary>
        /// Detaches the window, removes it from OpenedWindows and recomputes focus. It then chooses
        /// Pooled or Closed and recomputes occlusion. Next it sends Closed, and AllClosed when no
        /// windows are left, then the caller's OnClosed. Only after that is a Closed detail
        /// returned to the pool.
        /// </summary>
        private void CleanupClosedWindow(WindowDetail windowDetail)
        {
            windowDetail.ClosedBehavior();

            // remove view controller from all view controller behaviours
            RemoveWindowFromParentView(windowDetail);

	        OpenedWindows.Remove(windowDetail);
	        UpdateFocus();
	        
	        // remove window detail from dictionary
            if (windowDetail.WindowDefinition.PreloadSetting == WindowPreloadSetting.LoadOnce 
                || windowDetail.WindowDefinition.PreloadSetting == WindowPreloadSetting.LoadAndStore)
            {
                if (!PreloadEnabled)
                    windowDetail.State = WindowDetail.WindowState.Closed;
                else if (!PreloadUserTurnedOn)
                    windowDetail.State = WindowDetail.WindowState.Closed;
                else
                    windowDetail.State = WindowDetail.WindowState.Pooled;
            }
            else
            {
                windowDetail.State = WindowDetail.WindowState.Closed;
            }
            
            UpdateOcclusionStates();

            // Only Closed windows lose their GameObject and storage entry; Pooled ones stay under
            // MainUI for reuse.
            if (windowDetail.State == WindowDetail.WindowState.Closed)
            {
                _allWindows.RemoveWindowDetail(windowDetail);

                // destroy window
                Destroy(windowDetail.RootGameObject);
                
                windowDetail.Clear();
            }

            // dispatch event
            this._windowEventSignal.Dispatch(WindowEventType.Closed, windowDetail);

            // Checked after the Closed event, so AllClosed always follows the last window's Closed
            // event.
            if (OpenedWindows.Count == 0)
            {
                this._windowEventSignal.Dispatch(WindowEventType.AllClosed, null);
            }
            
            // we should call onClose only after event dispatching to avoid wrong focus
            windowDetail.DispatchOnClosed();
            
            // we should return to pool only after onClose if it's not kept in MainUI
            if (windowDetail.State == WindowDetail.WindowState.Closed)
            {
                _windowDetailPool.AddWindowDetailToPool(windowDetail);
            }
        }

        /// <summary>
        /// Used by DestroyManager. A detail that is Pooled, Opening, Opened or Closing has its
        /// GameObject destroyed and is recycled. Opened windows are first closed immediately
        /// through their controller.
        /// </summary>
        private void DestroyWindow(WindowDetail windowDetail)
        {
            if (windowDetail.State != WindowDetail.WindowState.Closed)
            {
                if (windowDetail.State == WindowDetail.WindowState.Opened)
                {
                    windowDetail.WindowController.CloseWindowImmediately();
                }
                Destroy(windowDetail.RootGameObject);
                windowDetail.Recycle();
            }
        }
    }
}
