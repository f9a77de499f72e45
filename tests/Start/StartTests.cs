using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Example;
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

            Assert.True(Engine.RunUntil(() => first.FirstScreenLoaded, 10f), "loading did not finish");
            Assert.False(PlayfabManager.Instance.IsLoading);
            Assert.Equal(1f, PlayfabManager.Instance.LoadingProgress);
            Assert.True(PlayfabManager.Instance.IsLoggedIn);
            Assert.Equal(1, GlobalData.ApplicationData.AppOpenCount);
            string account = PlayfabManager.Instance.PlayfabId;

            // A win makes the next start a returning player's.
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            GlobalData.StatsDS.Save();

            Engine.Reset();
            FreshProcess.Reset();
            var second = new Launcher();
            second.Start();
            Assert.True(Engine.RunUntil(() => second.FirstScreenLoaded, 10f), "loading did not finish");
            Engine.RunFrames(5);

            Assert.Equal(account, PlayfabManager.Instance.PlayfabId);
            Assert.Equal(2, GlobalData.ApplicationData.AppOpenCount);
            Assert.Equal("Main", Game.ScreenMgr.CurrentScreenID);
            Assert.NotNull(UiDriver.Find("NavigationBar"));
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
            Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), "loading did not finish after Retry");
            Engine.RunFrames(2);

            Assert.True(PlayfabManager.Instance.IsLoggedIn);
            Assert.DoesNotContain(Game.WindowMgr.OpenedWindows, w => w.WindowDefinition.ID == WindowID.NetworkError);
        }
    }
}
