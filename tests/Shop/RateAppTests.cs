using static SurrenderedStart;
using System;
using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using DorlaVia.View.Window;
using Stubs.Engine;
using Xunit;

/// <summary>
/// The rate-app prompt, which the result window opens after a victory through RateAppUtils once twelve matches were
/// played (the count is set here: twelve matches are not played in a test), and the settings window's rate button.
/// </summary>
[Collection("Engine")]
public class RateAppTests
{
    [Fact]
    public void AfterTwelveMatchesThePromptOpensAndRatingGivesItsRewardOpensTheStoreAndTurnsItOff()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            GlobalData.StatsData.MatchesPlayedMultiplayer = 12;

            Assert.True(RateAppUtils.OpenWindowIfAppropriate());
            Engine.RunFrames(1);
            Click("RateApp/RateButton");

            Assert.Equal(25, Currency.Instance.Diamonds);
            Assert.True(GlobalData.ApplicationData.RateAppOff);
            Assert.False(SurrenderedStart.IsOpen(WindowID.RateApp));
            Assert.Contains(EngineLog.History, line => line.Contains("Application.OpenURL: market://details?id="));
            Assert.False(RateAppUtils.OpenWindowIfAppropriate());

            Click("Main/Settings");
            int urls = EngineLog.History.Count(line => line.Contains("Application.OpenURL"));
            Click("GlobalSettings/RateUs");
            Assert.Equal(urls + 1, EngineLog.History.Count(line => line.Contains("Application.OpenURL")));
        }
    }

    [Fact]
    public void ThePromptWaitsForTwelveMatchesAndAfterLaterForItsHoursBetweenDisplays()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Assert.False(RateAppUtils.OpenWindowIfAppropriate());

            GlobalData.StatsData.MatchesPlayedMultiplayer = 12;
            Assert.True(RateAppUtils.OpenWindowIfAppropriate());
            Engine.RunFrames(1);
            Click("RateApp/CloseButton");
            Assert.False(RateAppUtils.OpenWindowIfAppropriate());

            GlobalData.ApplicationData.RateAppLastShown = DateTime.UtcNow.Ticks - TimeSpan.FromHours(RateAppUtils.HoursBetweenDisplay).Ticks - 1;
            Assert.True(RateAppUtils.OpenWindowIfAppropriate());
        }
    }
}
