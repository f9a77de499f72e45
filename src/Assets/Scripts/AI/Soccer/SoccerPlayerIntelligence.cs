/*
 * Holds one player's side of a match: its controller, opponent, match references, card stats and
 * the brain that drives it. Setup goes through Initialize, InitializeTutorialStats or SetBrain,
 * each of which attaches and initialises a brain. On each update Think lets the brain fill
 * Controls, then merges the on-screen touch buttons on top. Field size, floor and time are read
 * live from MatchManager, and the brain may override the stats that the rest of the game sees.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.AI.Soccer {
    public class SoccerPlayerIntelligence : MonoBehaviour, IPlayerIntelligence, IPlayerStatsHolder {
        public PlayerIndex PlayerIndex;
        public PlayerController PlayerController;
        public PlayerController OpponentController;
        public MatchManager MatchManager;
        public BallController BallController;
        public LevelTouchControls LevelTouchControls;

        public bool ThinkingEnabled = true;
        [SerializeField] private BaseSoccerBrain _activeBrain;
        [SerializeField] private FieldSide _fieldSide;
        /// <summary>
        /// The single control snapshot the brain writes, exposed through PlayerControls. It is
        /// serialized so its values show in the inspector.
        /// </summary>
        [Header("CurrentActions")] public CurrentPlayerControls Controls;

        [Header("Card Setup")]
        [SerializeField] private CharacterCardID _cardID;

        [SerializeField] private PlayerStats _originalPlayerStats;

        public BaseSoccerBrain ActiveBrain {
            get { return _activeBrain; }
            protected set { _activeBrain = value; }
        }

        public FieldSide FieldSide {
            get { return _fieldSide; }
            set { _fieldSide = value; }
        }

        /// <summary>
        /// These three read MatchManager on every access, so MatchManager must be assigned before a
        /// brain or strategy uses them.
        /// </summary>
        public float FieldWidth {
            get { return MatchManager.FieldWidth; }
        }

        public float FieldY {
            get { return MatchManager.FloorY; }
        }

        public float PlayTime {
            get { return MatchManager.CurrentTime; }
        }

        public CharacterCardID CardID {
            get { return _cardID; }
            private set { SetCardID(value); }
        }

        public PlayerStats OriginalPlayerStats {
            get { return _originalPlayerStats; }
            set { _originalPlayerStats = value; }
        }

        /// <summary>
        /// The brain's stats win when it supplies CustomPlayerStats. Otherwise the card's original
        /// stats are used.
        /// </summary>
        public PlayerStats PlayerStats {
            get {
                return ActiveBrain != null && ActiveBrain.CustomPlayerStats != null
                    ? ActiveBrain.CustomPlayerStats
                    : _originalPlayerStats;
            }
        }

        /// <summary>
        /// Gizmo drawing is handed to the brain, and Unity calls this in the editor only.
        /// </summary>
        private void OnDrawGizmos() {
            if (ActiveBrain != null) {
                ActiveBrain.DrawGizmos(this);
            }
        }

        private void OnDrawGizmosSelected() {
            if (ActiveBrain != null) {
                ActiveBrain.DrawGizmosSelected(this);
            }
        }

        public IPlayerControls PlayerControls {
            get { return Controls; }
        }

        public IPlayerStateProvider PlayerState {
            get { return PlayerController; }
        }

        public IPlayerStateProvider OpponentState {
            get { return OpponentController; }
        }

        public void Initialize(CharacterCardID cardID, int level, BaseSoccerBrain brain, params object[] additionalData) {
            // The card must be set first: SetCardID replaces the original stats object, and the
            // level's attack, jump and speed are then written into that new object. Reversing the
            // order would discard them.
            CardID = cardID;
            CardUpgradeConstants.FootballLevelStats stats = CardUpgradeConstants.GetFootballLevelStats(cardID, level);

            OriginalPlayerStats.BaseStats.SetBaseStats(stats.Attack, stats.Jump, stats.Speed);
            ActiveBrain = brain;
            // The brain is initialised last, so the level stats are already in place when its
            // Initialize runs.
            ActiveBrain.Initialize(this, additionalData);
        }

        public void InitializeTutorialStats(CharacterCardID cardID, BaseSoccerBrain brain) {
            CardID = cardID;
            ActiveBrain = brain;
            ActiveBrain.Initialize(this, new object[0]);
            
            // Base stats are written here after the brain initialises, so the brain's Initialize
            // still sees the card's stats rather than 10, 0, 0.
            OriginalPlayerStats.BaseStats.SetBaseStats(10, 0, 0);
        }

        public void SetBrain(BaseSoccerBrain brain) {
            ActiveBrain = brain;
            ActiveBrain.Initialize(this);
        }

        public void UpdateState(params object[] additionalData) {
            if (ActiveBrain != null)
                ActiveBrain.UpdateState(this, additionalData);
        }

        /// <summary>
        /// With thinking off or no brain, every control is cleared, so no input from an earlier
        /// update carries over.
        /// </summary>
        public void Think() {
            if (ThinkingEnabled && ActiveBrain != null) {
                ActiveBrain.Think(this);
            }
            else {
                Controls.Reset();
            }

            // Touch buttons are ORed in after the brain, so they can add actions but never cancel
            // one, and they still work when thinking is off.
            if (LevelTouchControls != null) {
                Controls.MoveLeft = Controls.MoveLeft || LevelTouchControls.LeftButton.IsDown;
                Controls.MoveRight = Controls.MoveRight || LevelTouchControls.RightButton.IsDown;
                Controls.Jump = Controls.Jump || LevelTouchControls.JumpButton.IsDown;
                Controls.Kick = Controls.Kick || LevelTouchControls.KickButton.IsDown;
                Controls.KickHigh = Controls.KickHigh || LevelTouchControls.KickHighButton.IsDown;
                Controls.KickLow = Controls.KickLow || LevelTouchControls.KickLowButton.IsDown;
                Controls.Ability = Controls.Ability || LevelTouchControls.AbilityButton.IsDown;
            }
        }

        public void SetBaseStats(float strength, float jump, float speed) {
            OriginalPlayerStats.BaseStats.SetBaseStats(strength, jump, speed);
        }

        /// <summary>
        /// Reached only through the CardID setter. It rebuilds the original stats for the new card.
        /// </summary>
        private void SetCardID(CharacterCardID cardID) {
            _cardID = cardID;
            _originalPlayerStats = PlayerStats.GetWithCurrentBaseStats(_cardID);
        }

        /// <summary>
        /// Seven action flags for one update. The two bulk setters choose between the single kick
        /// and the high/low kick pair.
        /// </summary>
        [System.Serializable]
        public class CurrentPlayerControls : IPlayerControls {
            [SerializeField] [DisableInInspector] private bool _leftAction;

            [SerializeField] [DisableInInspector] private bool _rightAction;

            [SerializeField] [DisableInInspector] private bool _kickAction;

            [SerializeField] [DisableInInspector] private bool _kickHighAction;

            [SerializeField] [DisableInInspector] private bool _kickLowAction;

            [SerializeField] [DisableInInspector] private bool _jumpAction;
            [SerializeField] [DisableInInspector] private bool _abilityAction;

            public bool MoveLeft {
                get { return _leftAction; }
                set { _leftAction = value; }
            }

            public bool MoveRight {
                get { return _rightAction; }
                set { _rightAction = value; }
            }

            public bool Jump {
                get { return _jumpAction; }
                set { _jumpAction = value; }
            }

            public bool Kick {
                get { return _kickAction; }
                set { _kickAction = value; }
            }

            public bool KickHigh {
                get { return _kickHighAction; }
                set { _kickHighAction = value; }
            }

            public bool KickLow {
                get { return _kickLowAction; }
                set { _kickLowAction = value; }
            }

            public bool Ability {
                get { return _abilityAction; }
                set { _abilityAction = value; }
            }

            /// <summary>
            /// Plain-kick mode: the high and low kicks are forced off.
            /// </summary>
            public void SetAllWithNormalKick(bool moveLeft, bool moveRight, bool jump, bool kick, bool ability) {
                _leftAction = moveLeft;
                _rightAction = moveRight;
                _jumpAction = jump;
                _kickAction = kick;
                _kickHighAction = false;
                _kickLowAction = false;
                _abilityAction = ability;
            }

            /// <summary>
            /// High/low-kick mode: the plain kick is forced off, so the two modes never mix within
            /// one call.
            /// </summary>
            public void SetAll(bool moveLeft, bool moveRight, bool jump, bool kickHigh, bool kickLow, bool ability) {
                _leftAction = moveLeft;
                _rightAction = moveRight;
                _jumpAction = jump;
                _kickAction = false;
                _kickHighAction = kickHigh;
                _kickLowAction = kickLow;
                _abilityAction = ability;
            }

            public void Reset() {
                _leftAction = _rightAction = _jumpAction = _kickAction = _kickHighAction = _kickLowAction = _abilityAction = false;
            }
        }
    }
}
