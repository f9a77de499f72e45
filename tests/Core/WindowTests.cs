using System.Collections.Generic;
using Assets.Scripts.Mobile.PlayfabUtils;
using Assets.Scripts.Windows.PlayfabWindows;
using DorlaVia.View;
using DorlaVia.View.Window;
using Stubs.Engine;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class WindowTests
{
    private const string LoginWindow = "PlayfabChooseLogin";

    [Fact]
    public void WindowOpenedByIdHandsItsResultToTheCallerWhenItCloses()
    {
        using (var world = new CoreWorld())
        {
            WindowReturnData returned = null;
            var events = new List<WindowEventType>();
            world.Windows.OnWindowEventSignal.AddListener((type, detail) => events.Add(type));

            var window = world.Windows.OpenWindowOnRoot(LoginWindow, new PlayfabChooseLoginParams("login_term"), data => returned = data);

            Assert.Equal(WindowDetail.WindowState.Opened, window.State);
            Assert.True(window.HasFocus);
            Assert.Same(window, world.Windows.WindowDetailInFocus);
            Assert.True(window.RootGameObject.activeInHierarchy);
            Assert.Same(world.Windows.MainUI, window.RootRectTransform.parent);
            Assert.Equal("login_term", ((PlayfabChooseLoginWindowController)window.WindowController).Notification.Term);

            window.WindowController.CloseWindow(PlayfabLoginType.Facebook);
            Engine.Frame();

            Assert.NotNull(returned);
            Assert.Equal(PlayfabLoginType.Facebook, returned.Result);
            Assert.Empty(world.Windows.OpenedWindows);
            Assert.Null(UiDriver.Find(LoginWindow));
            Assert.Equal(new[] { WindowEventType.Opening, WindowEventType.Open, WindowEventType.Closing, WindowEventType.Closed, WindowEventType.AllClosed }, events);
        }
    }

    [Fact]
    public void ClickOnALoginButtonReachesItsWindowAsAGameEvent()
    {
        using (var world = new CoreWorld())
        {
            var window = world.Windows.OpenWindowOnRoot(LoginWindow);
            var chosen = new List<PlayfabLoginType>();
            ((PlayfabChooseLoginWindowController)window.WindowController).OnLoginMethodChosenSignal.AddListener(chosen.Add);

            UiDriver.Click(LoginWindow + "/Facebook");

            Assert.Equal(new[] { PlayfabLoginType.Facebook }, chosen);
        }
    }

    [Fact]
    public void ClosingAWindowWhileItOpensIsRefused()
    {
        using (var world = new CoreWorld())
        {
            bool? closeAccepted = null;
            bool closedCallback = false;
            world.Windows.OnWindowEventSignal.AddListener((type, detail) =>
            {
                if (type == WindowEventType.Opening)
                {
                    closeAccepted = world.Windows.CloseWindow(detail);
                }
            });

            var window = world.Windows.OpenWindowOnRoot(LoginWindow, null, data => closedCallback = true);

            Assert.False(closeAccepted);
            Assert.False(closedCallback);
            Assert.Equal(WindowDetail.WindowState.Opened, window.State);
            Assert.Contains(window, world.Windows.OpenedWindows);
        }
    }

    [Fact]
    public void AStoredWindowIsKeptHiddenAfterClosingAndReusedOnTheNextOpen()
    {
        using (var world = new CoreWorld())
        {
            world.AddDefinition("StoredLogin", LoginWindow, WindowPreloadSetting.LoadAndStore);

            var first = world.Windows.OpenWindowOnRoot("StoredLogin");
            var firstRoot = first.RootGameObject;
            var firstID = first.UniqueID;
            first.WindowController.CloseWindow();
            Engine.Frame();

            Assert.Equal(WindowDetail.WindowState.Pooled, first.State);
            Assert.True(firstRoot != null);
            Assert.False(firstRoot.activeSelf);

            var second = world.Windows.OpenWindowOnRoot("StoredLogin");

            Assert.Same(firstRoot, second.RootGameObject);
            Assert.Equal(firstID, second.UniqueID);
            Assert.Equal(WindowDetail.WindowState.Opened, second.State);
            Assert.True(firstRoot.activeSelf);
        }
    }

    [Fact]
    public void AWindowThatIsNotStoredIsDestroyedAndTheNextOpenMakesANewOne()
    {
        using (var world = new CoreWorld())
        {
            var first = world.Windows.OpenWindowOnRoot(LoginWindow);
            var firstRoot = first.RootGameObject;
            var firstID = first.UniqueID;
            first.WindowController.CloseWindow();
            Engine.Frame();

            Assert.True(firstRoot == null);

            var second = world.Windows.OpenWindowOnRoot(LoginWindow);

            Assert.NotEqual(firstID, second.UniqueID);
        }
    }

    [Fact]
    public void ALoadOnceWindowIsPreloadedAtStartAndReusedWhenOpened()
    {
        using (var world = new CoreWorld())
        {
            // A second manager started with the extra definition preloads it in its Start.
            Object.Destroy(world.Windows.gameObject);
            Engine.Frame();
            WindowDetail.WindowCloseRequest.RemoveAllListeners();
            var ui = new GameObject("UI2");
            ui.SetActive(false);
            var manager = ui.AddComponent<WindowManager>();
            var definition = ScriptableObject.CreateInstance<WindowDefinition>();
            definition.ID = "PreloadedLogin";
            definition.PreloadSetting = WindowPreloadSetting.LoadOnce;
            definition.Prefab = Resources.Load<GameObject>("Windows/" + LoginWindow);
            manager.WindowDefinitions.Add(definition);
            ui.SetActive(true);
            Engine.Frame();

            Assert.True(manager.WindowsPreloadDone);
            Assert.Equal(1, manager.MainUI.childCount);
            var preloaded = manager.MainUI.GetChild(0).gameObject;
            Assert.False(preloaded.activeSelf);
            Assert.Empty(manager.OpenedWindows);

            var window = manager.OpenWindowOnRoot("PreloadedLogin");

            Assert.Same(preloaded, window.RootGameObject);
            Assert.Equal(1, manager.MainUI.childCount);
        }
    }

    [Fact]
    public void AChildWindowOpensAboveItsParentAndFocusReturnsToTheParentWhenItCloses()
    {
        using (var world = new CoreWorld())
        {
            world.AddDefinition("Second", LoginWindow, WindowPreloadSetting.None);
            world.AddDefinition("Third", LoginWindow, WindowPreloadSetting.None);
            var parent = world.Windows.OpenWindowOnRoot(LoginWindow);
            var third = world.Windows.OpenWindowOnRoot("Third");

            var child = world.Windows.OpenWindow("Second", parent);

            Assert.Equal(parent.RootRectTransform.GetSiblingIndex() + 1, child.RootRectTransform.GetSiblingIndex());
            Assert.Contains(child.WindowController, parent.WindowController.ChildEventBehaviors);
            Assert.Same(third, world.Windows.WindowDetailInFocus);

            third.WindowController.CloseWindow();
            Assert.Same(child, world.Windows.WindowDetailInFocus);

            child.WindowController.CloseWindow();
            Assert.Same(parent, world.Windows.WindowDetailInFocus);
            Assert.True(parent.HasFocus);
            Assert.DoesNotContain(child.WindowController, parent.WindowController.ChildEventBehaviors);
        }
    }

    [Fact]
    public void CloseCompletionRunsAfterTheOpenersCallbackWithTheSameResult()
    {
        using (var world = new CoreWorld())
        {
            var order = new List<string>();
            var window = world.Windows.OpenWindowOnRoot(LoginWindow, null, data => order.Add("opener:" + data.Result));

            window.WindowController.CloseWindow("done", data => order.Add("completion:" + data.Result));

            Assert.Equal(new[] { "opener:done", "completion:done" }, order);
        }
    }

    [Fact]
    public void AWindowsViewsAreShownWhileItIsOpenOnly()
    {
        using (var world = new CoreWorld())
        {
            world.AddDefinition("Views", "CoreTestViews", WindowPreloadSetting.LoadAndStore);
            var window = world.Windows.OpenWindowOnRoot("Views");
            var view = window.RootGameObject.GetComponentInChildren<SingleButtonViewBehaviour>();
            int clicks = 0;
            view.OnClickEvent += () => clicks++;

            UiDriver.Click("Views/ViewButton");
            Assert.Equal(1, clicks);

            window.WindowController.CloseWindow();
            view.Button.onClick.Invoke();
            Assert.Equal(1, clicks);

            world.Windows.OpenWindowOnRoot("Views");
            UiDriver.Click("Views/ViewButton");
            Assert.Equal(2, clicks);
        }
    }
}
