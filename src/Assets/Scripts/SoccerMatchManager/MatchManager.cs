using System.Collections;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.HUD;
using Assets.Scripts.Localization;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Branka;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Objects.Trajectory;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using static Assets.Scripts.Core.Game;

namespace Assets.Scripts.SoccerMatchManager
{
    /// <summary>
    /// Runs one match of the level screen: applies the level settings to the players, ball, goals
    /// and power-ups, kicks off, counts the goals that the goal triggers report, keeps the time
    /// against Settings.MatchTime and, at the end, sends the result to the server and opens the
    /// result window with itself as the context. The left player is the human, the right one the
    /// opponent: ScoreLeft is the left player's goals.
    /// </summary>
    public class MatchManager : MonoBehaviour
    {
        public enum MatchState
        {
            NotStarted,
            KickOff,
            Playing,
            Goal,
            Ended
        }

        public enum Result
        {
            Victory,
            Defeat,
            Draw
        }

        [Header("Match Objects")]
        public BallController BallController;
        public BallTrajectoryCalculator BallTrajectoryCalculator;
        public PlayerController PlayerLeftController;
        public PlayerController PlayerRightController;
        public BrankaController BrankaLeft;
        public BrankaController BrankaRight;

        /// <summary>
        /// The mouth of the left goal: a ball in it is the right player's goal.
        /// </summary>
        public ScoreTrigger ScoreTriggerLeft;
        public ScoreTrigger ScoreTriggerRight;
        public PowerUpManager PowerUpManager;
        public LevelTouchControls TouchControls;
        public TutorialLevelController TutorialLevelController;
        public CameraAnimator CameraAnimator;

        /// <summary>
        /// The brain of a human player (reads the input channel).
        /// </summary>
        public BaseSoccerBrain HumanBrain;

        [Header("HUD")]
        public ScoreDisplay ScoreDisplay;
        public TextMeshProUGUI TimeText;
        public FlagDisplayOpponent FlagDisplayOpponent;
        public MatchBonusLocalization BonusPopup;

        [Header("Timing")]
        public float KickOffDelay = 1f;
        public float AfterGoalDelay = 2f;
        public float ResultWindowDelay = 2f;

        public float FloorY { get; set; }
        public float FieldWidth { get; set; }

        /// <summary>
        /// The goals' height above the floor, from the settings' height ratio.
        /// </summary>
        public float BrankaHeight { get; private set; }

        public LevelBackgroundPreset LevelBackgroundPreset { get; set; }
        public LevelSettings Settings { get; private set; }

        public int ScoreLeft { get; private set; }
        public int ScoreRight { get; private set; }

        /// <summary>
        /// Seconds played (kick-offs and goal celebrations do not count).
        /// </summary>
        public float CurrentTime { get; private set; }

        public MatchState CurrentState { get; private set; }

        public bool IsTournament
        {
            get { return Settings != null && Settings.IsTournament; }
        }

        private PlayerController _lastPlayerKicked;
        public PlayerController LastPlayerKicked
        {
            get { return _lastPlayerKicked; }
            set
            {
                if (_lastPlayerKicked != value)
                {
                    _lastPlayerKicked = value;
                    OnLastPlayerKickedChanged.Dispatch();
                }
            }
        }

        public KickType LastKickedType { get; private set; }

        public int SaveBonusReceived { get; private set; }
        public int HitBonusReceived { get; private set; }

        public readonly Signal OnLastPlayerKickedChanged = new Signal();
        public readonly Signal<MatchState> SignalOnMatchStateChanged = new Signal<MatchState>();
        public readonly Signal SignalOnSettingsApplied = new Signal();
        public readonly Signal SignalOnKickOFf = new Signal();

        /// <summary>
        /// Dispatched with true when the (left) player scored.
        /// </summary>
        public readonly Signal<bool> SignalOnGoalScored = new Signal<bool>();

        /// <summary>
        /// Dispatched with true when the (left) player won.
        /// </summary>
        public readonly Signal<bool> SignalOnGameEnded = new Signal<bool>();

        private void OnEnable()
        {
            if (ScoreTriggerLeft != null)
            {
                ScoreTriggerLeft.OnTriggered += OnLeftGoalTriggered;
            }
            if (ScoreTriggerRight != null)
            {
                ScoreTriggerRight.OnTriggered += OnRightGoalTriggered;
            }
            PlayerLeftController.OnBallKicked += OnBallKicked;
            PlayerRightController.OnBallKicked += OnBallKicked;
        }

        private void OnDisable()
        {
            if (ScoreTriggerLeft != null)
            {
                ScoreTriggerLeft.OnTriggered -= OnLeftGoalTriggered;
            }
            if (ScoreTriggerRight != null)
            {
                ScoreTriggerRight.OnTriggered -= OnRightGoalTriggered;
            }
            PlayerLeftController.OnBallKicked -= OnBallKicked;
            PlayerRightController.OnBallKicked -= OnBallKicked;
        }

        /// <summary>
        /// Sets the match up from the settings: goals, players with their cards and brains, kick
        /// maths, power-ups, abilities and the HUD. Nothing moves until StartGame or StartTutorial.
        /// </summary>
        public void ApplySettings(LevelSettings settings)
        {
            Settings = settings;
            ScoreLeft = 0;
            ScoreRight = 0;
            CurrentTime = 0f;
            SaveBonusReceived = 0;
            HitBonusReceived = 0;
            _lastPlayerKicked = null;
            LastKickedType = KickType.None;

            BrankaLeft.HeightRatio = settings.BrankaHeight;
            BrankaRight.HeightRatio = settings.BrankaHeight;
            BrankaHeight = BrankaLeft.GetHeight();

            PlayerLeftController.InitializeCharacter(PlayerRightController, PowerUpManager, settings.PlayerCard);
            PlayerRightController.InitializeCharacter(PlayerLeftController, PowerUpManager, settings.OpponentCard);
            InitializeIntelligence(PlayerLeftController, settings.PlayerCard, settings.PlayerControlType, 1f);
            InitializeIntelligence(PlayerRightController, settings.OpponentCard, settings.OpponentControlType,
                settings.OpponentNerfMult);

            PowerUpManager.FloorY = FloorY;
            PowerUpManager.PowerUpPreset = settings.PowerUpPreset;
            PowerUpManager.MaxActivePowerUps = settings.MaxActivePowerUps;
            PowerUpManager.InstantiateAbilities(settings.PlayerCard, settings.OpponentCard);

            if (FlagDisplayOpponent != null)
            {
                if (settings is CampaignLevelSettings)
                {
                    FlagDisplayOpponent.InitializeFromLevelSettings((CampaignLevelSettings)settings);
                }
                else if (settings is MultiplayerLevelSettings)
                {
                    FlagDisplayOpponent.InitializeFromLevelSettings((MultiplayerLevelSettings)settings);
                }
            }

            ResetPositions();
            SetPlayersEnabled(false);
            SetState(MatchState.NotStarted);
            UpdateHud();
            StartCoroutine(DispatchSettingsApplied());
        }

        /// <summary>
        /// The settings are applied while the screen is prepared, right after it was instantiated and
        /// before any of its scripts' Start; the engine runs Start before the first frame's Update, so the
        /// signal waits for that frame and reaches the listeners added in Start (ChatEngine).
        /// </summary>
        private IEnumerator DispatchSettingsApplied()
        {
            yield return null;
            SignalOnSettingsApplied.Dispatch();
        }

        private void InitializeIntelligence(PlayerController player, LevelCardSetup card, PlayerControlType controlType,
            float nerf)
        {
            var intelligence = player.SoccerPlayerIntelligence;
            var brain = controlType == PlayerControlType.AI ? Settings.OpponentBrain : HumanBrain;
            if (Settings.IsTutorial && controlType == PlayerControlType.AI)
            {
                intelligence.InitializeTutorialStats(card.CharacterSettings.CardID, brain);
            }
            else
            {
                intelligence.Initialize(card.CharacterSettings.CardID, card.CharacterSettings.CardLvl, brain);
            }
            // The kick maths take the card's attack as a 0..1 share of the attack range.
            float kickStrength = Mathf.InverseLerp(CardUpgradeConstants.AttackMin, CardUpgradeConstants.AttackMax,
                intelligence.PlayerStats.BaseStats.BaseStrength);
            player.KickCalculator.Initialize(kickStrength, BrankaHeight, nerf);
        }

        public void ResetShieldData()
        {
            PowerUpManager.PlayerShieldDataProvider1.UsedShields = 0;
            PowerUpManager.PlayerShieldDataProvider2.UsedShields = 0;
        }

        public void StartGame()
        {
            StartCoroutine(KickOff());
        }

        /// <summary>
        /// Starts the tutorial match: play with the tutorial's scripted hints over the touch
        /// buttons. It has no time limit and ends with the player's first goal.
        /// </summary>
        public void StartTutorial()
        {
            StartGame();
            if (TutorialLevelController != null)
            {
                TutorialLevelController.InitializeTutorial(TouchControls, FloorY);
            }
        }

        /// <summary>
        /// Ends the match at once as the player's defeat: the opponent gets the winning goal, since
        /// the result is read from the score.
        /// </summary>
        public void Surrender()
        {
            if (CurrentState == MatchState.Ended)
            {
                return;
            }
            StopAllCoroutines();
            if (ScoreLeft >= ScoreRight)
            {
                ScoreRight = ScoreLeft + 1;
            }
            EndGame();
        }

        public int GetPlayerScore(PlayerController player)
        {
            return player == PlayerLeftController ? ScoreLeft : ScoreRight;
        }

        public void ShowBonusPopup(MatchBonusLocalization.BonusTerm term, Vector3 position)
        {
            if (term == MatchBonusLocalization.BonusTerm.Save)
            {
                SaveBonusReceived++;
            }
            else if (term == MatchBonusLocalization.BonusTerm.Hit)
            {
                HitBonusReceived++;
            }
            if (BonusPopup != null)
            {
                BonusPopup.transform.position = position;
                BonusPopup.gameObject.SetActive(true);
                BonusPopup.LocalizeTo(term);
            }
        }

        /// <summary>
        /// The result from the left player's view; a tie is a draw only where the settings allow it.
        /// </summary>
        public Result GetResult()
        {
            if (ScoreLeft > ScoreRight)
            {
                return Result.Victory;
            }
            if (ScoreLeft == ScoreRight && Settings != null && Settings.DrawAllowed)
            {
                return Result.Draw;
            }
            return Result.Defeat;
        }

        private void Update()
        {
            if (CurrentState != MatchState.Playing)
            {
                return;
            }
            CurrentTime += Time.deltaTime;
            if (CurrentTime >= Settings.MatchTime && !Settings.IsTutorial)
            {
                EndGame();
            }
            UpdateHud();
        }

        private IEnumerator KickOff()
        {
            ResetPositions();
            SetState(MatchState.KickOff);
            SignalOnKickOFf.Dispatch();
            yield return new WaitForSeconds(KickOffDelay);
            SetPlayersEnabled(true);
            PowerUpManager.SpawningAllowed = Settings.MaxActivePowerUps > 0;
            SetState(MatchState.Playing);
        }

        private void OnBallKicked(PlayerController player, KickType kickType)
        {
            LastKickedType = kickType;
            LastPlayerKicked = player;
        }

        private void OnLeftGoalTriggered()
        {
            OnGoal(false);
        }

        private void OnRightGoalTriggered()
        {
            OnGoal(true);
        }

        private void OnGoal(bool byLeftPlayer)
        {
            if (CurrentState != MatchState.Playing)
            {
                return;
            }
            if (byLeftPlayer)
            {
                ScoreLeft++;
                PlayerLeftController.GoalScored();
            }
            else
            {
                ScoreRight++;
                PlayerRightController.GoalScored();
            }
            SetState(MatchState.Goal);
            SetPlayersEnabled(false);
            PowerUpManager.SpawningAllowed = false;
            BallController.GoalExplosion();
            UpdateHud();
            SignalOnGoalScored.Dispatch(byLeftPlayer);
            bool tutorialWon = Settings.IsTutorial && byLeftPlayer;
            if (TutorialLevelController != null && tutorialWon)
            {
                TutorialLevelController.OnGoal();
            }
            StartCoroutine(AfterGoal(tutorialWon));
        }

        private IEnumerator AfterGoal(bool tutorialWon)
        {
            yield return new WaitForSeconds(AfterGoalDelay);
            if ((CurrentTime >= Settings.MatchTime && !Settings.IsTutorial) || tutorialWon)
            {
                EndGame();
            }
            else
            {
                StartCoroutine(KickOff());
            }
        }

        private void EndGame()
        {
            SetPlayersEnabled(false);
            PowerUpManager.SpawningAllowed = false;
            PowerUpManager.TurnOffAbility();
            SetState(MatchState.Ended);
            UpdateHud();

            Result result = GetResult();
            bool won = result == Result.Victory;
            SendResult(won);
            SignalOnGameEnded.Dispatch(won);
            if (CameraAnimator != null && result != Result.Draw)
            {
                CameraAnimator.StartWinAnim(!won);
            }
            StartCoroutine(OpenResultWindow());
        }

        /// <summary>
        /// Campaign levels report their match (PlayfabManager.OnMatchFinished logs it); a boss fight and
        /// any other match report as the multiplayer result and log their end here.
        /// </summary>
        private void SendResult(bool won)
        {
            var playfab = PlayfabManager.Instance;
            var campaign = Settings as CampaignLevelSettings;
            if (campaign != null)
            {
                var campaigns = SoccerCampaignsManager.Instance;
                int matchIndex = campaigns.GetSeason(campaign.SeasonID).GetMatchIndex(campaign.MatchID);
                playfab.OnMatchFinished(campaign.SeasonID, matchIndex, campaign.LevelNumber, ScoreLeft, ScoreRight, won,
                    campaigns.CurrentDifficulty);
            }
            else if (MultiplayerData.CurrentOpponent != null && MultiplayerData.CurrentOpponent.Type == OpponentType.Boss)
            {
                playfab.OnMultiplayerBossMatchCompleted(ScoreLeft, ScoreRight, won, playfab.Player.LastKilledBoss + 1);
                FirebaseManager.LogMatchEnded(won, ScoreLeft - ScoreRight);
            }
            else
            {
                playfab.OnMultiplayerMatchCompleted(ScoreLeft, ScoreRight, won, Settings.IsTutorial, Settings.IsTournament);
                // The server counts this match; its answer brings the new count only later.
                int played = GlobalData.StatsData.MatchesPlayedTotal + 1;
                if (Settings.IsTournament)
                {
                    FirebaseManager.LogTournamentMatchEnded(won, ScoreLeft - ScoreRight);
                }
                else
                {
                    FirebaseManager.LogMatchEnded(won, ScoreLeft - ScoreRight);
                }
                FirebaseManager.LogMatchesPlayed(played, won, ScoreLeft - ScoreRight);
                FirebaseManager.LogTotalMatchesPlayed(played);
            }
        }

        /// <summary>
        /// The result window shows a league, tournament or campaign match; the tutorial match,
        /// which belongs to no league, goes on to the main screen.
        /// </summary>
        private IEnumerator OpenResultWindow()
        {
            yield return new WaitForSecondsRealtime(ResultWindowDelay);
            if (Settings.IsTutorial)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
                yield break;
            }
            string windowID = Settings is CampaignLevelSettings ? WindowID.AfterLevelCampaign : WindowID.AfterLevel;
            WindowMgr.OpenWindow(windowID, (WindowDetail)null, this, null, null);
        }

        private void ResetPositions()
        {
            PlayerLeftController.ResetObject();
            PlayerRightController.ResetObject();
            BallController.ResetObject();
            BallController.EnableRegularTrail();
            PowerUpManager.ResetLastTouchPlayerState();
            LastPlayerKicked = null;
            LastKickedType = KickType.None;
        }

        private void SetPlayersEnabled(bool enabled)
        {
            PlayerLeftController.ControlsEnabled = enabled;
            PlayerRightController.ControlsEnabled = enabled;
        }

        private void SetState(MatchState state)
        {
            CurrentState = state;
            SignalOnMatchStateChanged.Dispatch(state);
        }

        private void UpdateHud()
        {
            if (ScoreDisplay != null)
            {
                ScoreDisplay.Score1Field.text = ScoreLeft.ToString();
                ScoreDisplay.Score2Field.text = ScoreRight.ToString();
            }
            if (TimeText != null && Settings != null)
            {
                int left = Mathf.Max(0, Mathf.CeilToInt(Settings.MatchTime - CurrentTime));
                TimeText.text = left.ToString();
            }
        }
    }
}
