using static SurrenderedStart;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Windows.Leaderboard;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine;
using Xunit;
using static ServerPlayers;

/// <summary>
/// The competition as a returning player reaches it from the main screen: the leaderboard, the leagues, the
/// boss fight, the daily quests, the profiles, the name and the level-up.
/// </summary>
[Collection("Engine")]
public class CompetitionTests
{
    [Fact]
    public void TheLeaderboardRanksThePlayersWithTheOwnRowAndARowOpensThatPlayersProfile()
    {
        using (new TestWorld())
        {
            ThisDevice("Keeper", 1, 30);
            Other("Rival", 60, "DE");
            StartAtMainScreen();

            UiDriver.Click("Main/Leaderboard");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.Leaderboard) && UiDriver.FindAll("LeaderboardEntry(Clone)").Count == 2, 5f), LastLog());
            List<GameObject> rows = UiDriver.FindAll("LeaderboardEntry(Clone)");
            Assert.Equal(new[] { "1 Rival 60", "2 Keeper 30" }, rows.Select(Row).ToArray());
            var display = Object.FindObjectOfType<LeaderboardDisplayController>();
            Assert.Equal(display.PlayerRowColor, rows[1].GetComponent<UnityEngine.UI.Image>().color);

            UiDriver.Tap(rows[0]);
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.PlayerProfile) && Text("PlayerProfile/Player/Name") == "Rival", 5f), LastLog());
            Assert.Equal("60", Text("PlayerProfile/Stats/Crowns"));
        }
    }

    [Fact]
    public void TheLeaguesWindowShowsEachLeaguesMatchCoinsAndItsRewards()
    {
        using (new TestWorld())
        {
            ThisDevice("Keeper", 1, 30);
            StartAtMainScreen();

            UiDriver.Click("Main/Leagues");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.Leagues), 5f), LastLog());
            Assert.Equal("League 1", Text("Leagues/League/Name"));
            Assert.Equal("10", Text("Leagues/League/CoinsPerMatch"));
            UiDriver.Click("Leagues/Right");
            Assert.Equal("League 2", Text("Leagues/League/Name"));
            Assert.Equal("100+", Text("Leagues/League/CrownsRequired"));
            Assert.Equal("15", Text("Leagues/League/CoinsPerMatch"));

            UiDriver.Click("Leagues/League/ShowRewards");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.LeagueRewards), 5f), LastLog());
            Assert.Equal("15-15", Text("LeagueRewards/MatchCoins"));
            Assert.DoesNotContain(EngineLog.History, line => line.Contains("won't be counted"));
        }
    }

    [Fact]
    public void CrownsPastTheNextLeaguesLimitWithItsBossBeatenShowThePromotion()
    {
        using (new TestWorld())
        {
            PlayerRecord player = ThisDevice("Keeper", 4, 130);
            Accounts.SetReadOnlyData(player, "BossComplete", "{\"lastComplete\":0}");
            PlayFabServer.Save();
            StartAtMainScreen();

            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.NewLeague), 10f), LastLog());
            Assert.Equal("League 2", Text("NewLeague/League/Name"));
            Assert.Equal("League 2", Text("LeagueProgress/Title"));
            Assert.True(Engine.RunUntil(() => Text("LeagueProgress/Crowns") == "30 / 200", 5f), Text("LeagueProgress/Crowns"));
        }
    }

    [Fact]
    public void AtTheNextLeaguesLimitTheBossFightReplacesTheMatchAndABeatenBossIsRecorded()
    {
        using (new TestWorld())
        {
            PlayerRecord player = ThisDevice("Keeper", 4, 120);
            StartAtMainScreen();
            Assert.Null(UiDriver.Find("Battle/StartMatch"));

            UiDriver.Click("Battle/BossFight");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Level", 5f), LastLog());
            Assert.Equal(OpponentType.Boss, MultiplayerData.CurrentOpponent.Type);
            Assert.Equal("Iron Ivan", MultiplayerData.CurrentOpponent.Name);

            WinByOneGoal();

            Assert.Equal("{\"lastComplete\":0}", Accounts.ReadOnlyValue(PlayFabServer.State.Players[player.PlayFabId], "BossComplete").Replace(" ", ""));
            Assert.Equal(0, DorlaVia.Server.Playfab.PlayfabManager.Instance.Player.LastKilledBoss);
        }
    }

    [Fact]
    public void WonMatchesAdvanceTheDailyQuestsAndAFinishedQuestIsClaimed()
    {
        using (new TestWorld())
        {
            PlayerRecord player = ThisDevice("Keeper", 1, 30);
            StartAtMainScreen();
            UiDriver.Click("Main/Leaderboard");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.Leaderboard), 5f), LastLog());
            Assert.Equal(new[] { "0/6", "0/3" }, Quests());
            UiDriver.Click("Leaderboard/Close");
            Engine.RunUntil(() => !IsOpen(WindowID.Leaderboard), 5f);

            // What the result window's Continue sends after each of three won matches.
            for (int i = 0; i < 3; i++)
            {
                DorlaVia.Server.Playfab.PlayfabManager.Instance.AfterMatchDailyQuest();
                Engine.RunFrames(3);
            }
            UiDriver.Click("Main/Leaderboard");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.Leaderboard), 5f), LastLog());
            Assert.Equal(new[] { "3/6", "done" }, Quests());

            long diamonds = PlayFabServer.State.Players[player.PlayFabId].Currencies["DM"];
            UiDriver.Click("Quests/QuestEntry(Clone)/Completed/Claim");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("Quests/QuestEntry(Clone)/Claimed") != null, 5f), LastLog());
            Assert.Equal(diamonds + 5, PlayFabServer.State.Players[player.PlayFabId].Currencies["DM"]);
            Assert.Contains("\"claimed\":true", Accounts.ReadOnlyValue(PlayFabServer.State.Players[player.PlayFabId], "DQuests").Replace(" ", ""));
        }
    }

    /// <summary>Each quest row's progress ("done/required"), or "done" when it can be claimed.</summary>
    private static string[] Quests()
    {
        return UiDriver.FindAll("QuestEntry(Clone)").Select(row => row.transform.Find("Completed").gameObject.activeSelf
            ? "done"
            : row.transform.Find("InProgress/Done").GetComponent<TMPro.TextMeshProUGUI>().text + "/" +
              row.transform.Find("InProgress/Required").GetComponent<TMPro.TextMeshProUGUI>().text).ToArray();
    }

    [Fact]
    public void AnUnnamedPlayersOwnProfileAsksForANameRefusingShortAndTakenOnesAndKeepsAGoodOne()
    {
        using (new TestWorld())
        {
            PlayerRecord player = ThisDevice("Guest1234567", 4, 30);
            Other("Rival", 60, "US");
            StartAtMainScreen();

            UiDriver.Click("Main/Profile");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.ChangeName) && Text("PlayerProfile/Player/Name") == "Guest1234567", 5f), LastLog());
            Assert.Equal("4", Text("PlayerProfile/Stats/Wins"));

            UiDriver.Type("ChangeName/Name", "ab");
            UiDriver.Click("ChangeName/Submit");
            Assert.NotNull(UiDriver.Find("ChangeName/ErrorNameTooShort"));

            UiDriver.Type("ChangeName/Name", "Rival");
            UiDriver.Click("ChangeName/Submit");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("ChangeName/ErrorNameTaken") != null, 5f), LastLog());
            Assert.Null(UiDriver.Find("ChangeName/ErrorNameTooShort"));

            UiDriver.Type("ChangeName/Name", "Striker");
            UiDriver.Click("ChangeName/Submit");
            Assert.True(Engine.RunUntil(() => !IsOpen(WindowID.ChangeName), 5f), LastLog());
            Assert.Equal("Striker", PlayFabServer.State.Players[player.PlayFabId].DisplayName);
            Assert.Equal("Striker", Text("PlayerProfile/Player/Name"));
        }
    }

    [Fact]
    public void AWonMatchsXPCrossingALevelOpensTheLevelUpWithItsReward()
    {
        using (new TestWorld())
        {
            ThisDevice("Keeper", 4, 30);
            StartAtMainScreen();
            Assert.Equal(1, DorlaVia.Server.Playfab.PlayfabManager.Instance.Player.Level);

            UiDriver.Click("Battle/StartMatch");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Level", 5f), LastLog());
            WinByOneGoal();
            UiDriver.Click("ChestButton");

            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.PlayerLevelUp), 20f), LastLog());
            Assert.Equal("2", Text("PlayerLevelUp/Level"));
            Assert.True(Engine.RunUntil(() => UiDriver.Find("PlayerLevelUp/Continue") != null, 10f), LastLog());
            Assert.Equal("150", Text("PlayerLevelUp/Reward1/Amount"));
            UiDriver.Click("PlayerLevelUp/Continue");
            Assert.True(Engine.RunUntil(() => !IsOpen(WindowID.PlayerLevelUp), 5f), LastLog());
            Assert.Equal(2, DorlaVia.Server.Playfab.PlayfabManager.Instance.Player.Level);
        }
    }

    [Fact]
    public void ATournamentMatchFromTheTournamentScreenCountsInTheTournamentBoardsAndReturnsThere()
    {
        using (new TestWorld())
        {
            PlayerRecord player = ThisDevice("Keeper", 4, 30);
            StartAtMainScreen();
            // Nothing of the main version opens the tournament screen; its match returns to it by this ID.
            Game.ScreenMgr.ChangeScreen(Assets.Scripts.Core.View.Screen.ScreenIDs.CHAMPIONSHIP_SCREEN);
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Championship", 5f), LastLog());
            Assert.NotNull(UiDriver.Find("Championship/StartMatch/Free"));
            // The daily board's countdown to its next reset (the stand-in resets it at midnight, UTC).
            Assert.True(Engine.RunUntil(() => Text("Championship/DailyReset/Time") != "---" && Text("Championship/DailyReset/Time") != "", 5f), LastLog());

            UiDriver.Click("Championship/StartMatch");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Level", 5f), LastLog());
            Assert.True(Object.FindObjectOfType<MatchManager>().IsTournament);
            WinByOneGoal();
            Assert.Equal(MatchFunctions.WinCrowns, Statistics.Value(PlayFabServer.State.Players[player.PlayFabId], "tournament_daily_score"));
            Assert.Single(EngineLog.History, line => line.Contains("event: tournament_match_ended {won=1, scoreDifference=1}"));
            Assert.DoesNotContain(EngineLog.History, line => line.Contains("event: match_ended"));

            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevel/Next") != null, 20f), LastLog());
            UiDriver.Click("AfterLevel/Next");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Championship", 5f), LastLog());
            Assert.True(Engine.RunUntil(() => Text("Championship/DailyPosition") == "#1", 5f), Text("Championship/DailyPosition"));
        }
    }

    /// <summary>The opponent stands still and the player scores once, so the match is won when its time runs out.</summary>
    private static void WinByOneGoal()
    {
        Engine.RunFrames(2);
        var match = Object.FindObjectOfType<MatchManager>();
        match.PlayerRightController.SoccerPlayerIntelligence.ThinkingEnabled = false;
        Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Playing, 5f);
        var mouth = match.BrankaRight.GetComponentInChildren<ScoreTrigger>().GetComponent<BoxCollider2D>();
        match.BallController.transform.position = (Vector2)match.BrankaRight.transform.position + mouth.offset;
        match.BallController.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevel), 120f), LastLog());
        Engine.RunFrames(3);
    }
}
