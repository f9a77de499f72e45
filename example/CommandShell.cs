using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Server.Playfab;
using DorlaVia.Social.Screenshots;
using DorlaVia.View.Window;
using Stubs.Engine;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The typed commands of the start: the user's hands on the running game (frames and time, taps,
    /// typing, held input, app pause, network) and its eyes (the scene as text, the game's state).
    /// Each command prints what it did.
    /// </summary>
    public sealed class CommandShell
    {
        private readonly TextWriter _out;

        public CommandShell(TextWriter output)
        {
            _out = output;
        }

        private bool _quitCommand;

        /// <summary>True once the quit command ran or the app quit by itself (e.g. a quit button).</summary>
        public bool HasQuit
        {
            get { return _quitCommand || Engine.HasQuit; }
        }

        public const string Help =
@"commands (one per line; '#' starts a comment):
  frames N                 run N frames (1/30 s each)
  seconds S                run frames for S seconds of game time
  click NAME|PATH          tap the active object with this name or path (A/B/C), then run one frame
  type NAME|PATH TEXT      type TEXT into the input field on (or below) that object, then run one frame
  submit NAME|PATH TEXT    type TEXT and press return, then run one frame
  axis NAME VALUE          hold an input axis (e.g. Horizontal -1..1) until changed
  button NAME down|up      hold or release an input button (e.g. Fire1)
  key KEYCODE down|up      hold or release a key (e.g. Space)
  touch NAME|PATH down|up  hold or lift a finger on an object (the match's touch buttons)
  show [full] [NAME|PATH]  print the scene as text (full: also empty objects and images)
  status                   print the screen, open windows, loading, login, the app-open counter and the settings
  notifications [click ID] list the local notifications the stand-in holds / tap the one with this id
  screenshot               share a screenshot (Resources/Screenshots/Share) through the game's screenshot manager
  log [N]                  print the last N engine log lines (default 20)
  pause | resume           send the app to the background / bring it back
  network off|on           make the network (and the stand-in server) unreachable / reachable
  quit                     end the app (OnApplicationQuit, objects destroyed) and stop
  help                     print this";

        /// <summary>Runs one command line; returns false when it was not understood.</summary>
        public bool Run(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            _out.WriteLine("> " + line);
            if (Engine.HasQuit && !line.StartsWith("quit", StringComparison.OrdinalIgnoreCase))
            {
                _out.WriteLine("the app has quit");
                return false;
            }
            string[] parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0].ToLowerInvariant();
            string rest = line.Substring(parts[0].Length).Trim();
            try
            {
                switch (command)
                {
                    case "frames":
                        return RunFrames(parts);
                    case "seconds":
                        return RunSeconds(parts);
                    case "click":
                    case "tap":
                        return Click(rest);
                    case "type":
                        return Type(parts, false);
                    case "submit":
                        return Type(parts, true);
                    case "axis":
                        return Axis(parts);
                    case "button":
                        return Button(parts);
                    case "key":
                        return Key(parts);
                    case "touch":
                        return Touch(parts);
                    case "show":
                        return Show(parts);
                    case "status":
                        Status();
                        return true;
                    case "log":
                        return Log(parts);
                    case "notifications":
                        return Notifications(parts);
                    case "screenshot":
                        return Screenshot();
                    case "pause":
                        Engine.Pause(true);
                        _out.WriteLine("app paused (in the background)");
                        return true;
                    case "resume":
                        Engine.Pause(false);
                        Engine.Frame();
                        _out.WriteLine("app resumed");
                        return true;
                    case "network":
                        return NetworkCommand(parts);
                    case "quit":
                    case "exit":
                        if (!Engine.HasQuit)
                        {
                            Engine.Quit();
                        }
                        _quitCommand = true;
                        _out.WriteLine("quit");
                        return true;
                    case "help":
                    case "?":
                        _out.WriteLine(Help);
                        return true;
                    default:
                        _out.WriteLine("unknown command '" + parts[0] + "' (help lists the commands)");
                        return false;
                }
            }
            catch (FormatException)
            {
                _out.WriteLine("bad number in '" + line + "'");
                return false;
            }
        }

        private bool RunFrames(string[] parts)
        {
            int count = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
            Engine.RunFrames(count);
            _out.WriteLine("ran " + count + " frame(s); time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            return true;
        }

        private bool RunSeconds(string[] parts)
        {
            float seconds = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f;
            Engine.RunSeconds(seconds);
            _out.WriteLine("ran " + seconds.ToString(CultureInfo.InvariantCulture) + " s; time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            return true;
        }

        private bool Click(string target)
        {
            if (target.Length == 0)
            {
                _out.WriteLine("click needs an object name or path");
                return false;
            }
            _out.WriteLine(UiDriver.Click(target));
            Engine.Frame();
            if (Engine.HasQuit)
            {
                _out.WriteLine("the app quit");
            }
            return true;
        }

        private bool Type(string[] parts, bool submit)
        {
            if (parts.Length < 2)
            {
                _out.WriteLine(parts[0] + " needs an object name or path and a text");
                return false;
            }
            string text = string.Join(" ", parts.Skip(2));
            _out.WriteLine(UiDriver.Type(parts[1], text, submit));
            Engine.Frame();
            return true;
        }

        private bool Axis(string[] parts)
        {
            if (parts.Length < 3)
            {
                _out.WriteLine("axis needs a name and a value");
                return false;
            }
            float value = float.Parse(parts[2], CultureInfo.InvariantCulture);
            InputState.SetAxis(parts[1], value);
            _out.WriteLine("axis " + parts[1] + " = " + Mathf.Clamp(value, -1f, 1f).ToString(CultureInfo.InvariantCulture));
            return true;
        }

        private bool Button(string[] parts)
        {
            bool? held = parts.Length > 2 ? Held(parts[2]) : null;
            if (held == null)
            {
                _out.WriteLine("button needs a name and down|up");
                return false;
            }
            InputState.SetButton(parts[1], held.Value);
            _out.WriteLine("button " + parts[1] + (held.Value ? " held" : " released"));
            return true;
        }

        private bool Touch(string[] parts)
        {
            bool? down = parts.Length > 2 ? Held(parts[2]) : null;
            if (down == null)
            {
                _out.WriteLine("touch needs a name or path and down|up");
                return false;
            }
            _out.WriteLine(UiDriver.Touch(parts[1], down.Value));
            return true;
        }

        private bool Key(string[] parts)
        {
            bool? held = parts.Length > 2 ? Held(parts[2]) : null;
            KeyCode key;
            if (held == null || !Enum.TryParse(parts[1], true, out key))
            {
                _out.WriteLine("key needs a key code (e.g. Space, A, Escape) and down|up");
                return false;
            }
            InputState.SetKey(key, held.Value);
            _out.WriteLine("key " + key + (held.Value ? " held" : " released"));
            return true;
        }

        private static bool? Held(string word)
        {
            switch (word.ToLowerInvariant())
            {
                case "down":
                case "hold":
                case "on":
                    return true;
                case "up":
                case "release":
                case "off":
                    return false;
                default:
                    return null;
            }
        }

        private bool Show(string[] parts)
        {
            bool full = parts.Length > 1 && parts[1].Equals("full", StringComparison.OrdinalIgnoreCase);
            string root = parts.Length > (full ? 2 : 1) ? parts[full ? 2 : 1] : null;
            _out.Write(SceneText.Render(!full, root));
            return true;
        }

        private bool Log(string[] parts)
        {
            int count = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 20;
            string[] history = EngineLog.History;
            foreach (string entry in history.Skip(Math.Max(0, history.Length - count)))
            {
                _out.WriteLine(entry);
            }
            return true;
        }

        /// <summary>The stand-in's scheduled local notifications, soonest first; "click ID" delivers one as a
        /// tap on it.</summary>
        private bool Notifications(string[] parts)
        {
            if (parts.Length > 2 && parts[1].Equals("click", StringComparison.OrdinalIgnoreCase))
            {
                int id = int.Parse(parts[2], CultureInfo.InvariantCulture);
                bool clicked = Stubs.UTNotifications.NotificationSchedule.Click(id);
                Engine.Frame();
                _out.WriteLine(clicked ? "notification #" + id + " tapped" : "no notification #" + id);
                return clicked;
            }
            var all = Stubs.UTNotifications.NotificationSchedule.All;
            _out.WriteLine("scheduled notifications: " + (all.Count == 0 ? "(none)" : all.Count.ToString(CultureInfo.InvariantCulture)));
            foreach (var notification in all)
            {
                _out.WriteLine("  " + notification);
            }
            return true;
        }

        /// <summary>Shares a screenshot as a game's share button would (ScreenshotSharingManager.ShareScreenshot),
        /// runs frames until it has finished, and prints what was hidden and shown at the capture.</summary>
        private bool Screenshot()
        {
            var context = Resources.Load<ScreenshotContext>("Screenshots/Share");
            bool finished = false;
            string captured = null;
            Action<LogType, string> onLog = (type, message) =>
            {
                if (message.StartsWith("[NativeShare]", StringComparison.Ordinal))
                {
                    captured = Describe<HideInScreenshots>("hidden") + "; " + Describe<ShowOnlyInScreenshots>("shown");
                }
            };
            EngineLog.Logged += onLog;
            try
            {
                ScreenshotSharingManager.Instance.ShareScreenshot(context, () => finished = true);
                for (int i = 0; i < 30 * 10 && !finished; i++)
                {
                    Engine.Frame();
                }
            }
            finally
            {
                EngineLog.Logged -= onLog;
            }
            _out.WriteLine(captured != null ? "screenshot shared; at the capture: " + captured : "no screenshot was shared");
            _out.WriteLine("after it: " + Describe<HideInScreenshots>("hidden") + "; " + Describe<ShowOnlyInScreenshots>("shown"));
            return captured != null;
        }

        /// <summary>The active objects carrying T, each with its canvas group's alpha.</summary>
        private static string Describe<T>(string label) where T : Component
        {
            var items = Object.FindObjectsOfType<T>().Select(c => c.name + " alpha " + c.GetComponent<CanvasGroup>().alpha.ToString(CultureInfo.InvariantCulture));
            return label + "-in-screenshot objects: " + string.Join(", ", items);
        }

        private bool NetworkCommand(string[] parts)
        {
            bool? on = parts.Length > 1 ? Held(parts[1]) : null;
            if (on == null)
            {
                _out.WriteLine("network is " + (Stubs.Engine.Network.Reachable ? "on" : "off") + " (network off|on)");
                return parts.Length == 1;
            }
            Stubs.Engine.Network.Reachable = on.Value;
            _out.WriteLine("network " + (on.Value ? "on: the server answers" : "off: no internet, the server is unreachable"));
            return true;
        }

        /// <summary>The game's state as its own classes hold it (read only).</summary>
        public void Status()
        {
            _out.WriteLine("time: " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, frame " + Time.frameCount
                + (Engine.Paused ? ", paused" : "") + ", network " + (Stubs.Engine.Network.Reachable ? "on" : "off"));

            PlayfabManager playfab = Object.FindObjectOfType<PlayfabManager>();
            if (playfab != null)
            {
                var flags = new List<string>();
                AddFlag(flags, "inventory", PlayfabManager.bInventoryLoaded);
                AddFlag(flags, "card data", PlayfabManager.bCardDataLoaded);
                AddFlag(flags, "read-only data", PlayfabManager.bUserRODLoaded);
                AddFlag(flags, "prices", PlayfabManager.bPricesLoaded);
                AddFlag(flags, "profile", PlayfabManager.bPlayerProfileLoaded);
                AddFlag(flags, "statistics", PlayfabManager.bPlayerStatisticsLoaded);
                AddFlag(flags, "opponent", PlayfabManager.bOpponentLoaded);
                AddFlag(flags, "version", PlayfabManager.bVersionCheckOk);
                int loaded = flags.Count(f => f.EndsWith("+"));
                _out.WriteLine("loading: " + (playfab.IsLoading ? "in progress" : "done") + ", " + loaded + "/8 [" + string.Join(", ", flags) + "]");
                _out.WriteLine("login: " + (playfab.IsLoggedIn ? "logged in as " + playfab.PlayfabId + " (" + playfab.PlayerName + ", " + playfab.PlayerCountry + ")" : "not logged in"));
            }
            _out.WriteLine("app opens: " + GlobalData.ApplicationData.AppOpenCount
                + "; multiplayer matches played " + GlobalData.StatsData.MatchesPlayedMultiplayer + ", won " + GlobalData.StatsData.MatchesWonMultiplayer);
            var selected = GlobalData.CampaignGlobalData.SelectedCharacter;
            _out.WriteLine("cards: " + ABaseCard<CharacterCardID, CharacterCardDefinition, CharacterCardData, CharacterCard>.GetNumOfOwnedCards()
                + " character card(s) owned; selected " + (selected != null ? selected.CardID.ToString() : "none"));
            _out.WriteLine("settings: sound " + (GlobalData.ApplicationData.SoundEnabled ? "on" : "off")
                + " (SoundManager " + (Stubs.SoundManagerPro.SoundState.SFXMuted ? "muted" : "playing") + "), music "
                + (GlobalData.ApplicationData.MusicEnabled ? "on" : "off") + " (" + (Stubs.SoundManagerPro.SoundState.MusicMuted ? "muted" : "playing")
                + "), language " + I2.Loc.LocalizationManager.CurrentLanguage + ", controls " + GlobalData.ApplicationData.ControlType
                + ", daily reward notifications " + (GlobalData.ApplicationData.DailyRewNotifEnabled ? "on" : "off"));
            _out.WriteLine("screen: " + (Game.ScreenMgr != null && Game.ScreenMgr.CurrentScreenID != null ? Game.ScreenMgr.CurrentScreenID : "(none)"));

            WindowManager windows = Object.FindObjectOfType<WindowManager>();
            if (windows != null)
            {
                var open = windows.OpenedWindows.Select(w => (w.WindowDefinition != null ? w.WindowDefinition.ID : "?") + " (" + w.State + (w.HasFocus ? ", focus" : "") + ")");
                _out.WriteLine("windows: " + (windows.OpenedWindows.Count == 0 ? "(none)" : string.Join(", ", open)));
            }
        }

        private static void AddFlag(List<string> flags, string name, bool value)
        {
            flags.Add(name + (value ? " +" : " -"));
        }
    }
}
