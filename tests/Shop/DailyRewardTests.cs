using static SurrenderedStart;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using DorlaVia.View.Window;
using Stubs.Engine;
using Stubs.PlayFab;
using Xunit;

/// <summary>
/// The daily reward from the main screen's notification button. A day passing is stood for by the code's own timer
/// (TimerController.ExpireTimer) and by the server's DailyRew timer set to the past: the example's seconds do not move
/// the clock the game and the server read. A returning player whose reward is due at login finds its window open.
/// </summary>
[Collection("Engine")]
public class DailyRewardTests
{
    [Fact]
    public void WhenTheDayIsDueTheButtonAlertsAndTheFirstDayIsClaimedOnClientAndServer()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Assert.NotNull(UiDriver.Find("Main/DailyReward/Timer"));
            Assert.Null(UiDriver.Find("Main/DailyReward/Alert"));

            long past = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
            Accounts.SetReadOnlyData(Accounts.Current(), "DailyRew", "{\"ActualReward\":0,\"Timer\":" + past + ",\"AllTimeIndex\":0}");
            Game.DailyRewardsMgr.DailyTimer.ExpireTimer();
            Engine.RunFrames(2);
            Assert.NotNull(UiDriver.Find("Main/DailyReward/Alert"));

            Click("Main/DailyReward");
            Assert.True(SurrenderedStart.IsOpen(WindowID.DailyRewards));
            Click("DailyRewards/Days/Day1");
            Engine.RunFrames(3);

            Assert.Equal(600, Currency.Instance.Coins);
            Assert.Equal(600, Accounts.Balance(Accounts.Current(), "CN"));
            Assert.False(Game.DailyRewardsMgr.Claimable);
            Assert.NotNull(UiDriver.Find("Main/DailyReward/Timer"));
        }
    }

    [Fact]
    public void ARewardDueAtLoginOpensTheWindowByItselfOnTheNextDay()
    {
        using (new TestWorld())
        {
            long past = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60;
            Accounts.SetReadOnlyData(ServerPlayers.ThisDevice("Keeper", 1, 0), "DailyRew", "{\"ActualReward\":1,\"Timer\":" + past + ",\"AllTimeIndex\":1}");
            PlayFabServer.Save();
            ServerPlayers.StartAtMainScreen();

            Assert.True(Game.DailyRewardsMgr.Claimable);
            Assert.True(SurrenderedStart.IsOpen(WindowID.DailyRewards), SurrenderedStart.LastLog());
            Assert.NotNull(UiDriver.Find("DailyRewards/Days/Day1/Claimed"));
            Assert.NotNull(UiDriver.Find("DailyRewards/Days/Day2/Claimable"));
        }
    }
}
