/*
 * Shows a player's profile in a window. The caller passes a string dictionary holding the PlayFab
 * ID, name, country and an optional ShowType. PrepareToOpenWindow must run before ShowWindow,
 * because LoadProfile reads the dictionary it stores. ShowWindow wires the buttons, raises the
 * loading popup and calls LoadProfile, which validates the setup and asks PlayfabManager for the
 * player's read-only stats. SetPlayerROStats runs as the callback: it fills every label, the flag,
 * league icon, avatar, power and clan fields from the returned JSON, then swaps the loading popup
 * for the stats and player panels. On the local player's own profile the window also tracks name
 * updates and may push the change-name window.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Character;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class PlayerProfileWindowController : WindowControllerExtended
    {
        /// <summary>
        /// Set from the optional "ShowType" entry of the setup dictionary; ShowFromClan keeps the
        /// show-clan button hidden even when the player has a clan.
        /// </summary>
        public enum ShowType
        {
            Normal,
            ShowFromClan
        }

        public Button CloseButton;
        public Button ChangeNameButton;
        public Button ShowClanButton;
        [SerializeField]
        private TextMeshProUGUI _playerName;
        [SerializeField]
        private TextMeshProUGUI _league;

        [SerializeField]
        private TextMeshProUGUI _crowns;

        [SerializeField]
        private TextMeshProUGUI _matches;

        [SerializeField]
        private TextMeshProUGUI _wins;

        [SerializeField]
        private TextMeshProUGUI _looses;

        [SerializeField]
        private TextMeshProUGUI _players;

        [SerializeField]
        private TextMeshProUGUI _xp;

        [SerializeField]
        private TextMeshProUGUI _level;

        [SerializeField]
        private Image _progress;

        [SerializeField]
        private Image _leagueImage;

        [SerializeField]
        private Image _flag;

        [SerializeField]
        private TextMeshProUGUI _flagText;

        [SerializeField]
        private TextMeshProUGUI _clanName;
        [SerializeField]
        private BadgeShow _badge;

        /// <summary>
        /// Copied from the setup dictionary in LoadProfile and compared against the local PlayfabId
        /// to decide whether this is the player's own profile.
        /// </summary>
        private string _playfabID;
        private string _playerN;
        private string _playerCountry;
        /// <summary>
        /// Reset to empty on every stats load and filled from the Clan object. An empty value keeps
        /// the show-clan button hidden; otherwise OnShowClanClicked passes it to the other-clan
        /// window.
        /// </summary>
        private string _clanID;

        private bool _bIsOwnProfile;

        public PlayerAvatarController Avatar;
        public TextMeshProUGUI PowerDisplay;
        public GameObject LoadingPopUp;
        public GameObject Stats;
        public GameObject Player;

        /// <summary>
        /// Starts as Normal, the first enum value; only LoadProfile changes it.
        /// </summary>
        private ShowType showType;

        /// <summary>
        /// Stored by PrepareToOpenWindow. LoadProfile indexes "ID", "Name" and "Country" directly
        /// and reads "ShowType" only if present.
        /// </summary>
        private Dictionary<string, string> _windowSetup;

        public TextMeshProUGUI PlayerName
        {
            get { return _playerName; }
            set { _playerName = value; }
        }

        public TextMeshProUGUI League
        {
            get { return _league; }
            set { _league = value; }
        }

        public TextMeshProUGUI Crowns
        {
            get { return _crowns; }
            set { _crowns = value; }
        }

        public TextMeshProUGUI Matches
        {
            get { return _matches; }
            set { _matches = value; }
        }

        public TextMeshProUGUI Wins
        {
            get { return _wins; }
            set { _wins = value; }
        }

        public TextMeshProUGUI Looses
        {
            get { return _looses; }
            set { _looses = value; }
        }

        public TextMeshProUGUI Players
        {
            get { return _players; }
            set { _players = value; }
        }

        public TextMeshProUGUI XP
        {
            get { return _xp; }
            set { _xp = value; }
        }

        public TextMeshProUGUI Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public Image Progress
        {
            get { return _progress; }
            set { _progress = value; }
        }

        public Image LeagueImage
        {
            get { return _leagueImage; }
            set { _leagueImage = value; }
        }

        public Image Flag
        {
            get { return _flag; }
            set { _flag = value; }
        }

        public TextMeshProUGUI FlagText
        {
            get { return _flagText; }
            set { _flagText = value; }
        }

        /// <summary>
        /// Listeners added here are removed in HideWindow, so each show/hide pair leaves every
        /// button with a single handler.
        /// </summary>
        protected internal override void ShowWindow()
        {
            base.ShowWindow();

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OncloseClick);
            }

            if (ChangeNameButton != null)
            {
                ChangeNameButton.onClick.AddListener(OnChangeNameClicked);
            }

            if (ShowClanButton != null)
            {
                ShowClanButton.onClick.AddListener(OnShowClanClicked);
            }

            // The popup stays up until SetPlayerROStats finishes filling the window.
            LoadingPopUp.SetActive(true);
            LoadProfile();
        }

        protected internal override void HideWindow()
        {
            base.HideWindow();

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OncloseClick);
            }

            if (ChangeNameButton != null)
            {
                ChangeNameButton.onClick.RemoveListener(OnChangeNameClicked);
            }

            if (ShowClanButton != null)
            {
                ShowClanButton.onClick.RemoveListener(OnShowClanClicked);
            }
        }

        /// <summary>
        /// On the player's own profile this subscribes to player-info updates, so the name label
        /// refreshes after a rename. That subscription is dropped in OncloseClick, not in
        /// HideWindow. Other players' profiles never show the change-name button.
        /// </summary>
        protected internal override void OnWindowReady()
        {
            base.OnWindowReady();

            if (_playfabID.Equals(PlayfabManager.Instance.PlayfabId))
            {
                PlayfabManager.Instance.SignalOnPlayerInfoLoaded.AddListener(OnPlayerNameChanged);

                // The prompt applies only after more than three multiplayer wins while no name has
                // been entered. For example, with 4 wins and 0 or 1 skips the change-name window
                // opens by itself; with 2 or more skips only the button is made visible.
                if (GlobalData.StatsData.MatchesWonMultiplayer > 3 && !PlayfabManager.Instance.bNameEntered)
                {
                    if (GlobalData.ApplicationData.ChangeNameSkippedTimes < 2)
                    {
                        OpenChangeNameWindow();
                    }
                    else
                    {
                        UpdateChangeNameButtonVisibility();
                    }
                }
            }
            else
            {
                ChangeNameButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads the identity fields from the setup and requests the stats. If ID, name or country
        /// is null, the window closes without loading anything.
        /// </summary>
        void LoadProfile()
        {
            _playfabID = _windowSetup["ID"];
            _bIsOwnProfile = (_playfabID == PlayfabManager.Instance.PlayfabId);

            _playerN = _windowSetup["Name"];
            _playerCountry = _windowSetup["Country"];

            if (_playfabID == null || _playerN == null || _playerCountry == null)
            {
                CloseWindow();
                return;
            }

            if (_windowSetup.ContainsKey("ShowType"))
            {
                // Any ShowType value other than "ShowFromClan" leaves showType unchanged.
                switch (_windowSetup["ShowType"])
                {
                    case "ShowFromClan":
                        showType = ShowType.ShowFromClan;
                        break;
                    default:
                        break;
                }
            }

            GetValues();
        }

        protected internal override void PrepareToOpenWindow(object content)
        {
            _windowSetup = (Dictionary<string, string>)content;
        }

        /// <summary>
        /// Regaining focus, for example when the change-name window closes, re-checks whether the
        /// change-name button should still show.
        /// </summary>
        protected internal override void OnWindowFocusChange(bool hasFocus)
        {
            base.OnWindowFocusChange(hasFocus);

            if (hasFocus)
            {
                UpdateChangeNameButtonVisibility();
            }
        }

        void UpdateChangeNameButtonVisibility()
        {
            // Visible only on the player's own profile while no name has been entered yet.
            ChangeNameButton.gameObject.SetActive(_bIsOwnProfile && !PlayfabManager.Instance.bNameEntered);
        }

        void OpenChangeNameWindow()
        {
            WindowManager.Instance.OpenWindowOnRoot(WindowID.ChangeName, null);
        }

        void OncloseClick()
        {
            PlayfabManager.Instance.SignalOnPlayerInfoLoaded.RemoveListener(OnPlayerNameChanged);
            CloseWindow();
        }

        void OnShowClanClicked()
        {
            WindowManager.Instance.OpenWindowOnRoot(WindowID.OtherClan, _clanID);
        }

        void OnChangeNameClicked()
        {
            OpenChangeNameWindow();
        }

        /// <summary>
        /// The request is asynchronous; SetPlayerROStats receives the cloud script result as its
        /// callback.
        /// </summary>
        void GetValues()
        {
            PlayfabManager.Instance.LoadPlayerROStats(_playfabID, SetPlayerROStats);
        }

        /// <summary>
        /// Fired by PlayfabManager's player-info signal. Shows the local player's current name and
        /// hides the button once a name exists.
        /// </summary>
        void OnPlayerNameChanged()
        {
            PlayerName.text = PlayfabManager.Instance.PlayerName;

            UpdateChangeNameButtonVisibility();
        }

        /// <summary>
        /// XP, the crown entries and Clan are optional in the JSON. MatchesWon, MatchesPlayed,
        /// CardsUnlocked, PlayerPoints and Character are read without a check. A null result logs
        /// and returns, leaving the loading popup visible.
        /// </summary>
        public void SetPlayerROStats(ExecuteCloudScriptResult result)
        {
            var jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
            if (jsonResult == null)
            {
                Debug.LogError("Playfab: SetPlayerROStats() Function result returned null");
                return;
            }
            //load country flag
            Sprite sprite = Resources.Load<Sprite>("Flags/Flag_" + _playerCountry);
            // Without a matching sprite under Resources/Flags, the country code is written as text
            // instead.
            if (sprite != null)
            {
                Flag.sprite = sprite;
            }
            else
            {
                FlagText.text = _playerCountry;
            }

            //Load xp
            int playerXP = 0;
            if (jsonResult.ContainsKey("XP"))
            {
                playerXP = System.Convert.ToInt32(jsonResult["XP"]);
            }

            // Progress is measured within the current level. With level bounds 100 and 250 and 175
            // XP, levelXPSpan is 150, the label reads 75/150 and the bar fills to 0.5.
            int levelOfPlayer = PlayerProfile.GetLevelByXP(playerXP);
            int minXpAtLevel = PlayfabManager.Instance.Player.GetMinXPAtLevel(levelOfPlayer);
            int maxXPAtLevel = PlayfabManager.Instance.Player.GetMaxXPAtLevel(levelOfPlayer);
            int levelXPSpan = maxXPAtLevel - minXpAtLevel;
            float progress = (float)(playerXP - minXpAtLevel) / (float)levelXPSpan;

            Level.text = levelOfPlayer.ToString();
            XP.text = (playerXP - minXpAtLevel).ToString() + "/" + levelXPSpan.ToString();
            Progress.fillAmount = progress;

            int matchesWon = System.Convert.ToInt32(jsonResult["MatchesWon"]);
            int matchesPlayed = System.Convert.ToInt32(jsonResult["MatchesPlayed"]);
            Wins.text = matchesWon.ToString();
            Matches.text = matchesPlayed.ToString();
            // Losses are derived as played minus won, so every match that is not a win counts as a
            // loss.
            Looses.text = (matchesPlayed - matchesWon).ToString();

            int cardsUnlocked = System.Convert.ToInt32(jsonResult["CardsUnlocked"]);
            // The denominator is the number of character card definitions, so the label reads, for
            // example, 12/40.
            int cardsAll = ABaseCardDefinition<CharacterCardID, CharacterCardDefinition>.Definitions.Length;
            Players.text = cardsUnlocked.ToString() + "/" + cardsAll;

            int playerPoints = System.Convert.ToInt32(jsonResult["PlayerPoints"]);
            // The league comes from crown points. The icon lookup below uses leagueIndex - 1, so
            // GetSeason is indexed one lower than the displayed league number.
            int leagueIndex = MultiplayerLeaguesManager.Instance.GetUserLastUnlockedSeason(playerPoints);

            League.text = "League " + leagueIndex.ToString();
            Crowns.text = playerPoints.ToString();

            PlayerName.text = _playerN;

            //Load crowns data
            int crownDaily  = 0;
            int crownWeekly = 0;
            int crownMonthly = 0;

            if (jsonResult.ContainsKey("CrownDaily"))
            {
                crownDaily = System.Convert.ToInt32(jsonResult["CrownDaily"]);
            }

            if (jsonResult.ContainsKey("CrownWeekly"))
            {
                crownWeekly = System.Convert.ToInt32(jsonResult["CrownWeekly"]);
            }

            if (jsonResult.ContainsKey("CrownMonthly"))
            {
                crownMonthly = System.Convert.ToInt32(jsonResult["CrownMonthly"]);
            }

            MultiplayerLeague leagueIcon = (MultiplayerLeague)MultiplayerLeaguesManager.Instance.GetSeason(leagueIndex - 1);
            // A null season leaves the league image unchanged.
            if (leagueIcon != null)
            {
                LeagueImage.sprite = leagueIcon.LeagueImage;
            }

            // Character arrives as a JSON string and is deserialized once; the result drives both
            // the avatar and the power value.
            CharacterSettingsWithLvls character = PlayFab.Json.JsonWrapper.DeserializeObject<CharacterSettingsWithLvls>(System.Convert.ToString(jsonResult["Character"]));

            if (Avatar != null)
            {
                Avatar.SetPlayer(character);
            }

            if (PowerDisplay != null)
            {
                PowerDisplay.SetText(character.GetPower().ToString());
            }
            // Clan fields start empty with flag index -1. A missing, null or empty Clan object
            // therefore gives an empty clan name, the -1 badge and no clan button.
            var clanName = string.Empty;
            var clanFlagIndex = -1;
            _clanID = string.Empty;

            if (jsonResult.ContainsKey("Clan") && jsonResult["Clan"] != null)
            {
                var clanData = (PlayFab.Json.JsonObject)jsonResult["Clan"];
                if (clanData != null && clanData.Count > 0)
                {
                    clanName = (string)clanData["Name"];
                    clanFlagIndex = System.Convert.ToInt32(clanData["Flag"]);
                    _clanID = (string)clanData["ID"];
                }
            }

            if (ShowClanButton)
            {
                ShowClanButton.gameObject.SetActive((_clanID != string.Empty) && showType != ShowType.ShowFromClan);
            }
            if (_badge)
            {
                _badge.SetupFlagFromHash(clanFlagIndex);
            }

            if (_clanName)
                _clanName.text = clanName;

            // Panels are revealed only after every field is filled, replacing the popup raised in
            // ShowWindow.
            LoadingPopUp.SetActive(false);
            Stats.SetActive(true);
            Player.SetActive(true);
        }
    }
}
