/*
 * Drives one side's soccer player in a 2D physics match. Each frame, Update asks
 * SoccerPlayerInteligence to think, copies its control flags into the action properties, refreshes
 * kick reach and raises the kick events. FixedUpdate then turns those actions into impulses, a
 * horizontal speed clamp and gravity changes for a rising/falling jump. The controller keeps a
 * list of up to four MatchPlayer entries with one current index, chosen through SetPlayer, which
 * swaps the avatar and rescales the body. Power-up effects and abilities replace each other:
 * applying either first removes both, then changes stats or control flags and starts a countdown
 * coroutine that reverses the changes when it runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.EditorUtils.EditorAtributes;
using Assets.Scripts.AI;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Core.ExtensionMethods;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.HUD;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Objects.SoccerMatch;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;
using Object = System.Object;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Graphic;

namespace Assets.Scripts.Objects.Player
{
    public class PlayerController : Phys2DObjectController, IPlayerStateProvider
    {
        /// <summary>
        /// Raised with this controller through OnBallInteraction by PlayerKickedTheBall, which both
        /// a successful kick and a ball collision call.
        /// </summary>
        public delegate void OnBallInteractionAction(PlayerController plController);

        /// <summary>
        /// reflectNormal is the first contact normal with both components negated; the other two
        /// arguments come from the ball's rigidbody velocity and the same first contact point.
        /// </summary>
        public delegate void OnBallCollisionAction(Vector2 reflectNormal, Vector2 ballVelocity, Vector2 contactPoint);

        public delegate void OnDamagedByHitAction();

        public delegate void OnBallKickedAction(PlayerController plController);

        public delegate void OnGoalScoredAction();

        public delegate void OnPlayerSelectedAction(MatchPlayer player, MatchPlayer previousPlayer);

        public LayerMask GroundLayer;
        public SpriteRenderer EffectSpriteRenderer;
        public SpriteRenderer OverlayEffectSpriteRenderer;
        public PlayerAvatarController AvatarController;
        public PlayerAnimationController PlayerAnimationController;
        public LookAt2DController LookController;
        public AbilityButton AbilityButton;
        public Animator PlayerKickAnimationController;
        public Animator PlayerHitAnimationController;

        public ParticleSystem FartParticlesPrefab;
        /// <summary>
        /// World-space height limit for the FlyAway lift: ApplyFartAbility pushes upward only while
        /// the transform's y is below this value.
        /// </summary>
        public float FartMaxHeight = -0.6f;
        /// <summary>
        /// Scaled by Time.deltaTime each frame in ApplyFartAbility, e.g. 100 at a 0.016 s frame
        /// gives a force of 1.6 along transform.up.
        /// </summary>
        public float FartForce = 100f;

        public GameObject StunStarsPrefab;

        public AbilityEffectPopUp AbilityEffectPopUp;

        public Players Player;

        public GameObject Shadow;

        public float TotalDamageTaken;

        /// <summary>
        /// Assigned the SoccerPlayerInteligence in Awake; its PlayerStats feed stride, clamp and
        /// jump values in FixedUpdate, and effects write their boosts into it.
        /// </summary>
        public IPlayerStatsHolder PlayerStatsHolder { get; set; }

        public MatchPlayer CurrentPlayer
        {
            get
            {
                // Count < index + 1 is the same test as index >= Count, so an index past the end
                // yields null instead of throwing.
                if (_players == null || _players.Count < _currentPlayerIndex + 1)
                    return null;

                return _players[_currentPlayerIndex];
            }
        }

        public CardID CardID
        {
            get
            {
                // An absent or empty list gives CardID.Undefined; otherwise the card of the entry
                // at the current index is returned.
                if (_players == null || _players.Count < 1)
                    return CardID.Undefined;

                return _players[_currentPlayerIndex].CardID;
            }
        }

        public List<MatchPlayer> Players
        {
            get { return _players; }
        }

        /// <summary>
        /// Allows the player to know when he interact with a ball.
        /// Triggered upon collision and upon kick.
        /// Use this instead of OnBallKicked for when the player is close to the ball but don't kick it.
        /// </summary>
        public event OnBallInteractionAction OnBallInteraction;

        /// <summary>
        /// Allows the player to know when he hits a ball by triggering the kick
        /// </summary>
        public event OnBallKickedAction OnBallKicked;

        /// <summary>
        /// Allows the player to know about a physical collision with the ball
        /// </summary>
        public event OnBallCollisionAction OnBallCollision;

        /// <summary>
        /// Allows the player to know when a new player was selected on this controller.
        /// Invoked when SetPlayer, SwitchPlayer or ReviveRandomPlayer methods are called.
        /// </summary>
        public event OnPlayerSelectedAction OnPlayerSelected;

        /// <summary>
        /// Allows the player to know when he scored a goal
        /// </summary>
        public event OnGoalScoredAction OnGoalScored;

        public event OnDamagedByHitAction OnCurrentPlayerDamagedByHit;

        [SerializeField]
        [DisableInInspector]
        private bool _controlsEnabled;

        /// <summary>
        /// Master switch read by JumpEnabled, KickEnabled and FixedUpdate; Freeze and Stun clear it
        /// and their removal sets it back to true.
        /// </summary>
        public bool ControlsEnabled
        {
            get { return _controlsEnabled; }
            set { _controlsEnabled = value; }
        }

        [DisableInInspector]
        [SerializeField]
        private bool _jumpEnabled = true;


        public bool JumpEnabled
        {
            // False if either JumpOff has cleared _jumpEnabled or controls are off, so Update
            // stops latching new jumps in both cases.
            get { return _jumpEnabled && ControlsEnabled; }
        }

        [DisableInInspector]
        [SerializeField]
        private bool _kickEnabled = true;

        public bool KickEnabled
        {
            // Same pattern for kicks: KickOff clears _kickEnabled, and Update then skips reach
            // updates, KickAction and UpdateKick.
            get { return _kickEnabled && ControlsEnabled; }
        }

        [DisableInInspector]
        public bool OnlyKickEnabled = false;

        public Effect ActiveEffect { get; private set; }

        public Ability.Ability ActiveAbility { get; private set; }

        /// <summary>
        /// Tells if player should move to left. Updated on every update.
        /// </summary>
        public bool LeftAction { get; private set; }

        /// <summary>
        /// Tells if player should move to right. Updated on every update.
        /// </summary>
        public bool RightAction { get; private set; }

        /// <summary>
        /// Tells if player should kick.
        /// </summary>
        public bool KickAction { get; private set; }

        /// <summary>
        /// Tells if player should jump. Enabled on update, disabled on fixed update once the jump is processed.
        /// </summary>
        public bool JumpAction { get; private set; }

        /// <summary>
        /// Tells if player should stop rising. If the jump action is disabled on fixed
        /// update and this action wasn't processed, it should be processed on the next fixed update.
        /// </summary>
        public bool JumpReleaseAction { get; private set; }

        /// <summary>
        /// True if ability was activated
        /// </summary>
        public bool AbilityAction { get; private set; }

        /// <summary>
        /// Pauses both countdowns; the coroutines keep running each frame but stop subtracting time
        /// until it is cleared.
        /// </summary>
        [HideInInspector]
        public bool EffectExpirationPaused;

        private List<MatchPlayer> _players;
        private int _currentPlayerIndex;

        private float _effectRemainingTime;
        private float _abilityRemainingTime;
        private Coroutine _effectExpirationRoutine;
        private Coroutine _abilityExpirationRoutine;

        /// <summary>
        /// Maintained only by the Ground-tagged trigger enter/exit callbacks; gates new jumps in
        /// Update and landing detection in FixedUpdate.
        /// </summary>
        private bool _onGround;
        /// <summary>
        /// Scratch vector reused by FixedUpdate for every force and clamped velocity it sets.
        /// </summary>
        private Vector2 _helperForceVector;
        /// <summary>
        /// Captured once in Awake so every rescale multiplies the original size; with (1,1,1) and a
        /// player Scale of 1.2 the result is (1.2,1.2,1) however many times players are switched.
        /// </summary>
        private Vector3 _initialScale;
        /// <summary>
        /// Holds the FlyAway lift enumerator so RemoveAbilityEffect can stop the same coroutine it
        /// started.
        /// </summary>
        private IEnumerator _abilityCoroutine;

        private GameObject _fartParticles;
        private GameObject _stunStars;

        private JumpPhase _jumpState;

        private int _inputChannel = 1;

        public JumpPhase JumpState
        {
            get { return _jumpState; }
        }

        public AbilityCharger abilityTimer;

        [Header("Jumping gravity")]
        public float GravityRising = 1.25f;

        public float GravityFalling = 2.25f;

        public SoccerPlayerInteligence SoccerPlayerInteligence;

        public KickCalculator KickCalculator;

        public bool InKickRange
        {
            get
            {
                // True only when kicking is allowed right now and the KickCalculator reports the
                // ball within reach.
                return KickEnabled && KickCalculator.InRange;
            }
        }

        /// <summary>
        /// The world position of the player
        /// </summary>
        public Vector3 Position
        {
            get { return LocalPosition; }
        }

        protected override void Awake()
        {
            // Base initialization runs before the stats holder and initial scale are captured.
            base.Awake();

            PlayerStatsHolder = SoccerPlayerInteligence;
            _helperForceVector = new Vector2();
            // Taken before any SetPlayer call rescales the transform, otherwise player scales
            // would compound.
            _initialScale = transform.localScale;
        }

        // Use this for initialization
        void Start()
        {
            // Renderers are hidden only if no effect was applied before Start; an effect applied
            // earlier keeps its icons visible.
            if (ActiveEffect == null)
            {
                if (EffectSpriteRenderer != null)
                    EffectSpriteRenderer.enabled = false;

                if (OverlayEffectSpriteRenderer != null)
                    OverlayEffectSpriteRenderer.enabled = false;
            }
        }

        void Update()
        {
            if (KickEnabled)
            {
                // Reach is refreshed first, ahead of Think and UpdateKick in this same frame.
                KickCalculator.UpdateReach(this, PlayerStatsHolder);
            }

            SoccerPlayerInteligence.Think();
            LeftAction = SoccerPlayerInteligence.Controls.MoveLeft;
            RightAction = SoccerPlayerInteligence.Controls.MoveRight;
            KickAction = KickEnabled && SoccerPlayerInteligence.Controls.Kick;
            // Latched: once set it stays true until FixedUpdate consumes it, because Update may
            // run several times, or not at all, between fixed steps; a new jump still needs ground
            // contact at the frame it is pressed.
            JumpAction = JumpAction || (JumpEnabled && _onGround && SoccerPlayerInteligence.Controls.Jump);
            // Also latched. Example: jump is pressed on one frame, so JumpAction is set, and
            // released on the next frame before a fixed step. Jump is no longer held while
            // JumpAction is pending, so this becomes true as well. The fixed step that launches
            // the jump consumes only JumpAction, and the following one switches to Falling, giving
            // a short hop.
            JumpReleaseAction = JumpReleaseAction || (JumpEnabled && (_jumpState == JumpPhase.Rising || JumpAction) && !SoccerPlayerInteligence.Controls.Jump);
            AbilityAction = SoccerPlayerInteligence.Controls.Ability;

            // UpdateKick returns true when the kick connected this frame; only then are the kick
            // sound, OnBallInteraction and OnBallKicked raised, in that order.
            if (KickEnabled && KickCalculator.UpdateKick(this, SoccerPlayerInteligence.Controls, PlayerStatsHolder))
            {
                PlayerKickedTheBall();

                if (OnBallKicked != null)
                    OnBallKicked(this);
            }

            if (PlayerAnimationController != null)
            {
                // Animation parameters mirror the rigidbody each frame: horizontal speed as a
                // magnitude, vertical speed signed so rising and falling can be told apart.
                PlayerAnimationController.AbsSpeedX = Mathf.Abs(_rigidBody.velocity.x);
                PlayerAnimationController.SpeedY = _rigidBody.velocity.y;
            }

            // The kick bool follows KickAction every frame, so the kick animation lasts only while
            // the kick input is held and kicking is enabled.
            if (KickAction)
            {
                if (PlayerKickAnimationController != null)
                {
                    PlayerKickAnimationController.SetBool("kick", true);
                }
            }
            else
            {
                if (PlayerKickAnimationController != null)
                {
                    PlayerKickAnimationController.SetBool("kick", false);
                }
            }
        }

        /// <summary>
        /// Touching the ball counts as an interaction (sound and OnBallInteraction) even without a
        /// kick; OnBallKicked is not raised here.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D other)
        {
            if (other.gameObject.CompareTag("Ball"))
            {
                PlayerKickedTheBall();

                Vector2 normal = other.contacts[0].normal;
                // Negating both components flips the first contact's normal before it is handed to
                // OnBallCollision listeners.
                Vector2 reflectNormal = new Vector2(-normal.x, -normal.y);

                if (OnBallCollision != null)
                    OnBallCollision(reflectNormal, other.rigidbody.velocity, other.contacts[0].point);

            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("Ground"))
            {
                _onGround = true;
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (other.gameObject.CompareTag("Ground"))
            {
                _onGround = false;
            }
        }

        /// <summary>
        /// Returns one cached Card per entry in list order, so its length equals the number of
        /// players kept by InitializePlayers.
        /// </summary>
        public Card[] GetTeam()
        {
            Card[] team = new Card[_players.Count];
            for (int i = 0; i < _players.Count; i++)
            {
                team[i] = Card.GetCachedCard(_players[i].CardID);
            }
            return team;
        }

        /// <summary>
        /// Each failed check logs an error and returns before anything changes, so the index,
        /// avatar, scale and events stay untouched.
        /// </summary>
        public void SetPlayer(int index)
        {
            if (_players == null)
            {
                Debug.LogError("Players not initialized");
                return;
            }

            if (_players.Count == 0)
            {
                Debug.LogError("Players not loaded");
                return;
            }

            if ((index < 0) || (index >= _players.Count))
            {
                Debug.LogError("Invalid player index " + index);
                return;
            }

            // Read before the index changes so OnPlayerSelected receives both the new and the
            // outgoing player.
            MatchPlayer previousPlayer = CurrentPlayer;

            _currentPlayerIndex = index;
            AvatarController.SetPlayer(CurrentPlayer.Avatar);
            // Runs only when the body was flagged dead and an AbilityCharger is assigned; the dead
            // flag is cleared right after, so selecting a player also revives it.
            if(PlayerAnimationController.IsDead && abilityTimer) {
                abilityTimer.Finish(2);
            }
            PlayerAnimationController.IsDead = false;
            // The scale is rebuilt from the Awake size rather than multiplied onto the current
            // one.
            transform.localScale = new Vector3(CurrentPlayer.Scale * _initialScale.x, CurrentPlayer.Scale * _initialScale.y, 1);

            if (OnPlayerSelected != null)
                OnPlayerSelected(CurrentPlayer, previousPlayer);

            if (Shadow) Shadow.SetActive(true);
        }

        /// <summary>
        /// Changes the player to the next player on the list
        /// </summary>
        public void SwitchPlayer()
        {
            // Wraps to the start, e.g. with three players index 2 becomes 3 and then 0.
            _currentPlayerIndex++;

            if (_currentPlayerIndex >= _players.Count)
            {
                _currentPlayerIndex = 0;
            }

            SetPlayer(_currentPlayerIndex);

        }

        public void ReviveRandomPlayer()
        {
            if (_players == null)
                return;

            // The integer overload excludes the upper bound, giving 0..Count-1; an empty list
            // yields 0, which SetPlayer rejects with a logged error.
            int index = UnityEngine.Random.Range(0, _players.Count);
            SetPlayer(index);
        }

        public void PlayerKickedTheBall()
        {
            SoundManager.PlaySFX(SoundModel.Instance.BallKick);
            if (OnBallInteraction != null)
                OnBallInteraction(this);
        }

        void FixedUpdate()
        {
            // When controls are off or only kicking is allowed, stride, clamp and the whole jump
            // state machine are skipped, so latched jump actions wait until movement resumes.
            if (ControlsEnabled && !OnlyKickEnabled)
            {
                //Stride move
                if (LeftAction)
                {
                    // An impulse is added on every fixed step while the direction is held, and
                    // left wins if both are set; speed keeps rising until the clamp below caps it.
                    _helperForceVector.Set(-PlayerStatsHolder.PlayerStats.StrideAcceleration, 0f);
                    _rigidBody.AddForce(_helperForceVector, ForceMode2D.Impulse);
                }
                else if (RightAction)
                {
                    _helperForceVector.Set(PlayerStatsHolder.PlayerStats.StrideAcceleration, 0f);
                    _rigidBody.AddForce(_helperForceVector, ForceMode2D.Impulse);
                }

                // Stride max velocity clamp
                float horizontalVelocity = _rigidBody.velocity.x;

                // Only the horizontal part is capped and vertical speed is kept, e.g. with a
                // maximum of 5 a velocity x of 6.3 becomes 5 and -7 becomes -5.
                if (Mathf.Abs(horizontalVelocity) > PlayerStatsHolder.PlayerStats.StrideMaxVelocity)
                {
                    if (horizontalVelocity > 0)
                    {
                        _helperForceVector.Set(PlayerStatsHolder.PlayerStats.StrideMaxVelocity, _rigidBody.velocity.y);
                        _rigidBody.velocity = _helperForceVector;
                    }
                    else
                    {
                        _helperForceVector.Set(-PlayerStatsHolder.PlayerStats.StrideMaxVelocity, _rigidBody.velocity.y);
                        _rigidBody.velocity = _helperForceVector;
                    }
                }

                float verticalVelocity = _rigidBody.velocity.y;

                //Jumping and falling calculations
                if (JumpAction)
                {
                    SoundManager.PlaySFX(SoundModel.Instance.Jump);
                    _jumpState = JumpPhase.Rising;
                    _rigidBody.gravityScale = GravityRising;
                    _rigidBody.velocity = _rigidBody.velocity.WithY(0f);

                    _helperForceVector.Set(0f, PlayerStatsHolder.PlayerStats.JumpHeight);
                    _rigidBody.AddForce(_helperForceVector);

                    // Consumed here, so one latched press gives exactly one jump.
                    JumpAction = false;
                }
                else if (_onGround && (_jumpState != JumpPhase.OnGround
                                       && verticalVelocity <= 0f))
                {
                    _jumpState = JumpPhase.OnGround;
                    _rigidBody.gravityScale = GravityRising;
                }
                else if ((!_onGround && _jumpState == JumpPhase.Rising
                         && _rigidBody.velocity.y <= 0f)
                    || JumpReleaseAction)
                {
                    _jumpState = JumpPhase.Falling;
                    _rigidBody.gravityScale = GravityFalling;
                    JumpReleaseAction = false;
                }

                
            }


        }

        /// <summary>
        /// Applies the started effect to the player, removing the current effect if needed and sets the remaining time.
        /// </summary>
        public void ApplyPowerUpEffect(Effect effect)
        {
            // Any running effect is reversed and its timer stopped before the new one is applied.
            RemoveCurrentEffect(effect.Type);
            // Effects and abilities replace each other, so an active ability ends here too.
            RemoveCurrentAbility();
            ActiveEffect = effect;


            // Icons are shown only when the effect supplies them; otherwise the renderers stay
            // hidden from the previous removal.
            if (EffectSpriteRenderer != null && effect.IconSprite != null)
            {
                EffectSpriteRenderer.sprite = effect.IconSprite;
                EffectSpriteRenderer.enabled = true;
            }


            if (OverlayEffectSpriteRenderer != null && effect.OverlayIconSprite != null)
            {
                OverlayEffectSpriteRenderer.sprite = effect.OverlayIconSprite;
                OverlayEffectSpriteRenderer.enabled = true;
            }


            switch (ActiveEffect.Type)
            {
                // Freeze turns off controls, the ability button and the animation/head tracking;
                // RemoveCurrentEffect turns each of these back on.
                case EffectType.Freeze:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectIce);
                    //prevent using the ability
                    if(AbilityButton != null)
                    {
                        AbilityButton.DisableButton();
                    }
                    ControlsEnabled = false;

                    if (PlayerAnimationController != null)
                    {
                        PlayerAnimationController.IsAnimating = false;
                        PlayerAnimationController.IsHeadTracking = false;
                    }
                    

                    break;

                case EffectType.JumpOff:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectBubblegum);
                    // JumpOff halves speed and blocks jumping by clearing _jumpEnabled, which
                    // JumpEnabled reads.
                    PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;
                    _jumpEnabled = false;
                    break;

                case EffectType.JumpUp:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectJump);
                    // The boost takes the effect's strength directly; removal resets all three
                    // boosts to 1.
                    PlayerStatsHolder.PlayerStats.JumpBoost = ActiveEffect.EffectStrength;
                    break;

                case EffectType.KickOff:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectGypsum);
                    // Clearing _kickEnabled makes KickEnabled false, which also stops Update from
                    // refreshing reach or calling UpdateKick.
                    _kickEnabled = false;
                    PlayerStatsHolder.PlayerStats.JumpBoost = ActiveEffect.EffectStrength;
                    PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;
                    PlayerStatsHolder.PlayerStats.JumpBoost = 0.5f;

                    // The avatar's hand rotation is reset before animation stops, and only when an
                    // animation controller is present.
                    if (PlayerAnimationController != null)
                    {
                        if (AvatarController != null)
                        {
                            AvatarController.ResetHandRotation();
                        }

                        PlayerAnimationController.IsAnimating = false;
                    }

                    break;

                case EffectType.KickUp:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectStrength);
                    PlayerStatsHolder.PlayerStats.KickBoost = ActiveEffect.EffectStrength;
                    break;

                case EffectType.SpeedDown:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectSlime);
                    PlayerStatsHolder.PlayerStats.SpeedBoost = ActiveEffect.EffectStrength;
                    PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;
                    PlayerStatsHolder.PlayerStats.JumpBoost = 0.5f;
                    break;

                case EffectType.SpeedUp:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectSpeed);
                    // The speed boost is the effect's strength and is reset to 1 on removal.
                    PlayerStatsHolder.PlayerStats.SpeedBoost = ActiveEffect.EffectStrength;
                    break;
            }

            // Countdown starts from the effect's Duration; the coroutine handle is kept so
            // RemoveCurrentEffect can stop it early.
            _effectRemainingTime = ActiveEffect.Duration;
            _effectExpirationRoutine = StartCoroutine(EffectExpirationCoroutine());
        }


        /// <summary>
        /// Throws for a null or empty card array or more than four cards. Null entries and cards
        /// with CardID 0 are skipped, so three cards with one CardID 0 give two players; if all are
        /// skipped SetPlayer(0) only logs "Players not loaded".
        /// </summary>
        public void InitializePlayers(PlayerController opponentTeam, PowerUpManager powerupManager,
                params LevelCardSetup[] cards)
        {
            if (cards == null || cards.Length < 1)
                throw new Exception("No players assigned");

            if (cards.Length > 4)
                throw new Exception("Attempting to assign more than 4 players.");

            _players = new List<MatchPlayer>();
            foreach (LevelCardSetup t in cards)
            {
                if (t != null && t.CardID != 0)
                {
                    _players.Add(new MatchPlayer(this, t, opponentTeam, powerupManager));
                }
            }

            SetPlayer(0);

        }

        /// <summary>
        /// Does nothing when no effect is active. The timer is stopped first so it cannot run the
        /// removal again, then all three boosts return to 1 before the type-specific flags are
        /// restored.
        /// </summary>
        public void RemoveCurrentEffect(EffectType newEffectType = EffectType.None)
        {
            if (ActiveEffect != null)
            {
                if (_effectExpirationRoutine != null)
                {
                    StopCoroutine(_effectExpirationRoutine);
                    _effectExpirationRoutine = null;
                }
                PlayerStatsHolder.PlayerStats.SpeedBoost = 1f;
                PlayerStatsHolder.PlayerStats.JumpBoost = 1f;
                PlayerStatsHolder.PlayerStats.KickBoost = 1f;

                switch (ActiveEffect.Type)
                {
                    case EffectType.Freeze:
                        if (AbilityButton != null)
                        {
                            AbilityButton.EnableButton();
                        }

                        ControlsEnabled = true;

                        if (PlayerAnimationController != null)
                        {
                            PlayerAnimationController.IsAnimating = true;
                            PlayerAnimationController.IsHeadTracking = true;
                        }

                        break;

                    case EffectType.JumpOff:
                        _jumpEnabled = true;
                        break;

                    case EffectType.JumpUp:
                        PlayerStatsHolder.PlayerStats.JumpBoost = 1f;
                        break;

                    case EffectType.KickOff:
                        _kickEnabled = true;
                        PlayerStatsHolder.PlayerStats.JumpBoost = 1f;

                        if (PlayerAnimationController != null)
                        {
                            PlayerAnimationController.IsAnimating = true;
                        }

                        break;

                    case EffectType.KickUp:
                        PlayerStatsHolder.PlayerStats.KickBoost = 1f;
                        break;

                    case EffectType.SpeedUp:
                    case EffectType.SpeedDown:
                        PlayerStatsHolder.PlayerStats.SpeedBoost = 1f;
                        break;
                }

                // Both icon renderers are hidden whatever the effect type was.
                if (EffectSpriteRenderer != null)
                    EffectSpriteRenderer.enabled = false;


                if (OverlayEffectSpriteRenderer != null)
                    OverlayEffectSpriteRenderer.enabled = false;

                ActiveEffect = null;
            }
        }

        /// <summary>
        /// Subtracts frame time until the remaining time drops below zero, e.g. a 5 s Duration at
        /// 60 fps ends after roughly 300 frames, and longer while EffectExpirationPaused is set.
        /// </summary>
        private IEnumerator EffectExpirationCoroutine()
        {
            while (true)
            {
                if (!EffectExpirationPaused)
                {
                    _effectRemainingTime -= Time.deltaTime;

                    if (_effectRemainingTime < 0)
                    {
                        RemoveCurrentEffect();
                        break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// ActiveAbility is set by the first entry with FlyAway, Stun or Shrink; None entries leave
        /// it null, so an ability made only of None entries never starts a timer in ApplyAbility.
        /// </summary>
        private void ApplyAbilityEffect(AbilityEffectsPrefabs effectAndPrefab, Ability.Ability ability)
        {
            switch (effectAndPrefab.effect)
            {
                case AbilityEffectsTypes.None:
                    break;

                case AbilityEffectsTypes.FlyAway:
                    if (ActiveAbility == null)
                        ActiveAbility = ability;

                    // Movement and jumping are suspended while kicks still work; the spawned
                    // object sits under the player and the lift coroutine starts.
                    OnlyKickEnabled = true;

                    AddPlayerPrefabUnderPlayer(effectAndPrefab.objSpawn);

                    _abilityCoroutine = ApplyFartAbility();
                    if (effectAndPrefab.effectAudio)
                    {
                        SoundManager.PlaySFX(effectAndPrefab.effectAudio);
                    }
                    StartCoroutine(_abilityCoroutine);

                    break;

                case AbilityEffectsTypes.Stun:
                    if (ActiveAbility == null)
                        ActiveAbility = ability;

                    // Stun disables the ability button and head tracking, spawns an object above
                    // the head, zeroes velocity and turns controls off; RemoveAbilityEffect
                    // re-enables them.
                    if (AbilityButton != null)
                    {
                        AbilityButton.DisableButton();
                    }

                    if (LookController != null)
                    {
                        LookController.LookDown();
                        LookController.enabled = false;
                    }

                    AddPlayerPrefabOnHead(effectAndPrefab.objSpawn);

                    GetComponent<Rigidbody2D>().velocity = Vector3.zero;

                    if (effectAndPrefab.effectAudio)
                    {
                        SoundManager.PlaySFX(effectAndPrefab.effectAudio);
                    }

                    ControlsEnabled = false;

                    break;

                case AbilityEffectsTypes.Shrink:
                    if (ActiveAbility == null)
                        ActiveAbility = ability;

                    AddPlayerPrefabOnHead(effectAndPrefab.objSpawn);

                    if (effectAndPrefab.effectAudio)
                    {
                        SoundManager.PlaySFX(effectAndPrefab.effectAudio);
                    }
                    // The halving is undone in RemoveAbilityEffect by rebuilding the current
                    // player's scale, so a SetPlayer call in between does not leave it enlarged.
                    transform.localScale = transform.localScale * 0.5f;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Applies started ability to the player, removing the current ability if needed and sets
        /// the remaining time.
        /// </summary>
        public void ApplyAbility(Ability.Ability ability)
        {
            // Both are cleared before the ability is applied, so an ability with no effect entries
            // still leaves the player with neither.
            RemoveCurrentEffect();
            RemoveCurrentAbility();

            if (ability.EffectsPrefabs == null || ability.EffectsPrefabs.Count < 1)
                return;

            AbilityEffectsPrefabs[] abilityEffectsAndPrefabs = ability.EffectsPrefabs.ToArray();

            for (int i = 0; i < abilityEffectsAndPrefabs.Length; i++)
            {
                ApplyAbilityEffect(abilityEffectsAndPrefabs[i], ability);
            }

            // The timer starts only if at least one entry set ActiveAbility.
            if (ActiveAbility != null)
            {
                _abilityRemainingTime = ActiveAbility.Duration;
                _abilityExpirationRoutine = StartCoroutine(AbilityExpirationCoroutine());
            }

        }

        public void RemoveCurrentAbility()
        {
            // Only an active ability with at least one effect entry is removed; its timer is
            // stopped first so expiry cannot run the removal a second time.
            if (ActiveAbility != null && ActiveAbility.EffectsPrefabs.Count > 0)
            {
                if (_abilityExpirationRoutine != null)
                {
                    StopCoroutine(_abilityExpirationRoutine);
                    _abilityExpirationRoutine = null;
                }
                AbilityEffectsPrefabs[] abilityEffectsAndPrefabs = ActiveAbility.EffectsPrefabs.ToArray();

                for (int i = 0; i < abilityEffectsAndPrefabs.Length; i++)
                {
                    RemoveAbilityEffect(abilityEffectsAndPrefabs[i].effect);
                }

                // Spawned objects are cleaned up after every effect is reversed, then the lift
                // enumerator and the active ability are cleared.
                RemoveAllPlayerPrefabAdded();
                _abilityCoroutine = null;
                ActiveAbility = null;
            }
        }

        private void RemoveAbilityEffect(AbilityEffectsTypes efect)
        {
            switch (efect)
            {
                case AbilityEffectsTypes.None:
                    break;

                case AbilityEffectsTypes.FlyAway:
                    if (_fartParticles != null)
                    {
                        _fartParticles.GetComponent<ParticleSystem>().Stop();
                        // Emission stops at once and the object is destroyed two seconds later,
                        // letting particles already emitted play out.
                        Destroy(_fartParticles.gameObject, 2);
                    }

                    OnlyKickEnabled = false;

                    // Stops the lift coroutine stored when FlyAway was applied.
                    StopCoroutine(_abilityCoroutine);
                    break;

                case AbilityEffectsTypes.Stun:
                    if (AbilityButton != null)
                    {
                        AbilityButton.EnableButton();
                    }

                    if (LookController != null)
                    {
                        LookController.enabled = true;
                    }

                    ControlsEnabled = true;

                    break;

                case AbilityEffectsTypes.Shrink:
                    // With a current player the scale is rebuilt from the Awake size, e.g. Scale
                    // 1.2 and initial (1,1) give (1.2,1.2,1); without one the earlier halving is
                    // reversed by doubling.
                    transform.localScale = CurrentPlayer != null
                        ? new Vector3(CurrentPlayer.Scale * _initialScale.x, CurrentPlayer.Scale * _initialScale.y, 1)
                        : transform.localScale * 2f;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the hit flag and clears it at the end of the frame, so the Animator sees it as a
        /// one-frame pulse; nothing happens if no hit Animator is assigned.
        /// </summary>
        public void PlayHitAnimation()
        {
            if (PlayerHitAnimationController != null)
            {

                PlayerHitAnimationController.SetBool("hit", true);

                StartCoroutine(StopHitAnimation());
            }
        }

        private IEnumerator StopHitAnimation()
        {
            yield return new WaitForEndOfFrame();

            PlayerHitAnimationController.SetBool("hit", false);
        }

        /// <summary>
        /// Raises OnGoalScored for its listeners.
        /// </summary>
        public void GoalScored()
        {
            if (OnGoalScored != null)
                OnGoalScored();
        }

        /// <summary>
        /// Same countdown as the effect timer, paused by the same flag, but it ends the active
        /// ability.
        /// </summary>
        private IEnumerator AbilityExpirationCoroutine()
        {
            while (true)
            {
                if (!EffectExpirationPaused)
                {
                    _abilityRemainingTime -= Time.deltaTime;

                    if (_abilityRemainingTime < 0)
                    {
                        RemoveCurrentAbility();
                        break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Each frame, while the body is below FartMaxHeight, adds a frame-scaled force along
        /// transform.up, so the player hovers around that height.
        /// </summary>
        private IEnumerator ApplyFartAbility()
        {
            while (true)
            {
                if (transform.position.y < FartMaxHeight)
                {

                    _rigidBody.AddForce(transform.up * FartForce * Time.deltaTime);

                    if (ActiveAbility == null)
                    {
                        break;
                    }
                }

                yield return null;
            }
        }

        private void AddPlayerPrefabOnHead(GameObject objToAdd)
        {
            if (objToAdd != null)
            {
                // The object is placed 0.6 units above the avatar's head and parented to this
                // transform so it follows the player; it is tracked for removal.
                Vector3 newPos = GetComponent<PlayerAvatarSpriteView>().Head.transform.position;
                newPos = newPos.WithY(newPos.y + .6f);
                GameObject particleEf;
                particleEf = Instantiate(objToAdd, newPos, Quaternion.identity, transform);
                _addedObject.Add(particleEf);
            }
        }

        private void AddPlayerPrefabUnderPlayer(GameObject objToAdd)
        {
            if (objToAdd != null)
            {
                // Placed 0.3 units below the player's position, parented and tracked like the head
                // objects.
                Vector3 newPos = transform.position.WithY(transform.position.y - 0.3f);
                GameObject particleEf;
                particleEf = Instantiate(objToAdd, newPos, Quaternion.identity, transform);
                _addedObject.Add(particleEf);
            }
        }

        /// <summary>
        /// Every object spawned by ability effects; RemoveAllPlayerPrefabAdded destroys and clears
        /// them when the ability ends.
        /// </summary>
        private List<GameObject> _addedObject = new List<GameObject>();

        private void RemoveAllPlayerPrefabAdded()
        {
            for (int i = 0; i < _addedObject.Count; i++)
            {
                // Skips entries that were already destroyed and goes on with the rest.
                if (_addedObject[i] == null)
                    continue;
                // Particle objects stop emitting and are destroyed after two seconds; any other
                // object is destroyed at once.
                var parTmp = _addedObject[i].GetComponent<ParticleSystem>();
                if (parTmp)
                {
                    parTmp.Stop();
                    Destroy(_addedObject[i], 2);
                }
                else
                {
                    Destroy(_addedObject[i]);
                }
            }

            // Emptied so the next ability starts with no leftover references.
            _addedObject.Clear();
        }

        /// <summary>
        /// Draws a green wire box at ResetPosition, kept at the player's current z, with the size
        /// of the BoxCollider2D on the child named bodyCollider.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;

            Vector3 pos = new Vector3(ResetPosition.x, ResetPosition.y, transform.position.z);

            Gizmos.DrawWireCube(pos, transform.Find("bodyCollider").GetComponent<BoxCollider2D>().size);
        }
    }
}
