using static SurrenderedStart;
using System.Linq;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.View.Window;
using Example;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine;
using Xunit;

/// <summary>
/// The match as a new player reaches it from the start: the first screen is the Level screen with a
/// league match against the server's opponent, played by held touch buttons against the AI.
/// </summary>
[Collection("Engine")]
public class MatchTests
{
    [Fact]
    public void AMatchWithHeldInputIsWonThroughTheGoalTriggersRecordedAndLeadsToTheMainScreen()
    {
        using (new TestWorld())
        {
            MatchManager match = StartFirstMatch();
            // The opponent stands still (the AI's play has tests of its own), so the result is the player's.
            match.PlayerRightController.SoccerPlayerIntelligence.ThinkingEnabled = false;
            // The player holds the high kick and runs to stay behind the ball (to its left), by the touch buttons.
            UiDriver.Touch("TouchControls/KickHigh", true);
            Assert.True(Engine.RunUntil(() =>
            {
                bool behind = match.BallController.transform.position.x > match.PlayerLeftController.transform.position.x;
                UiDriver.Touch("TouchControls/Right", behind);
                UiDriver.Touch("TouchControls/Left", !behind);
                return IsOpen(WindowID.AfterLevel);
            }, 300f), "no result window: " + match.ScoreLeft + ":" + match.ScoreRight + "\n" + LastLog());

            Assert.Equal(MatchManager.MatchState.Ended, match.CurrentState);
            Assert.True(match.CurrentTime >= match.Settings.MatchTime);
            Assert.True(match.ScoreLeft > match.ScoreRight, "not won " + match.ScoreLeft + ":" + match.ScoreRight);
            Assert.Equal(match.ScoreLeft + ":" + match.ScoreRight, Text("AfterLevel/Score"));
            Assert.True(UiDriver.Find("AfterLevel/WinnerLeft").activeSelf);

            // The server counts the won match and answers with it.
            Engine.RunFrames(3);
            string stats = PlayFabServer.State.Players[PlayfabManager().PlayfabId].ReadOnlyData["Stats"].Value;
            Assert.Contains("\"MatchesPlayed\":1", stats);
            Assert.Contains("\"MatchesWon\":1", stats);
            Assert.Equal(1, GlobalData.StatsData.MatchesWonMultiplayer);

            // The chest reveals the rewards, the XP flies to the profile, then Next leads to the main screen.
            UiDriver.Click("ChestButton");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevel/Next") != null, 20f), "no Next:\n" + LastLog());
            // Before the fourth win no coins are doubled by a video.
            Assert.Null(UiDriver.Find("VideoButton"));
            UiDriver.Click("AfterLevel/Next");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Main", 5f), LastLog());
        }
    }

    [Fact]
    public void PastFourWinsTheResultWindowsCoinEntryOffersAVideoThatDoublesItsCoinsOnClientAndServer()
    {
        using (new TestWorld())
        {
            ServerPlayers.ThisDevice("Keeper", 4, 30);
            ServerPlayers.StartAtMainScreen();
            PlayerRecord player = Accounts.Current();
            Click("Main/Battle/StartMatch");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Level", 5f), LastLog());
            MatchManager match = Object.FindObjectOfType<MatchManager>();
            match.PlayerRightController.SoccerPlayerIntelligence.ThinkingEnabled = false;
            PutBallIn(match, match.BrankaRight);
            match.Settings.MatchTime = 0;
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevel), 20f), LastLog());
            UiDriver.Click("ChestButton");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevel/Next") != null, 20f), LastLog());
            Assert.NotNull(UiDriver.Find("CurrencyReward(Clone)/AfterLevelVideoReward/VideoButton"));
            Assert.Equal("10", Text("CurrencyReward(Clone)/Amount"));

            Click("CurrencyReward(Clone)/AfterLevelVideoReward/VideoButton");
            Assert.Equal("20", Text("CurrencyReward(Clone)/Amount"));
            Assert.Null(UiDriver.Find("VideoButton"));
            Click("AfterLevel/Next");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Main", 5f), LastLog());
            Assert.Equal(520, Assets.Scripts.Core.Dough.Currency.Instance.Coins);
            Assert.True(Engine.RunUntil(() => player.Currencies["CN"] == 520, 10f), "server coins " + player.Currencies["CN"]);
        }
    }

    [Fact]
    public void SurrenderFromTheInMatchSettingsEndsTheMatchAsADefeat()
    {
        using (new TestWorld())
        {
            MatchManager match = StartFirstMatch();
            PutBallIn(match, match.BrankaRight);
            Assert.Equal(1, match.ScoreLeft);

            UiDriver.Click("Options");
            UiDriver.Click("SurrenderButton");
            UiDriver.Click("YesButton");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevel), 10f), LastLog());

            Assert.Equal(MatchManager.Result.Defeat, match.GetResult());
            Assert.True(UiDriver.Find("AfterLevel/WinnerRight").activeSelf);
            string stats = PlayFabServer.State.Players[PlayfabManager().PlayfabId].ReadOnlyData["Stats"].Value;
            Assert.Contains("\"MatchesPlayed\":1", stats);
            Assert.DoesNotContain("MatchesWon", stats);
        }
    }

    [Fact]
    public void TheChatSendsTheChosenBubblesOneAtATimeAndTheBotAnswersEach()
    {
        using (new TestWorld())
        {
            // The opponent stands still, so no goal brings another bot message.
            StartFirstMatch().PlayerRightController.SoccerPlayerIntelligence.ThinkingEnabled = false;
            // The bot's greeting at the start comes first, so its answer is the next bubble it shows.
            Assert.True(Engine.RunUntil(() => UiDriver.Find("Chat/OpponentBubble") != null, 5f), LastLog());
            Click("Chat/Open");
            Click("Chat/Window/TextGoodLuck");
            Assert.Equal("TextGoodLuck", Text("Chat/PlayerBubble/Text"));
            Assert.Null(UiDriver.Find("Chat/Window"));
            // Resources/AI/ChatBot answers Good luck with Thanks after 1 to 3 s.
            Assert.True(Engine.RunUntil(() => Text("Chat/OpponentBubble/Text") == "TextThanks", 4f), LastLog());
            Click("Chat/Open");
            Assert.Null(UiDriver.Find("Chat/Window"));

            // Each bubble's clip calls DeactivateBubble 4 s after it shows; then the window opens again.
            Assert.True(Engine.RunUntil(() => UiDriver.Find("Chat/PlayerBubble") == null && UiDriver.Find("Chat/OpponentBubble") == null, 5f), LastLog());
            Click("Chat/Open");
            Click("Chat/Window/TextGoodLuck");
            Assert.Equal("TextGoodLuck", Text("Chat/PlayerBubble/Text"));
            Assert.True(Engine.RunUntil(() => UiDriver.Find("Chat/OpponentBubble") != null, 4f), LastLog());
            Assert.Equal("TextThanks", Text("Chat/OpponentBubble/Text"));
        }
    }

    [Fact]
    public void TheInMatchSettingsCloseAfterARefusedSurrenderAndTheMatchGoesOn()
    {
        using (new TestWorld())
        {
            MatchManager match = StartFirstMatch();
            Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Playing, 5f);
            Click("Options");
            Click("SurrenderButton");
            Click("NoButton");
            Assert.True(IsOpen(WindowID.SettingsIngame));
            Assert.Equal(0f, Time.timeScale);

            Click("SettingsIngame/Close");
            Assert.True(Engine.RunUntil(() => Game.WindowMgr.OpenedWindows.Count == 0, 2f), LastLog());
            float played = match.CurrentTime;
            Engine.RunSeconds(2f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(match.CurrentTime > played + 1.5f, "clock still: " + match.CurrentTime);
            Assert.Equal(MatchManager.MatchState.Playing, match.CurrentState);
        }
    }

    [Fact]
    public void ALeagueMatchsEndLogsItsResultAndTheMatchesPlayedOnce()
    {
        using (new TestWorld())
        {
            StartFirstMatch();
            // As after nine matches, so this end is also the ten-match milestone.
            GlobalData.StatsData.MatchesPlayedMultiplayer = 9;
            Click("Options");
            Click("SurrenderButton");
            Click("YesButton");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevel), 10f), LastLog());

            var events = EngineLog.History.Where(line => line.Contains("[Firebase] event: ")).ToArray();
            Assert.Single(events, line => line.Contains("event: match_ended {won=0, scoreDifference=-1}"));
            Assert.Single(events, line => line.Contains("event: matches_played {count=10, count_str=10, won=0, scoreDifference=-1}"));
            Assert.Single(events, line => line.Contains("event: matches_10x"));
        }
    }

    [Fact]
    public void TheResultIsTheLeftPlayersAndATieIsADrawOnlyWhereTheSettingsAllowIt()
    {
        using (new TestWorld())
        {
            MatchManager match = StartFirstMatch();
            Assert.Equal(MatchManager.Result.Defeat, match.GetResult());
            match.Settings.DrawAllowed = true;
            Assert.Equal(MatchManager.Result.Draw, match.GetResult());

            PutBallIn(match, match.BrankaLeft);
            Assert.Equal(1, match.ScoreRight);
            Assert.Equal(MatchManager.Result.Defeat, match.GetResult());
            PutBallIn(match, match.BrankaRight);
            PutBallIn(match, match.BrankaRight);
            Assert.Equal(2, match.ScoreLeft);
            Assert.Equal(MatchManager.Result.Victory, match.GetResult());
        }
    }

    [Fact]
    public void TheBallCountsInTheGoalMouthOnlyWhilePlayingAndAPlayerThereIsNoGoal()
    {
        using (new TestWorld())
        {
            MatchManager match = StartFirstMatch();
            Assert.Equal(MatchManager.MatchState.KickOff, match.CurrentState);
            MoveIntoMouth(match.BallController.gameObject, match.BrankaRight);
            Engine.RunFrames(3);
            Assert.Equal(0, match.ScoreLeft);
            match.BallController.ResetObject();

            Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Playing, 5f);
            MoveIntoMouth(match.PlayerLeftController.gameObject, match.BrankaRight);
            Engine.RunFrames(3);
            Assert.Equal(0, match.ScoreLeft);
        }
    }

    [Fact]
    public void TheTrailingAIGetsStrongerAndItsKicksReachOnlyTheBallInFrontOfIt()
    {
        using (new TestWorld())
        {
            MatchManager match = StartFirstMatch();
            var ai = (AIBrainPSC)match.PlayerRightController.SoccerPlayerIntelligence.ActiveBrain;
            PutBallIn(match, match.BrankaRight);
            Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Playing, 5f);
            Engine.RunSeconds(1f);
            Assert.Equal(1f + ai.AIPreset.DeltaModPerScorePoint, ai.CurrentDynamicHandicap, 3);

            // The right player kicks to the left: the ball just left of it is in reach, the ball behind it is not.
            var right = match.PlayerRightController;
            var ball = match.BallController.transform;
            ball.position = right.transform.position + new Vector3(-0.5f, -0.3f, 0f);
            right.KickCalculator.UpdateReach(right, right.PlayerStatsHolder);
            Assert.True(right.KickCalculator.InRange);
            ball.position = right.transform.position + new Vector3(0.5f, -0.3f, 0f);
            right.KickCalculator.UpdateReach(right, right.PlayerStatsHolder);
            Assert.False(right.KickCalculator.InRange);
            var left = match.PlayerLeftController;
            ball.position = left.transform.position + new Vector3(0.5f, -0.3f, 0f);
            left.KickCalculator.UpdateReach(left, left.PlayerStatsHolder);
            Assert.True(left.KickCalculator.InRange);
        }
    }

    [Fact]
    public void TheTutorialMatchUnlocksItsButtonsStepByStepAndEndsWonWithTheFirstGoal()
    {
        using (new TestWorld())
        {
            StartFirstMatch();
            Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem.MultiplayerLeaguesManager.Instance.StartTutorialMatch();
            Engine.RunFrames(2);
            MatchManager match = Object.FindObjectOfType<MatchManager>();
            Assert.True(match.Settings.IsTutorial);
            Assert.Null(UiDriver.Find("Chat/Open"));
            // The opponent stands still, so the steps and the goal depend on the player alone.
            match.PlayerRightController.SoccerPlayerIntelligence.ThinkingEnabled = false;
            Engine.RunSeconds(4f);
            foreach (string step in new[] { "Left", "Jump", "Right" })
            {
                Assert.True(UiDriver.Find("TouchControls/" + step).GetComponent<UnityEngine.UI.Button>().interactable, step);
                UiDriver.Touch("TouchControls/" + step, true);
                Engine.RunSeconds(1f);
                UiDriver.Touch("TouchControls/" + step, step == "Right");
            }
            Assert.True(Engine.RunUntil(() => EngineLog.History.Any(line => line.Contains("_1_4_reachedGhost")), 5f), LastLog());

            UiDriver.Touch("TouchControls/KickHigh", true);
            Assert.True(Engine.RunUntil(() =>
            {
                bool behind = match.BallController.transform.position.x > match.PlayerLeftController.transform.position.x;
                UiDriver.Touch("TouchControls/Right", behind);
                UiDriver.Touch("TouchControls/Left", !behind);
                return match.CurrentState == MatchManager.MatchState.Ended;
            }, 120f), "no end: " + match.ScoreLeft + ":" + match.ScoreRight + " " + match.CurrentState + " " + match.CurrentTime + "\n" + LastLog());
            Assert.Equal(1, match.ScoreLeft);
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Main", 5f), LastLog());
            Assert.True(GlobalData.CampaignGlobalData.Tutorial1Played);
        }
    }

    private static MatchManager StartFirstMatch()
    {
        FreshProcess.Reset();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), LastLog());
        Engine.RunFrames(2);
        Assert.Equal("Level", Game.ScreenMgr.CurrentScreenID);
        return Object.FindObjectOfType<MatchManager>();
    }

    /// <summary>Waits for play, puts the ball in the goal's mouth and waits for the next kick-off.</summary>
    private static void PutBallIn(MatchManager match, Assets.Scripts.Objects.Branka.BrankaController goal)
    {
        Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Playing, 5f);
        MoveIntoMouth(match.BallController.gameObject, goal);
        Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Goal, 1f);
        Engine.RunUntil(() => match.CurrentState != MatchManager.MatchState.Goal, 5f);
    }

    private static void MoveIntoMouth(GameObject obj, Assets.Scripts.Objects.Branka.BrankaController goal)
    {
        var mouth = goal.GetComponentInChildren<ScoreTrigger>().GetComponent<BoxCollider2D>();
        obj.transform.position = (Vector2)goal.transform.position + mouth.offset;
        obj.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    private static string Text(string path)
    {
        return UiDriver.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    private static DorlaVia.Server.Playfab.PlayfabManager PlayfabManager()
    {
        return DorlaVia.Server.Playfab.PlayfabManager.Instance;
    }
}
