using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using Example;
using PlayFab.ClientModels;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// Two devices on one stand-in server, as the example runs them with --server: each has its own data
/// folder (so its own device id and account) and starts the launch scene in turn. A started player is on
/// the Clans screen, reached from the main screen's Friends button.
/// </summary>
public sealed class ClanDevices : IDisposable
{
    private readonly TestWorld _world = new TestWorld();

    public ClanDevices()
    {
        PlayFabServer.SharedStateFile = Path.Combine(_world.DataFolder, "server.json");
    }

    /// <summary>Starts the player of data folder NAME and opens the Clans screen; answers its PlayFab id.</summary>
    public string Start(string name)
    {
        string folder = Path.Combine(_world.DataFolder, name);
        Directory.CreateDirectory(folder);
        Launch(folder);
        string id = PlayfabManager.Instance.PlayfabId;
        if (Game.ScreenMgr.CurrentScreenID != "Main")
        {
            // A first start plays the first match; with a won match recorded (and its league points
            // statistic) the next start is the main screen.
            PlayFabServer.State.Players[id].ReadOnlyData["Stats"] = new UserDataRecord { Value = "{\"MatchesPlayed\":1,\"MatchesWon\":1}" };
            Statistics.Set(PlayFabServer.State.Players[id], "MPPoints", 0);
            PlayFabServer.Save();
            Launch(folder);
        }
        Assert.Equal("Main", Game.ScreenMgr.CurrentScreenID);
        UiDriver.Click("Friends");
        Engine.RunSeconds(3f);
        Assert.Equal("Clans", Game.ScreenMgr.CurrentScreenID);
        return id;
    }

    /// <summary>Clicks and runs the seconds the server's answers take.</summary>
    public static void Click(string nameOrPath, float seconds = 3f)
    {
        Assert.NotNull(UiDriver.Find(nameOrPath));
        UiDriver.Click(nameOrPath);
        Engine.RunSeconds(seconds);
    }

    public static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TMPro.TMP_Text>().text;
    }

    public static Newtonsoft.Json.Linq.JObject ClanSettings(string clanId)
    {
        EntityRecord entity = PlayFabServer.State.Entities["group/" + clanId];
        return Newtonsoft.Json.Linq.JObject.FromObject(entity.Objects["Settings"]);
    }

    private static void Launch(string folder)
    {
        PlayFabServer.EndSession();
        Engine.Reset();
        FreshProcess.Reset();
        Environment.SetEnvironmentVariable(EngineSettings.PersistentDataEnv, folder);
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), "loading did not finish:\n" + string.Join("\n", EngineLog.History.Reverse().Take(10)));
        Engine.RunFrames(5);
    }

    public void Dispose()
    {
        PlayFabServer.EndSession();
        PlayFabServer.SharedStateFile = null;
        _world.Dispose();
    }
}
