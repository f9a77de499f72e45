using static SurrenderedStart;
using System;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Equipment;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Example;
using PlayFab.ClientModels;
using PlayFab.Json;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// A returning player's start, as the example makes it: a first start makes the account, the server
/// records a won match (so the next start shows the main screen) and whatever the test prepares, then
/// the app starts again.
/// </summary>
public static class ReturningPlayer
{
    public static void Start(Action<PlayerRecord> prepare = null)
    {
        FreshCards();
        var first = new Launcher();
        first.Start();
        Assert.True(Engine.RunUntil(() => first.FirstScreenLoaded, 10f), LastLog());
        Engine.RunFrames(2);
        PlayerRecord player = PlayFabServer.State.Players[PlayfabManager.Instance.PlayfabId];
        player.ReadOnlyData["Stats"] = new UserDataRecord { Value = "{\"MatchesPlayed\":1,\"MatchesWon\":1}" };
        // The outfit the server keeps (as SetCharacterSettings writes it): the starter card.
        player.ReadOnlyData["Character"] = new UserDataRecord { Value = "{\"CardID\":\"Barnetta\"}" };
        prepare?.Invoke(player);
        Restart();
    }

    /// <summary>The app stops and starts again (a returning player with a won match sees the main screen).</summary>
    public static void Restart()
    {
        PlayFabServer.Save();
        PlayFabServer.EndSession();
        Engine.Reset();
        FreshCards();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), LastLog());
        Engine.RunFrames(5);
        Assert.Equal("Main", Game.ScreenMgr.CurrentScreenID);
    }

    /// <summary>
    /// FreshProcess's reset and the card caches and card signals a new process starts without (the
    /// objects of an earlier run listen to them no more).
    /// </summary>
    public static void FreshCards()
    {
        FreshProcess.Reset();
        CharacterCard.ClearCachedCard();
        HatCard.ClearCachedCard();
        AccessoryCard.ClearCachedCard();
        CharacterCard.SignalOnCardHighlightedInAlbum.RemoveAllListeners();
        HatCard.SignalOnCardHighlightedInAlbum.RemoveAllListeners();
        AccessoryCard.SignalOnCardHighlightedInAlbum.RemoveAllListeners();
        Assets.Scripts.Data.Cards.CharacterCardData.SignalNotifyChange.RemoveAllListeners();
        Assets.Scripts.Data.Cards.HatCardData.SignalNotifyChange.RemoveAllListeners();
        Assets.Scripts.Data.Cards.AccessoryCardData.SignalNotifyChange.RemoveAllListeners();
    }

    /// <summary>The player's record on the server as it is now.</summary>
    public static PlayerRecord Server
    {
        get { return PlayFabServer.State.Players[PlayfabManager.Instance.PlayfabId]; }
    }

    /// <summary>Runs a cloud function of the server stand-in for the player, as the game would call it.</summary>
    public static object Cloud(PlayerRecord player, Func<CloudContext, object> function, params object[] args)
    {
        object result = function(new CloudContext(player, CloudContext.Object(args), new System.Collections.Generic.List<LogStatement>()));
        PlayFabServer.Save();
        return result;
    }
}
