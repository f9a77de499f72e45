using System.Collections.Generic;
using DorlaVia.View;
using DorlaVia.View.Window;
using Stubs.Engine;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ScreenTests
{
    [Fact]
    public void ChangeScreenOpensTheScreenThroughItsLifecycleAndAnnouncesIt()
    {
        using (var world = new CoreWorld())
        {
            CoreTestScreen.Calls.Clear();
            var announced = new List<string>();
            world.Screens.OnScreenChangedSignal.AddListener(id =>
            {
                announced.Add(id);
                CoreTestScreen.Calls.Add("announced " + id);
            });

            world.Screens.ChangeScreen("CoreTestA", 7, "campaign");

            Assert.Equal(new[]
            {
                "CoreTestA:Initialize",
                "CoreTestA:Prepare(7,campaign)",
                "CoreTestA:Opened",
                "CoreTestA:Show",
                "CoreTestA:Active(True)",
                "announced CoreTestA",
                "CoreTestA:Focus(True)",
                "CoreTestA:Ready"
            }, CoreTestScreen.Calls);
            Assert.Equal(new[] { "CoreTestA" }, announced);
            Assert.Equal("CoreTestA", world.Screens.CurrentScreenID);
            Assert.IsType<CoreTestScreen>(world.Screens.ActiveSceneController);
            Assert.True(world.Screens.ActiveSceneController.HasFocus);
            Assert.NotNull(UiDriver.Find("CoreTestA"));
        }
    }

    [Fact]
    public void ChangingTheScreenClosesAndDestroysThePreviousOne()
    {
        using (var world = new CoreWorld())
        {
            world.Screens.ChangeScreen("CoreTestA");
            var first = world.Screens.ActiveSceneController;
            CoreTestScreen.Calls.Clear();

            world.Screens.ChangeScreen("CoreTestB");
            Engine.Frame();

            Assert.Equal(new[] { "CoreTestA:Focus(False)", "CoreTestA:Closing", "CoreTestA:Hide", "CoreTestA:Active(False)" },
                CoreTestScreen.Calls.FindAll(call => call.StartsWith("CoreTestA")));
            Assert.True(first == null);
            Assert.Null(UiDriver.Find("CoreTestA"));
            Assert.Equal("CoreTestB", world.Screens.CurrentScreenID);
        }
    }

    [Fact]
    public void AnUnknownScreenLeavesTheCurrentScreenAsItIs()
    {
        using (var world = new CoreWorld())
        {
            world.Screens.ChangeScreen("CoreTestA");
            var current = world.Screens.ActiveSceneController;
            var announced = new List<string>();
            world.Screens.OnScreenChangedSignal.AddListener(announced.Add);

            world.Screens.ChangeScreen("NoSuchScreen");

            Assert.Same(current, world.Screens.ActiveSceneController);
            Assert.Equal("CoreTestA", world.Screens.CurrentScreenID);
            Assert.Empty(announced);
        }
    }

    [Fact]
    public void TheScreenLosesFocusWhileAWindowIsOpenAndSeesTheWindowEvents()
    {
        using (var world = new CoreWorld())
        {
            world.Screens.ChangeScreen("CoreTestA");
            var screen = world.Screens.ActiveSceneController;
            CoreTestScreen.Calls.Clear();

            var window = world.Windows.OpenWindowOnRoot("PlayfabChooseLogin");
            Assert.False(screen.HasFocus);

            window.WindowController.CloseWindow();
            Assert.True(screen.HasFocus);

            Assert.Equal(new[]
            {
                "CoreTestA:Window(Opening)", "CoreTestA:Focus(False)", "CoreTestA:Window(Open)",
                "CoreTestA:Window(Closing)", "CoreTestA:Window(Closed)", "CoreTestA:Focus(True)", "CoreTestA:Window(AllClosed)"
            }, CoreTestScreen.Calls);
        }
    }

    [Fact]
    public void TheScreensViewsAreShownWhileTheScreenIsOpenOnly()
    {
        using (var world = new CoreWorld())
        {
            world.Screens.ChangeScreen("CoreTestA");
            var view = world.Screens.ActiveSceneController.GetComponentInChildren<SingleButtonViewBehaviour>();
            int clicks = 0;
            view.OnClickEvent += () => clicks++;

            UiDriver.Click("CoreTestA/CoreTestAButton");
            world.Screens.ChangeScreen("CoreTestB");
            view.Button.onClick.Invoke();

            Assert.Equal(1, clicks);
        }
    }

    [Fact]
    public void AGameEventSentFromAWindowTravelsUpToTheScreenBelowIt()
    {
        using (var world = new CoreWorld())
        {
            world.Screens.ChangeScreen("CoreTestA");
            var window = world.Windows.OpenWindowOnRoot("PlayfabChooseLogin");
            CoreTestScreen.Calls.Clear();

            window.WindowController.SendGameEvent("reward", true, 5);
            window.WindowController.SendGameEvent("local", false, 6);

            Assert.Equal(new[] { "CoreTestA:GameEvent(reward,5)" }, CoreTestScreen.Calls);

            world.Screens.ChangeScreen("CoreTestB");
            CoreTestScreen.Calls.Clear();
            window.WindowController.SendGameEvent("stop", true, 7);

            Assert.Equal(new[] { "CoreTestB:GameEvent(stop,7)" }, CoreTestScreen.Calls);
        }
    }
}
