using System.Linq;
using Assets.Scripts.Core;
using DorlaVia.View.Window;
using Example;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// Test steps the tests share: a click that must find its object, the open-window check, the recent log,
/// and a first start whose league match is surrendered so the result window's Next leads to the main screen.
/// </summary>
public static class SurrenderedStart
{
    public static void StartOnMainScreen()
    {
        // A new process has no server session yet.
        PlayFabServer.EndSession();
        FreshProcess.Reset();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), LastLog());
        Engine.RunFrames(2);
        SurrenderAndContinue();
        Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Main", 5f), LastLog());
        Engine.RunFrames(2);
    }

    /// <summary>Surrenders the league match from the in-match settings and taps the result window's Next.</summary>
    public static void SurrenderAndContinue()
    {
        Click("Options");
        Click("SurrenderButton");
        Click("YesButton");
        Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevel) && UiDriver.Find("AfterLevel/Next") != null, 10f), LastLog());
        Click("AfterLevel/Next");
    }

    public static void Click(string path)
    {
        string result = UiDriver.Click(path);
        Assert.DoesNotContain("no active object", result);
        Engine.RunFrames(1);
    }

    public static bool IsOpen(string windowID)
    {
        return Game.WindowMgr.OpenedWindows.Any(w => w.WindowDefinition.ID == windowID && w.State == WindowDetail.WindowState.Opened);
    }

    public static string LastLog()
    {
        return string.Join("\n", EngineLog.History.Skip(System.Math.Max(0, EngineLog.History.Length - 15)))
            + (EngineLog.LastException != null ? "\n" + EngineLog.LastException : "");
    }
}
