using static SurrenderedStart;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Example;
using PlayFab.ClientModels;
using Stubs.PlayFab;
using Stubs.Engine;
using UnityEngine;
using Xunit;

/// <summary>
/// The start as the example runs it: the launch scene wakes, the game logs in to the stand-in server and
/// loads, and the first screen's scene routes to the first screen.
/// </summary>
[Collection("Engine")]
public class StartTests
{
    [Fact]
    public void TheLaunchObjectsLogInLoadAndTheReturningPlayerSeesTheMainScreen()
    {
        using (new TestWorld())
        {
            FreshProcess.Reset();
            var first = new Launcher();
            first.Start();

            Assert.NotNull(Game.ScreenMgr);
            Assert.NotNull(Game.WindowMgr);
            Assert.NotNull(Game.WindowExt);
            Assert.NotNull(Game.DailyRewardsMgr);
            Assert.NotEmpty(Game.WindowMgr.WindowDefinitions);

            Assert.True(Engine.RunUntil(() => first.FirstScreenLoaded, 10f), "loading did not finish:\n" + LastLog());
            Assert.False(PlayfabManager.Instance.IsLoading);
            Assert.Equal(1f, PlayfabManager.Instance.LoadingProgress);
            Assert.True(PlayfabManager.Instance.IsLoggedIn);
            Assert.Equal(1, GlobalData.ApplicationData.AppOpenCount);
            string account = PlayfabManager.Instance.PlayfabId;

            // The starter card is granted and selected; with no win the first screen is the first match,
            // against the opponent the loading fetched.
            Assert.True(ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.GetNumOfOwnedCards() >= 1);
            Assert.Equal(CardIDUtils.ToEnum(CardIDUtils.Default), GlobalData.CampaignGlobalData.SelectedCharacter.CardID);
            Engine.RunFrames(2);
            Assert.NotNull(MultiplayerData.CurrentOpponent);

            // The account has won a multiplayer match (as the server records one), so the next start is a
            // returning player's. The app then stops.
            PlayFabServer.State.Players[account].ReadOnlyData["Stats"] = new UserDataRecord { Value = "{\"MatchesPlayed\":1,\"MatchesWon\":1}" };
            PlayFabServer.Save();
            PlayFabServer.EndSession();

            Engine.Reset();
            FreshProcess.Reset();
            var second = new Launcher();
            second.Start();
            Assert.True(Engine.RunUntil(() => second.FirstScreenLoaded, 10f), "loading did not finish:\n" + LastLog());
            Engine.RunFrames(5);

            Assert.Equal(account, PlayfabManager.Instance.PlayfabId);
            Assert.Equal(2, GlobalData.ApplicationData.AppOpenCount);
            Assert.Equal("Main", Game.ScreenMgr.CurrentScreenID);
            Assert.NotNull(UiDriver.Find("NavigationBar"));
            Assert.NotNull(UiDriver.Find("Top/Coins"));
        }
    }

    [Fact]
    public void OfflineTheNetworkErrorWindowOffersRetryWhichLogsInOnceTheServerIsBack()
    {
        using (new TestWorld())
        {
            FreshProcess.Reset();
            Stubs.Engine.Network.Reachable = false;
            var launcher = new Launcher();
            launcher.Start();
            Engine.RunSeconds(2f);

            Assert.False(launcher.FirstScreenLoaded);
            Assert.False(PlayfabManager.Instance.IsLoggedIn);
            Assert.Contains(Game.WindowMgr.OpenedWindows, w => w.WindowDefinition.ID == WindowID.NetworkError);
            Assert.NotNull(UiDriver.Find("Retry"));

            Stubs.Engine.Network.Reachable = true;
            UiDriver.Click("Retry");
            Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), "loading did not finish after Retry:\n" + LastLog());
            Engine.RunFrames(2);

            Assert.True(PlayfabManager.Instance.IsLoggedIn);
            Assert.DoesNotContain(Game.WindowMgr.OpenedWindows, w => w.WindowDefinition.ID == WindowID.NetworkError);
        }
    }

    [Fact]
    public void ANetworkDropWhileTheOpponentIsFetchedLeavesRetryToLoadTheFirstMatchAgainstItsOpponent()
    {
        using (new TestWorld())
        {
            FreshProcess.Reset();
            var launcher = new Launcher();
            launcher.Start();
            // The first frame sends the login; the network drops before its answer arrives, so the requests
            // the login starts, the opponent's among them, fail.
            Assert.True(Engine.RunUntil(() => GlobalData.ApplicationData.AppOpenCount == 1, 1f), LastLog());
            Stubs.Engine.Network.Reachable = false;
            Engine.RunSeconds(2f);
            Assert.False(launcher.FirstScreenLoaded);
            Assert.Null(MultiplayerData.NextOpponent);

            Stubs.Engine.Network.Reachable = true;
            UiDriver.Click("Retry");
            Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), "loading did not finish after Retry:\n" + LastLog());
            Engine.RunFrames(2);
            Assert.Equal("Level", Game.ScreenMgr.CurrentScreenID);
            Assert.NotNull(MultiplayerData.CurrentOpponent);
            // The app stops, so a later start has no session.
            PlayFabServer.EndSession();
        }
    }
}
