using static SurrenderedStart;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Example;
using PlayFab.ClientModels;
using Stubs.Engine;
using Stubs.PlayFab;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign as a returning player with four multiplayer wins reaches it: the navigation bar's campaign
/// button opens the season's page, a match node opens the before-match window, which spends energy and
/// starts the match on the Level screen; the result window gives stars and coins, the next match unlocks
/// and the star briefcase can be claimed.
/// </summary>
[Collection("Engine")]
public class CampaignTests
{
    [Fact]
    public void TheCampaignButtonOpensTheSeasonWithItsMatchesLocksAndStars()
    {
        using (new TestWorld())
        {
            OpenCampaign(StartReturningPlayer());

            Assert.Equal("Season 1", Text("Scroll/SeasonName"));
            Assert.True(MatchButton(1).enabled);
            Assert.False(MatchButton(2).enabled);
            Assert.False(MatchButton(3).enabled);
            Assert.Equal("Latest", Stadium(1));
            Assert.Equal("Locked", Stadium(2));
            Assert.Equal("StarOff", Star(1, 1));
            Assert.Equal("0", Text("Current/Stars/Unlocked"));
            Assert.Equal("9", Text("Current/Stars/Required"));
            Assert.Equal("0/3", Text("Briefcase/Progress"));
            Assert.Null(UiDriver.Find("Season1/Briefcase/Claim"));
        }
    }

    [Fact]
    public void ACampaignMatchSpendsEnergyGivesStarsAndCoinsAndUnlocksTheNextMatchKeptAfterARestart()
    {
        using (new TestWorld())
        {
            string account = StartReturningPlayer();
            OpenCampaign(account);
            long coins = Currency.Instance.GetCurrency(CurrencyID.Coins);

            UiDriver.Click("Season1/Match1");
            Assert.Equal("3", Text("BeforeCampaign/StartMatch/Energy"));
            UiDriver.Click("BeforeCampaign/StartMatch");
            Assert.Equal(2, Currency.Instance.GetCurrency(CurrencyID.Energy));
            Engine.RunFrames(3);
            Assert.Equal(2, PlayFabServer.State.Players[account].Currencies["EP"]);
            MatchManager match = WinMatch();
            var settings = (CampaignLevelSettings)match.Settings;
            Assert.Equal("_cmat1", settings.MatchID);
            Assert.Equal("Dzeko", settings.OpponentCard.CharacterSettings.CardID.ToString());
            // The campaign's end is logged as such, not as a league match's.
            Assert.Single(EngineLog.History, line => line.Contains("event: campaign_match_ended"));
            Assert.DoesNotContain(EngineLog.History, line => line.Contains("event: match_ended"));

            // The win and both of the season's star goals (wins too) give three stars; the chest reveals the coins.
            Assert.True(UiDriver.Find("AfterLevelCampaign/Stars/Star3").activeSelf);
            Assert.Equal("Level 1", Text("AfterLevelCampaign/Level"));
            UiDriver.Click("AfterLevelCampaign/Rewards/ChestButton");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevelCampaign/Next") != null, 20f), LastLog());
            Assert.Equal("30", Text("CurrencyReward(Clone)/Amount"));
            UiDriver.Click("AfterLevelCampaign/Next");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Campaign", 5f), LastLog());
            // The 30 coins count once, on the device and on the server.
            Assert.Equal(coins + 30, Currency.Instance.GetCurrency(CurrencyID.Coins));
            Assert.Equal(coins + 30, PlayFabServer.State.Players[account].Currencies["CN"]);

            Assert.Equal("Gold", Stadium(1));
            Assert.Equal("StarOn", Star(1, 3));
            Assert.True(MatchButton(2).enabled);
            Assert.Equal("Latest", Stadium(2));
            Assert.Equal("{\"s\":[{\"m\":[3]}]}", PlayFabServer.State.Players[account].ReadOnlyData["CampaignProgress"].Value);

            // Without the energy the next match is refused and the energy offer opens.
            UiDriver.Click("Season1/Match2");
            UiDriver.Click("BeforeCampaign/StartMatch");
            Engine.RunFrames(3);
            Assert.Equal("Campaign", Game.ScreenMgr.CurrentScreenID);
            Assert.True(IsOpen(WindowID.SingleOffer));
            Assert.Equal(2, Currency.Instance.GetCurrency(CurrencyID.Energy));

            // After a restart the stars and the unlocked match are there again.
            Restart();
            OpenCampaign(account);
            Assert.Equal("StarOn", Star(1, 3));
            Assert.True(MatchButton(2).enabled);
            Assert.False(MatchButton(3).enabled);
            Assert.Equal(coins + 30, Currency.Instance.GetCurrency(CurrencyID.Coins));
        }
    }

    [Fact]
    public void TheStarBriefcaseIsClaimedOnceEnoughStarsAreGatheredOnClientAndServer()
    {
        using (new TestWorld())
        {
            string account = StartReturningPlayer();
            OpenCampaign(account);
            long diamonds = Currency.Instance.GetCurrency(CurrencyID.Diamonds);

            // Too few stars: the briefcase pays nothing.
            UiDriver.Click("Season1/Briefcase");
            Assert.Equal(diamonds, Currency.Instance.GetCurrency(CurrencyID.Diamonds));

            SoccerCampaignsManager.Instance.GetSeasonMatch("_camp1", "_cmat1").SetNumberOfUnlockedStars(3);
            Engine.RunFrames(1);
            Assert.Equal("3/3", Text("Briefcase/Progress"));
            Assert.True(UiDriver.Find("Season1/Briefcase/Claim").activeSelf);

            UiDriver.Click("Season1/Briefcase");
            Engine.RunFrames(2);
            Assert.Equal(diamonds + 5, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
            Assert.Equal(diamonds + 5, PlayFabServer.State.Players[account].Currencies["DM"]);
            Assert.Null(UiDriver.Find("Season1/Briefcase"));
            Assert.True(SoccerCampaignsManager.Instance.GetSeason("_camp1").GetCampaignRewards()[0].IsClaimed());

            Restart();
            Assert.Equal(diamonds + 5, Currency.Instance.GetCurrency(CurrencyID.Diamonds));
        }
    }

    [Fact]
    public void AMatchUnlocksWithAStarInTheMatchBeforeItAndTheNextMatchIsTheNextUnlockedOne()
    {
        using (new TestWorld())
        {
            OpenCampaign(StartReturningPlayer());
            var campaign = SoccerCampaignsManager.Instance;
            string seasonID, matchID;

            Assert.True(campaign.GetSeasonMatch("_camp1", "_cmat2").IsLocked);
            campaign.GetNextMatch("_camp1", "_cmat1", out seasonID, out matchID);
            Assert.Equal("_cmat1", matchID);

            campaign.GetSeasonMatch("_camp1", "_cmat1").SetNumberOfUnlockedStars(1);
            Assert.True(campaign.GetSeasonMatch("_camp1", "_cmat2").IsUnlocked);
            Assert.True(campaign.GetSeasonMatch("_camp1", "_cmat3").IsLocked);
            campaign.GetNextMatch("_camp1", "_cmat1", out seasonID, out matchID);
            Assert.Equal("_cmat2", matchID);
            Assert.True(campaign.GetCurrentMatch(out seasonID, out matchID));
            Assert.Equal("_cmat2", matchID);
            Engine.RunFrames(1);
            Assert.True(MatchButton(2).enabled);
            Assert.Equal("Latest", Stadium(2));
            Assert.Equal("Bronze", Stadium(1));
        }
    }

    [Fact]
    public void AReplayWithoutMoreStarsKeepsTheStarsAndPaysAThirdOfTheCoins()
    {
        using (new TestWorld())
        {
            string account = StartReturningPlayer();
            OpenCampaign(account);
            SoccerCampaignsManager.Instance.GetSeasonMatch("_camp1", "_cmat1").SetNumberOfUnlockedStars(3);

            UiDriver.Click("Season1/Match1");
            UiDriver.Click("BeforeCampaign/StartMatch");
            Assert.Equal(3, ((CampaignLevelSettings)WinMatch().Settings).UnlockedStars);
            UiDriver.Click("AfterLevelCampaign/Rewards/ChestButton");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevelCampaign/Next") != null, 20f), LastLog());

            Assert.Equal("10", Text("CurrencyReward(Clone)/Amount"));
            Assert.Equal(3, SoccerCampaignsManager.Instance.GetSeasonMatch("_camp1", "_cmat1").GetNumberOfUnlockedStars());
        }
    }

    [Fact]
    public void TheServersStarCountOverwritesTheMatchsStarsWhicheverComesFirst()
    {
        using (new TestWorld())
        {
            StartReturningPlayer();
            var match = SoccerCampaignsManager.Instance.GetSeasonMatch("_camp1", "_cmat2");

            Assets.Scripts.Playfab.MatchStarsChecker.SetMatchStarsForCheck("_camp1", 1, 2);
            Assets.Scripts.Playfab.MatchStarsChecker.CheckMatchStars();
            Assert.Equal(2, match.GetNumberOfUnlockedStars());

            Assets.Scripts.Playfab.MatchStarsChecker.CheckMatchStars();
            Assets.Scripts.Playfab.MatchStarsChecker.SetMatchStarsForCheck("_camp1", 1, 1);
            Assert.Equal(1, match.GetNumberOfUnlockedStars());
        }
    }

    [Fact]
    public void TheCampaignLeaderboardRanksByCampaignStarsClosesAndAWonMatchRaisesTheOwnRow()
    {
        using (new TestWorld())
        {
            string account = StartReturningPlayer();
            Statistics.Set(ServerPlayers.Other("Rival", 0, "DE"), "CampaignTotalStars", 7);
            Statistics.Set(PlayFabServer.State.Players[account], "CampaignTotalStars", 3);
            string name = PlayFabServer.State.Players[account].DisplayName;
            Restart();
            OpenCampaign(account);

            UiDriver.Click("Campaign/Leaderboard");
            Assert.True(Engine.RunUntil(() => IsOpen(WindowID.LeaderboardCampaign) && UiDriver.FindAll("LeaderboardEntry(Clone)").Count == 2, 5f), LastLog());
            Assert.Equal(new[] { "1 Rival 7", "2 " + name + " 3" }, Rows());
            UiDriver.Click("LeaderboardCampaign/Close");
            Assert.False(IsOpen(WindowID.LeaderboardCampaign));

            UiDriver.Click("Season1/Match1");
            UiDriver.Click("BeforeCampaign/StartMatch");
            WinMatch();
            UiDriver.Click("AfterLevelCampaign/Rewards/ChestButton");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevelCampaign/Next") != null, 20f), LastLog());
            UiDriver.Click("AfterLevelCampaign/Next");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Campaign", 5f), LastLog());
            // The board loaded at the start counts as recent for a minute, as long as a played match lasts.
            Engine.RunSeconds(Assets.Scripts.Playfab.Data.Leaderboard.RecentSeconds);
            UiDriver.Click("Campaign/Leaderboard");
            Assert.True(Engine.RunUntil(() => Rows().Contains("2 " + name + " 6"), 5f), string.Join(", ", Rows()));
        }
    }

    [Fact]
    public void TheWholeCampaignWonOpensTheSecondDifficultyWhereAWinKeepsSixStarsAndWonAgainOpensTheThird()
    {
        using (new TestWorld())
        {
            string account = StartReturningPlayer();
            PlayFabServer.State.Players[account].ReadOnlyData["CampaignProgress"] = new UserDataRecord { Value = "{\"s\":[{\"m\":[3,3,3]}]}" };
            Restart();
            OpenCampaign(account);

            UiDriver.Click("Campaign/Difficulty/Next");
            Assert.Equal("2", Text("Campaign/Difficulty/Number"));
            Assert.True(UiDriver.Find("Campaign/Difficulty/ChallengeRibbon").activeSelf);
            UiDriver.Click("Season1/Match1");
            UiDriver.Click("BeforeCampaign/StartMatch");
            WinMatch();
            Engine.RunFrames(3);
            Assert.Equal("{\"s\":[{\"m\":[6,3,3]}]}", PlayFabServer.State.Players[account].ReadOnlyData["CampaignProgress"].Value);

            SoccerCampaignsManager.Instance.GetSeasonMatch("_camp1", "_cmat2").SetNumberOfUnlockedStars(6);
            SoccerCampaignsManager.Instance.GetSeasonMatch("_camp1", "_cmat3").SetNumberOfUnlockedStars(6);
            UiDriver.Click("AfterLevelCampaign/Rewards/ChestButton");
            Assert.True(Engine.RunUntil(() => UiDriver.Find("AfterLevelCampaign/Next") != null, 20f), LastLog());
            UiDriver.Click("AfterLevelCampaign/Next");
            Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Campaign", 5f), LastLog());
            UiDriver.Click("Campaign/Difficulty/Next");
            Assert.Equal("3", Text("Campaign/Difficulty/Number"));
        }
    }

    private static string[] Rows()
    {
        return UiDriver.FindAll("LeaderboardEntry(Clone)").Where(row => row.activeInHierarchy).Select(ServerPlayers.Row).ToArray();
    }

    /// <summary>The first start (the first match), then a returning player with four multiplayer wins.</summary>
    private static string StartReturningPlayer()
    {
        FreshProcess.Reset();
        var first = new Launcher();
        first.Start();
        Assert.True(Engine.RunUntil(() => first.FirstScreenLoaded, 10f), LastLog());
        string account = PlayfabManager.Instance.PlayfabId;
        PlayFabServer.State.Players[account].ReadOnlyData["Stats"] = new UserDataRecord { Value = "{\"MatchesPlayed\":4,\"MatchesWon\":4}" };
        Restart();
        return account;
    }

    private static void Restart()
    {
        PlayFabServer.Save();
        PlayFabServer.EndSession();
        Engine.Reset();
        FreshProcess.Reset();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), LastLog());
        Engine.RunFrames(5);
        Assert.Equal("Main", Game.ScreenMgr.CurrentScreenID);
    }

    private static void OpenCampaign(string account)
    {
        Assert.Equal(account, PlayfabManager.Instance.PlayfabId);
        UiDriver.Click("NavigationBar/Campaign");
        Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Campaign", 5f), LastLog());
        Engine.RunFrames(2);
    }

    /// <summary>The opponent stands still; the ball goes into its goal and the match is then out of time.</summary>
    private static MatchManager WinMatch()
    {
        Assert.True(Engine.RunUntil(() => Game.ScreenMgr.CurrentScreenID == "Level", 5f), LastLog());
        MatchManager match = Object.FindObjectOfType<MatchManager>();
        match.PlayerRightController.SoccerPlayerIntelligence.ThinkingEnabled = false;
        Assert.True(Engine.RunUntil(() => match.CurrentState == MatchManager.MatchState.Playing, 10f), LastLog());
        var goal = match.BrankaRight;
        var mouth = goal.GetComponentInChildren<ScoreTrigger>().GetComponent<BoxCollider2D>();
        match.BallController.transform.position = (Vector2)goal.transform.position + mouth.offset;
        match.BallController.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Assert.True(Engine.RunUntil(() => match.ScoreLeft == 1, 2f), LastLog());
        match.Settings.MatchTime = 0;
        Assert.True(Engine.RunUntil(() => IsOpen(WindowID.AfterLevelCampaign), 20f), LastLog());
        Assert.Equal(MatchManager.Result.Victory, match.GetResult());
        return match;
    }

    private static UnityEngine.UI.Button MatchButton(int match)
    {
        return UiDriver.Find("Season1/Match" + match).GetComponent<UnityEngine.UI.Button>();
    }

    private static string Stadium(int match)
    {
        return UiDriver.Find("Season1/Match" + match + "/Stadium").GetComponent<UnityEngine.UI.Image>().sprite.name;
    }

    private static string Star(int match, int star)
    {
        return UiDriver.Find("Season1/Match" + match + "/Star" + star).GetComponent<UnityEngine.UI.Image>().sprite.name;
    }

    private static string Text(string path)
    {
        GameObject obj = UiDriver.Find(path);
        var text = obj.GetComponent<UnityEngine.UI.Text>();
        return text != null ? text.text : obj.GetComponent<TMPro.TextMeshProUGUI>().text;
    }
}
