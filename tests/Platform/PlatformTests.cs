using static SurrenderedStart;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.LevelScreen;
using DorlaVia.Server.Playfab;
using DorlaVia.Social.Screenshots;
using DorlaVia.View.Window;
using Example;
using PlayFab;
using PlayFab.ClientModels;
using Stubs.Engine;
using Stubs.Packages;
using Stubs.PlayFab;
using Stubs.SoundManagerPro;
using Stubs.UTNotifications;
using UnityEngine;
using Xunit;

/// <summary>
/// The platform services as a player reaches them: the settings windows (sound, music, language,
/// controls, credits, notifications, Facebook), the local notifications on pause, analytics in the
/// log and screenshot sharing; each through the launch scene the example loads.
/// </summary>
[Collection("Engine")]
public class PlatformTests
{
    [Fact]
    public void SoundAndMusicTurnedOffInTheSettingsWindowAreMutedAndStayOffAfterARestart()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            OpenSettings();
            Click("GlobalSettings/Sound");
            Click("GlobalSettings/Music");

            Assert.True(SoundState.SFXMuted);
            Assert.True(SoundState.MusicMuted);
            Assert.Equal("SoundOff", UiDriver.Find("GlobalSettings/Sound/State").GetComponent<UnityEngine.UI.Image>().sprite.name);

            Restart();
            Assert.False(GlobalData.ApplicationData.SoundEnabled);
            Assert.False(GlobalData.ApplicationData.MusicEnabled);
            Assert.True(SoundState.SFXMuted);
            Assert.True(SoundState.MusicMuted);
        }
    }

    [Fact]
    public void LanguagesControlsAndCreditsOpenFromTheSettingsWindowAndTheChoicesAreKeptAfterARestart()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            OpenSettings();
            Click("GlobalSettings/Credits");
            Assert.True(IsOpen(WindowID.Credits));
            Assert.Equal(Application.version, UiDriver.Find("Credits/Version").GetComponent<UnityEngine.UI.Text>().text);
            Click("Credits/Close");
            Assert.False(IsOpen(WindowID.Credits));

            Click("GlobalSettings/Language");
            Click("Languages/German");
            Assert.False(IsOpen(WindowID.Languages));
            Click("GlobalSettings/Controls");
            Click("Controls/ctrl_2");
            Assert.False(IsOpen(WindowID.Controls));

            Restart();
            Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
            Assert.Equal("ctrl_2", GlobalData.ApplicationData.ControlType);
            // The returning player's match lays its touch buttons out by the chosen preset.
            var controls = Object.FindObjectOfType<LevelTouchControls>();
            var preset = controls.Presets.Single(p => p.ID == "ctrl_2");
            Assert.Equal(preset.JumpPosition, controls.JumpButton.GetComponent<RectTransform>().anchoredPosition);
        }
    }

    [Fact]
    public void OnPauseTheDailyRewardReminderIsScheduledAndCancelledOnResumeAndItsToggleStopsIt()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            // The game-start preset is scheduled when the notifications start.
            Assert.Contains(NotificationSchedule.All, n => n.Id == 4 && n.IntervalSeconds > 0);

            Engine.Pause(true);
            Assert.Contains(NotificationSchedule.All, n => n.Id == 1 && n.Title == "Notifications/DailyRewardTitle");
            Engine.Pause(false);
            Assert.DoesNotContain(NotificationSchedule.All, n => n.Id == 1);

            OpenSettings();
            Click("GlobalSettings/DailyRewardNotifications");
            Assert.False(GlobalData.ApplicationData.DailyRewNotifEnabled);
            Engine.Pause(true);
            Assert.DoesNotContain(NotificationSchedule.All, n => n.Id == 1);
        }
    }

    [Fact]
    public void LinkingFacebookFromTheSettingsWindowAsksForALogInWhichIsCancelledSoNothingIsLinked()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            OpenSettings();
            Click("GlobalSettings/Facebook");
            Click("PlayfabLinkFacebook/Link");
            Engine.RunFrames(3);

            Assert.Contains(EngineLog.History, line => line.Contains("[Facebook] Log-in asked for") && line.Contains("cancelled"));
            Assert.Equal("Facebook/NotLoggedIn", UiDriver.Find("PlayfabLinkFacebook/LinkStatus").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Null(PlayFabServer.State.Players[PlayfabManager.Instance.PlayfabId].FacebookId);
        }
    }

    [Fact]
    public void AnalyticsWriteTheScreensShownAndTheMatchToTheLog()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();

            string[] log = EngineLog.History;
            Assert.Contains(log, line => line.Contains("[Firebase] event: used_cards {name=Barnetta}"));
            Assert.Contains(log, line => line.Contains("[Firebase] screen: SettingsIngame (Menu)"));
            Assert.Contains(log, line => line.Contains("[Firebase] screen: AfterLevel (Gameplay)"));
            Assert.Contains(log, line => line.Contains("[Firebase] screen: Main (Menu)"));
            Assert.Contains(log, line => line.Contains("[Infinario] track session_start"));
        }
    }

    [Fact]
    public void AScreenshotIsCapturedWithTheHiddenObjectsHiddenAndHandedToTheShareSheet()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            var context = Resources.Load<ScreenshotContext>("Screenshots/Share");
            var atShare = new Dictionary<string, float>();
            System.Action<LogType, string> onLog = (type, message) =>
            {
                if (message.StartsWith("[NativeShare]"))
                {
                    foreach (var hidden in Object.FindObjectsOfType<HideInScreenshots>())
                    {
                        atShare[hidden.name] = hidden.GetComponent<CanvasGroup>().alpha;
                    }
                    atShare["ScreenshotLogo"] = Alpha("ScreenshotLogo");
                }
            };
            bool finished = false;
            EngineLog.Logged += onLog;
            ScreenshotSharingManager.Instance.ShareScreenshot(context, () => finished = true);
            Assert.True(Engine.RunUntil(() => finished, 10f));
            EngineLog.Logged -= onLog;

            Assert.Equal(0f, atShare["Top"]);
            Assert.Equal(0f, atShare["NavigationBar"]);
            Assert.Equal(1f, atShare["ScreenshotLogo"]);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot.jpg")));
            Assert.Contains(EngineLog.History, line => line.Contains("[NativeShare] share \"Share/ChooserMessage\"") && line.Contains("screenshot.jpg"));
            // After the share the screen looks as before.
            Assert.Equal(1f, Alpha("NavigationBar"));
            Assert.Equal(0f, Alpha("ScreenshotLogo"));
        }
    }

    [Fact]
    public void AfterLogInThePushTokenAndTheAdvertisingIdReachTheServerAndClientErrorsAreSentAsEvents()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            PlayerRecord player = PlayFabServer.State.Players[PlayfabManager.Instance.PlayfabId];
            Assert.Equal("push-" + SystemInfo.deviceUniqueIdentifier, player.PushToken);
            Assert.Equal("aaid-" + SystemInfo.deviceUniqueIdentifier, player.CustomId);
            Assert.Equal(1, PlayerPrefs.GetInt("AAID_reg_done", 0));

            Debug.LogError("something broke");
            Engine.RunFrames(2);
            Assert.Contains(ClientService.Events, e => e.EventName == "ClientError" && e.Body["message"].Equals("something broke"));
        }
    }

    [Fact]
    public void ATappedNotificationWithATrackingIdIsLoggedOnce()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Assert.True(NotificationSchedule.Click(4));
            Engine.RunFrames(1);
            Assert.Contains(EngineLog.History, line => line.Contains("[Firebase] event: notification_clicked") && line.Contains("come_back"));
            Assert.Null(Object.FindObjectOfType<Assets.Scripts.Mobile.Notifications.NotificationClickedTracker>());
        }
    }

    [Fact]
    public void TheChestReminderIsScheduledOnPauseForAChestWaitingInASlotWhileChestRemindersAreOn()
    {
        using (new TestWorld())
        {
            StartOnMainScreen();
            Engine.Pause(true);
            Assert.DoesNotContain(NotificationSchedule.All, n => n.Id == 2);
            Engine.Pause(false);

            GlobalData.TruhlyData.Truhla1.ChestID = Assets.Scripts.Objects.Chests.ChestID.Wooden;
            Engine.Pause(true);
            Assert.Contains(NotificationSchedule.All, n => n.Id == 2 && n.Title == "Notifications/NoChestOpeningTitle");
            Engine.Pause(false);

            GlobalData.ApplicationData.ChestOpeningNotifEnabled = false;
            Engine.Pause(true);
            Assert.DoesNotContain(NotificationSchedule.All, n => n.Id == 2);
        }
    }

    private static float Alpha(string path)
    {
        return UiDriver.Find(path).GetComponent<CanvasGroup>().alpha;
    }

    /// <summary>The app stops and starts again on the same data folder (a new process).</summary>
    private static void Restart()
    {
        PlayFabServer.EndSession();
        Engine.Reset();
        PackageStandIns.Reset();
        FreshProcess.Reset();
        var launcher = new Launcher();
        launcher.Start();
        Assert.True(Engine.RunUntil(() => launcher.FirstScreenLoaded, 10f), LastLog());
        Engine.RunFrames(2);
    }

    private static void OpenSettings()
    {
        Click("Main/Settings");
        Assert.True(IsOpen(WindowID.GlobalSettings), LastLog());
    }
}
