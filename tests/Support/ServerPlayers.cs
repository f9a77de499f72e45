using static SurrenderedStart;
using System.Linq;
using Assets.Scripts.Core;
using DorlaVia.View.Window;
using Example;
using PlayFab.ClientModels;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine;
using Xunit;

/// <summary>
/// Accounts on the stand-in server as earlier play would have left them, made before the start; and the
/// start of this device's returning player.
/// </summary>
public static class ServerPlayers
{
    /// <summary>The account this device logs in to: its name, won multiplayer matches (10 XP each) and crowns.</summary>
    public static PlayerRecord ThisDevice(string name, int won, int crowns)
    {
        PlayerRecord player = Other(name, crowns, "US");
        PlayFabServer.State.DeviceLogins[SystemInfo.deviceUniqueIdentifier] = player.PlayFabId;
        player.DeviceId = SystemInfo.deviceUniqueIdentifier;
        Accounts.SetReadOnlyData(player, "Stats", "{\"MatchesPlayed\":" + won + ",\"MatchesWon\":" + won + ",\"XP\":" + won * 10 + "}");
        PlayFabServer.Save();
        return player;
    }

    /// <summary>Another player with crowns (the MPPoints statistic).</summary>
    public static PlayerRecord Other(string name, int crowns, string country)
    {
        PlayerRecord player = Accounts.Create(null);
        player.DisplayName = name;
        player.Country = country;
        Statistics.Set(player, "MPPoints", crowns);
        PlayFabServer.Save();
        return player;
    }

    /// <summary>Starts the app as the example does and waits for the main screen.</summary>
    public static void StartAtMainScreen()
    {
        PlayFabServer.EndSession();
        FreshProcess.Reset();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), "loading did not finish:\n" + LastLog());
        Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Main", 5f), "no main screen:\n" + LastLog());
        Engine.RunFrames(5);
    }

    /// <summary>A leaderboard row as "position name value".</summary>
    public static string Row(GameObject row)
    {
        return string.Join(" ", new[] { "Position", "Name", "Crowns" }.Select(child => row.transform.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text));
    }

    public static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }
}
