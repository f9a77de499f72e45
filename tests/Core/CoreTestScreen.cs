using System.Collections.Generic;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;

/// <summary>
/// The controller of the core tests' screen prefabs: records each lifecycle call the screen manager
/// makes, as "screen:call".
/// </summary>
public class CoreTestScreen : BaseScreenController, IWindowManagerUpdateCallback
{
    public static readonly List<string> Calls = new List<string>();

    public override void InitializeScreen()
    {
        Calls.Add(name + ":Initialize");
    }

    public override void PrepareScreen(params object[] list)
    {
        Calls.Add(name + ":Prepare(" + string.Join(",", list) + ")");
    }

    protected override void ShowScreen()
    {
        base.ShowScreen();
        Calls.Add(name + ":Show");
    }

    protected override void HideScreen()
    {
        base.HideScreen();
        Calls.Add(name + ":Hide");
    }

    public override void OnScreenOpened()
    {
        Calls.Add(name + ":Opened");
    }

    public override void OnScreenReady()
    {
        Calls.Add(name + ":Ready");
    }

    public override void OnScreenClosing()
    {
        Calls.Add(name + ":Closing");
    }

    public override void OnScreenActiveChange(bool active)
    {
        Calls.Add(name + ":Active(" + active + ")");
    }

    public override void OnScreenFocusChange(bool hasFocus)
    {
        Calls.Add(name + ":Focus(" + hasFocus + ")");
    }

    /// <summary>
    /// Records the event and stops it when its ID starts with "stop".
    /// </summary>
    public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
    {
        Calls.Add(name + ":GameEvent(" + eventID + "," + param + ")");
        stopPropagation = eventID.StartsWith("stop");
    }

    public void OnWindowManagerUpdate(WindowEventType eventType, WindowDetail windowDetail)
    {
        Calls.Add(name + ":Window(" + eventType + ")");
    }
}
