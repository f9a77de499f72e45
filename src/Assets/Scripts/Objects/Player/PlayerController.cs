/*
 * Drives one match player each frame: Update asks the attached SoccerPlayerIntelligence to think,
 * copies its controls into action flags and resolves kicks, and FixedUpdate turns those flags into
 * running impulses, a speed clamp and a jump with separate rising and falling gravity. Jump
 * presses and releases are latched in Update and cleared only once FixedUpdate has used them, so a
 * press is never lost between the two loops. Power-up effects and abilities share one pattern:
 * applying either first removes the current effect and ability, changes stats, flags or scale, and
 * starts a per-frame countdown coroutine that calls the matching remove method. Both countdowns
 * stop while EffectExpirationPaused is set, and ability visuals spawned as children are tracked in
 * a list so removal can destroy them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AI;
using Assets.Scripts.AI.Soccer;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.LeveledCards.Player;
using Assets.Scripts.HUD;
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils;
using Facebook.Unity;
using DorlaVia.EditorUtils.EditorAtributes;
using DorlaVia.ExtensionMethods;
using UnityEngine;
using PowerUp = Assets.Scripts.Objects.PowerUp;
using Assets.Scripts.Core.Graphic;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Moves with a Rigidbody2D from the base class and reads its movement stats through
    /// PlayerStatsHolder, so the stats object must be in place before the first Update or
    /// FixedUpdate runs.
    /// </summary>
    public class PlayerController : Phys2DObjectController, IPlayerStateProvider
    {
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
        /// World Y height below which the flying ability keeps pushing the player up; at or above
        /// this height the push pauses.
        /// </summary>
        public float FartMaxHeight = -0.6f;
        public float FartForce = 100;
        public GameObject StunStarsPrefab;
        public AbilityEffectPopUp AbilityEffectPopUp;

        public Players Player;

        public GameObject Shadow;
        public AbilityCharger abilityTimer;
        /// <summary>
        /// Compared against the ball's squared speed, so the default of 4 means a ball speed of 2.
        /// </summary>
        public float MinBallSpeedToPlayHeadstrikeAnim = 4.0f;
        public float TotalDamageTaken = 0.0f;

        /// <summary>
        /// Gravity scale used while on the ground or rising; it is lower than GravityFalling, so
        /// the climb is slower than the drop.
        /// </summary>
        [Header("Jumping gravity")] public float GravityRising = 1.25f;

        public float GravityFalling = 2.25f;

        /// <summary>
        /// Scale captured in Awake; InitializeCharacter multiplies it by the character's scale, so
        /// repeated initialisation never compounds the size.
        /// </summary>
        private Vector3 _initialScale;
        private TrailRenderer _trailRenderer;


        /// <summary>
        /// Set to the SoccerPlayerIntelligence in Awake; every stride, jump and kick stat in this
        /// class is read through this holder.
        /// </summary>
        public IPlayerStatsHolder PlayerStatsHolder { get; set; }

        public MatchPlayer Character
        {
            get { return _character; }
        }

        public CharacterCardID CardID
        {
            get { return Character.CardID; }
        }


        public delegate void OnBallInteractionAction(PlayerController plController);

        public event OnBallInteractionAction OnBallInteraction;


        public delegate void OnBallKickedAction(PlayerController plController, KickType kickType);

        public event OnBallKickedAction OnBallKicked;


        public delegate void OnBallCollisionAction(Vector2 reflectNormal, Vector2 ballVelocity, Vector2 contactPoint);

        public event OnBallCollisionAction OnBallCollision;


        public delegate void OnGoalScoredAction();

        public event OnGoalScoredAction OnGoalScored;


        public delegate void OnDamagedByHitAction();

        public event OnDamagedByHitAction OnCurrentPlayerDamagedByHit;

        /// <summary>
        /// Master switch: when false, JumpEnabled and KickEnabled are false as well and FixedUpdate
        /// skips all movement.
        /// </summary>
        [DisableInInspector, SerializeField] private bool _controlsEnabled;

        public bool ControlsEnabled
        {
            get { return _controlsEnabled; }
            set { _controlsEnabled = value; }
        }


        /// <summary>
        /// Cleared only by the JumpOff effect; the public JumpEnabled also requires
        /// ControlsEnabled.
        /// </summary>
        [DisableInInspector, SerializeField] private bool _jumpEnabled = true;

        public bool JumpEnabled
        {
            get { return _jumpEnabled && ControlsEnabled; }
        }

        /// <summary>
        /// Cleared only by the KickOff effect; the public KickEnabled also requires
        /// ControlsEnabled.
        /// </summary>
        [DisableInInspector, SerializeField] private bool _kickEnabled = true;

        public bool KickEnabled
        {
            get { return _kickEnabled && ControlsEnabled; }
        }


        /// <summary>
        /// Set by the FlyAway ability: FixedUpdate then skips running and jumping, but Update still
        /// reads kick input.
        /// </summary>
        [DisableInInspector] public bool OnlyKickEnabled = false;

        /// <summary>
        /// Only one power-up effect is active at a time, because applying any effect or ability
        /// removes the current one.
        /// </summary>
        public Effect ActiveEffect { get; private set; }

        /// <summary>
        /// Set by the first ability effect that needs a timer (FlyAway, Stun or Shrink); it stays
        /// null for abilities made only of None effects, and then no expiration runs.
        /// </summary>
        public Ability.Ability ActiveAbility { get; private set; }

        private MatchPlayer _character;
        /// <summary>
        /// Seconds left on the active effect, lowered each frame by EffectExpirationCoroutine.
        /// </summary>
        private float _effectRemainingTime = 0.0f;
        private float _abilityRemainingTime = 0.0f;
        private int _inputChannel = 1;

        /// <summary>
        /// Maintained by the trigger callbacks on objects tagged Ground; a jump can start only
        /// while this is true.
        /// </summary>
        private bool _onGround;

        /// <summary>
        /// Reused for every force and velocity write so FixedUpdate does not build a new vector
        /// each step.
        /// </summary>
        private Vector2 _helperForceVector = new Vector2();

        //INPUT to be processed in FixedUpdate
        public bool LeftAction { get; private set; }
        public bool RightAction { get; private set; }
        public bool KickAction { get; private set; }
        public bool KickHighAction { get; private set; }
        public bool KickLowAction { get; private set; }
        public bool JumpAction { get; private set; }
        public bool JumpReleaseAction { get; private set; }
        public bool AbilityAction { get; private set; }


        /// <summary>
        /// Holds the FlyAway upward-push coroutine so RemoveAbilityEffect can stop that exact
        /// instance.
        /// </summary>
        private IEnumerator _abilityCoroutine;
        /// <summary>
        /// Handles to the running countdowns, kept so the remove methods can stop a countdown
        /// before it fires a second removal.
        /// </summary>
        private Coroutine _effectExpiration;
        private Coroutine _abilityExpiration;
        private GameObject _fartParticles;

        /// <summary>
        /// Pauses both the effect and the ability countdowns, because both coroutines test this one
        /// flag.
        /// </summary>
        [HideInInspector] public bool EffectExpirationPaused = false;
        private GameObject _stunStars;

        /// <summary>
        /// Moves OnGround → Rising on a jump, Rising → Falling at the apex or on release, and back
        /// to OnGround on landing; each change also sets the gravity scale.
        /// </summary>
        private JumpPhase _jumpState = JumpPhase.OnGround;

        public JumpPhase JumpState
        {
            get { return _jumpState; }
        }

        public SoccerPlayerIntelligence SoccerPlayerIntelligence;
        public KickCalculator KickCalculator;

        /// <summary>
        /// True only while kicking is allowed and the KickCalculator reports the ball within reach.
        /// </summary>
        public bool InKickRange
        {
            get { return KickEnabled && KickCalculator.InRange; }
        }

        public Vector3 Position
        {
            get { return LocalPosition; }
        }


        /// <summary>
        /// Runs before Start, so the stats holder, initial scale and trail renderer are ready
        /// before InitializeCharacter or any reset uses them.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Any stats holder assigned later through the public setter replaces this default.
            PlayerStatsHolder = SoccerPlayerIntelligence;
            _helperForceVector = new Vector2();
            _initialScale = transform.localScale;
            _trailRenderer = GetComponent<TrailRenderer>();
        }


        /// <summary>
        /// Hides both effect icons at startup unless an effect was applied before Start ran.
        /// </summary>
        private void Start()
        {
            if (ActiveEffect == null)
            {
                if (EffectSpriteRenderer != null)
                {
                    EffectSpriteRenderer.enabled = false;
                }

                if (OverlayEffectSpriteRenderer != null)
                {
                    OverlayEffectSpriteRenderer.enabled = false;
                }
            }
        }


        /// <summary>
        /// Reads input once per rendered frame; physics work is left to FixedUpdate, which consumes
        /// the flags set here.
        /// </summary>
        private void Update()
        {
            // Refreshes the kick reach before the AI thinks, so InKickRange reflects the current
            // positions.
            if (KickEnabled)
            {
                KickCalculator.UpdateReach(this, PlayerStatsHolder);
            }

            // The intelligence fills its Controls; every action flag below is derived from those
            // controls.
            SoccerPlayerIntelligence.Think();
            LeftAction = SoccerPlayerIntelligence.Controls.MoveLeft;
            RightAction = SoccerPlayerIntelligence.Controls.MoveRight;

            // Kick flags are always false while kicking is disabled, which also keeps the kick
            // animation off.
            KickAction = KickEnabled && SoccerPlayerIntelligence.Controls.Kick;
            KickHighAction = KickEnabled && SoccerPlayerIntelligence.Controls.KickHigh;
            KickLowAction = KickEnabled && SoccerPlayerIntelligence.Controls.KickLow;

            // OR-latched: once set, the flag stays true until FixedUpdate performs the jump, even
            // if the button is let go on a later frame first. A new press counts only while on the
            // ground and jumping is allowed.
            JumpAction = JumpAction || (JumpEnabled && _onGround && SoccerPlayerIntelligence.Controls.Jump);
            // Latches a release when the jump button is up during a rising jump, or during the
            // same frame a jump is queued; FixedUpdate then switches to falling gravity early,
            // which gives a shorter hop for a quick tap.
            JumpReleaseAction = JumpReleaseAction ||
                                (JumpEnabled && (_jumpState == JumpPhase.Rising || JumpAction) &&
                                 !SoccerPlayerIntelligence.Controls.Jump);
            AbilityAction = SoccerPlayerIntelligence.Controls.Ability;

            // A held Kick is resolved by UpdateKick; otherwise the high and low kick path is tried
            // using the field width and Y from the intelligence.
            if (KickEnabled)
            {
                KickType type;
                if (SoccerPlayerIntelligence.Controls.Kick)
                {
                    type = KickCalculator.UpdateKick(this, SoccerPlayerIntelligence.Controls, PlayerStatsHolder);
                }
                else
                {
                    type = KickCalculator.UpdateKickHighLow_New(this, SoccerPlayerIntelligence.Controls,
                        PlayerStatsHolder, SoccerPlayerIntelligence.FieldWidth, SoccerPlayerIntelligence.FieldY);
                }

                // A resolved kick plays the kick sound and raises OnBallInteraction, then
                // OnBallKicked with the kick type.
                if (type != KickType.None)
                {
                    PlayerKickedTheBall();
                    if (OnBallKicked != null)
                    {
                        OnBallKicked(this, type);
                    }
                }
            }

            // Feeds horizontal speed as an absolute value and vertical speed with its sign, so the
            // animator can tell rising from falling.
            if (this.PlayerAnimationController != null)
            {
                this.PlayerAnimationController.AbsSpeedX = Mathf.Abs(_rigidBody.velocity.x);
                this.PlayerAnimationController.SpeedY = _rigidBody.velocity.y;
            }

            // The kick animator's bool tracks the kick flags every frame, so it switches off on
            // the first frame with no kick input.
            if (KickAction || KickHighAction || KickLowAction)
            {
                if (PlayerKickAnimationController != null) PlayerKickAnimationController.SetBool("kick", true);
            }
            else
            {
                if (PlayerKickAnimationController != null) PlayerKickAnimationController.SetBool("kick", false);
            }
        }

        /// <summary>
        /// Physical contact with the ball counts as an interaction: the kick sound plays and
        /// listeners receive the reflected normal, the ball's velocity and the first contact point.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision.collider.CompareTag("Ball"))
            {
                PlayerKickedTheBall();
                var contact = collision.contacts[0];
                var normal = contact.normal;
                // The contact normal is negated so the reported normal faces away from the player.
                Vector2 reflectNormal = new Vector2(-normal.x, -normal.y);
                if (OnBallCollision != null)
                {
                    OnBallCollision(reflectNormal, collision.rigidbody.velocity, collision.contacts[0].point);
                }

                // The redirect and the header animation apply only when this player's Head
                // collider took part in the collision.
                if (collision.enabled && collision.otherCollider.CompareTag("Head"))
                {
                    //Check if head hits with ball
                    Vector2 projectedForce = collision.rigidbody.velocity.ProjectOn(reflectNormal);
                    // Sign of the direction this player's own side lies in: -1 for player1. For
                    // player1, a ball moving left (vx < 0) makes xDirection * vx positive.
                    float xDirection = this.Player == Players.player1 ? -1f : 1f;
                    if (xDirection * collision.rigidbody.velocity.x > 0)
                    {
                        // A ball moving toward this player's own side is replaced by its ProjectOn
                        // result along the reflect normal, scaled by 1.2, with its spin cleared.
                        // Example: with a projection of (2, 1), the ball leaves at (2.4, 1.2).
                        collision.rigidbody.velocity = projectedForce * 1.2f;
                        collision.rigidbody.angularVelocity = 0;
                    }

                    // For player1, -xDirection is 1, so the test reads vx > vy; the header
                    // animation is considered only when the ball's horizontal speed toward the
                    // opponent exceeds its vertical speed.
                    if (-xDirection * collision.rigidbody.velocity.x > collision.rigidbody.velocity.y)
                    {
                        if (collision.rigidbody.velocity.sqrMagnitude > MinBallSpeedToPlayHeadstrikeAnim)
                        {
                            // Play headstrick animation only if the collision has been made with the ball. And only if the ball's velocity is high enough.
                            this.PlayerAnimationController.TriggerHeaddstrike();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ground contact comes from trigger colliders tagged Ground, not from collisions, so the
        /// body can rest on solid ground while a trigger reports the overlap.
        /// </summary>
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
        /// Shared by real kicks and plain body contact, so OnBallInteraction listeners fire for
        /// both.
        /// </summary>
        public void PlayerKickedTheBall()
        {
            SoundManager.PlaySFX(SoundModel.Instance.BallKick);
            if (OnBallInteraction != null)
            {
                OnBallInteraction(this);
            }
        }

        /// <summary>
        /// Turns the latched input into physics; everything is skipped while controls are off or a
        /// flying ability is active, so a frozen or stunned player keeps only their existing
        /// momentum.
        /// </summary>
        private void FixedUpdate()
        {
            if (ControlsEnabled && !OnlyKickEnabled)
            {
                // Left wins when both directions are held; each step adds one impulse of
                // StrideAcceleration.
                if (LeftAction)
                {
                    _helperForceVector.Set(-PlayerStatsHolder.PlayerStats.StrideAcceleration, 0);
                    _rigidBody.AddForce(_helperForceVector, ForceMode2D.Impulse);
                }
                else if (RightAction)
                {
                    _helperForceVector.Set(PlayerStatsHolder.PlayerStats.StrideAcceleration, 0);
                    _rigidBody.AddForce(_helperForceVector, ForceMode2D.Impulse);
                }


                // Clamps horizontal speed but keeps vertical speed. Example: with
                // StrideMaxVelocity 5, a velocity of (-7, 3) becomes (-5, 3).
                float velX = _rigidBody.velocity.x;
                if (Mathf.Abs(velX) > PlayerStatsHolder.PlayerStats.StrideMaxVelocity)
                {
                    if (velX > 0)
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

                // Read after the clamp, so the jump below starts from the clamped horizontal
                // speed.
                var velocity = _rigidBody.velocity;

                float velY = velocity.y;
                // A queued jump always runs before any landing or apex check this step.
                if (JumpAction)
                {
                    SoundManager.PlaySFX(SoundModel.Instance.Jump);
                    _jumpState = JumpPhase.Rising;
                    _rigidBody.gravityScale = GravityRising;
                    // Vertical speed is zeroed before the jump force is added, so every jump
                    // reaches the same height whether the player was falling or rising.
                    var withY = velocity.WithY(0);
                    _rigidBody.velocity = withY;
                    _helperForceVector.Set(0, PlayerStatsHolder.PlayerStats.JumpHeight);
                    // Uses the default ForceMode2D.Force, so JumpHeight is applied as a force over
                    // this one step rather than as an impulse.
                    _rigidBody.AddForce(_helperForceVector);
                    // Clearing the latch here is the only place a queued jump is consumed.
                    JumpAction = false;
                }
                else
                {
                    // Landing is recognised only when the ground trigger is touched and the body
                    // is no longer moving up, so a jump that starts inside the trigger is not
                    // reset at once.
                    if (_onGround && _jumpState != JumpPhase.OnGround && velY <= 0)
                    {
                        _jumpState = JumpPhase.OnGround;
                        _rigidBody.gravityScale = GravityRising;
                    }
                    else if ((!_onGround && _jumpState == JumpPhase.Rising && (_rigidBody.velocity.y <= 0)) ||
                             JumpReleaseAction)
                    {
                        // Reached at the apex (vertical speed ≤ 0 in the air while rising) or on a
                        // latched release; heavier gravity then makes the descent faster than the
                        // climb.
                        _jumpState = JumpPhase.Falling;
                        _rigidBody.gravityScale = GravityFalling;
                        JumpReleaseAction = false;
                    }
                }
            }
        }

        /// <summary>
        /// Only one effect or ability at a time: both are cleared first, so their stat changes and
        /// flags are undone before the new effect writes its own.
        /// </summary>
        public void ApplyPowerUpEffect(Effect effect)
        {
            RemoveCurrentEffect(effect.Type);
            RemoveCurrentAbility();

            ActiveEffect = effect;

            // Each icon is shown only when the effect provides a sprite for it;
            // RemoveCurrentEffect hides both again.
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
                // Freeze turns off every control, the ability button and the animations, and takes
                // effect at the next Update and FixedUpdate.
                case EffectType.Freeze:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectIce);
                    if (AbilityButton != null)
                    {
                        AbilityButton.DisableButton();
                    }

                    ControlsEnabled = false;

                    if (this.PlayerAnimationController != null)
                    {
                        this.PlayerAnimationController.IsAnimating = false;
                        this.PlayerAnimationController.IsHeadTracking = false;
                    }

                    break;
                // JumpOff turns jumping off and sets SpeedBoost to 0.5.
                case EffectType.JumpOff:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectBubblegum);
                    PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;
                    _jumpEnabled = false;
                    break;
                // JumpUp and KickUp copy the effect's EffectStrength into a single stat boost.
                case EffectType.JumpUp:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectJump);
                    PlayerStatsHolder.PlayerStats.JumpBoost = ActiveEffect.EffectStrength;
                    break;
                case EffectType.KickOff:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectGypsum);
                    _kickEnabled = false;
                    PlayerStatsHolder.PlayerStats.JumpBoost = ActiveEffect.EffectStrength;
                    PlayerStatsHolder.PlayerStats.SpeedBoost = 0.5f;
                    PlayerStatsHolder.PlayerStats.JumpBoost = 0.5f;

                    if (this.PlayerAnimationController != null)
                    {
                        if (AvatarController != null)
                        {
                            AvatarController.ResetHandRotation();
                        }

                        this.PlayerAnimationController.IsAnimating = false;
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
                // SpeedUp copies EffectStrength into SpeedBoost; RemoveCurrentEffect puts it back
                // to 1.
                case EffectType.SpeedUp:
                    SoundManager.PlaySFX(SoundModel.Instance.EffectSpeed);
                    PlayerStatsHolder.PlayerStats.SpeedBoost = ActiveEffect.EffectStrength;
                    break;
            }

            // The countdown starts only after the switch, so effect types with no case still
            // expire after Duration seconds.
            _effectRemainingTime = ActiveEffect.Duration;
            _effectExpiration = StartCoroutine(EffectExpirationCoroutine());
        }

        /// <summary>
        /// Binds this controller to a card and an opponent for a new match; it throws when no card
        /// is given.
        /// </summary>
        public void InitializeCharacter(PlayerController opponentController, PowerUpManager powerupManager,
            LevelCardSetup card)
        {
            if (card == null)
            {
                throw new Exception("No player assigned");
            }


            // A new MatchPlayer is built on every call, so the Character and CardID properties
            // always reflect the latest card.
            _character = new MatchPlayer(this, card, opponentController, powerupManager);
            AvatarController.SetPlayer(card.CharacterSettings);

            // Runs only when the previous match left the player dead and an ability charger is
            // assigned; the dead flag is then cleared.
            if (this.PlayerAnimationController.IsDead && abilityTimer)
            {
                abilityTimer.Finish(2);
            }

            this.PlayerAnimationController.IsDead = false;

            // Size comes from the initial scale times the character scale, with Z forced to 1.
            // Example: a Scale of 1.2 and an initial scale of (0.5, 0.5) give (0.6, 0.6, 1).
            transform.localScale = new Vector3(Character.Scale * _initialScale.x, Character.Scale * _initialScale.y, 1);
            if (Shadow)
                Shadow.SetActive(true);
        }

        /// <summary>
        /// Does nothing when no effect is active. Otherwise it stops the countdown, returns all
        /// three stat boosts to 1, reverses the flags for the effect's type and hides both icons.
        /// </summary>
        public void RemoveCurrentEffect(EffectType newEffectType = EffectType.None)
        {
            if (ActiveEffect != null)
            {
                // Stopping the coroutine first keeps a later countdown tick from removing an
                // effect applied after this one.
                if (_effectExpiration != null)
                {
                    StopCoroutine(_effectExpiration);
                    _effectExpiration = null;
                }
                // All boosts are reset together, so an effect that changed several stats is fully
                // undone even if its case below resets only one.
                PlayerStatsHolder.PlayerStats.SpeedBoost = 1f;
                PlayerStatsHolder.PlayerStats.JumpBoost = 1f;
                PlayerStatsHolder.PlayerStats.KickBoost = 1f;
                switch (ActiveEffect.Type)
                {
                    // Undoes Freeze in the same order it was applied: button, controls, then
                    // animation and head tracking.
                    case EffectType.Freeze:
                        if (AbilityButton != null)
                        {
                            AbilityButton.EnableButton();
                        }

                        ControlsEnabled = true;

                        if (this.PlayerAnimationController != null)
                        {
                            this.PlayerAnimationController.IsAnimating = true;
                            this.PlayerAnimationController.IsHeadTracking = true;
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

                        if (this.PlayerAnimationController != null)
                        {
                            this.PlayerAnimationController.IsAnimating = true;
                        }

                        break;
                    case EffectType.KickUp:
                        PlayerStatsHolder.PlayerStats.KickBoost = 1f;
                        break;
                    case EffectType.SpeedDown:
                    case EffectType.SpeedUp:
                        PlayerStatsHolder.PlayerStats.SpeedBoost = 1f;
                        break;
                }

                if (EffectSpriteRenderer != null)
                {
                    EffectSpriteRenderer.enabled = false;
                }

                if (OverlayEffectSpriteRenderer != null)
                {
                    OverlayEffectSpriteRenderer.enabled = false;
                }

                // Clearing ActiveEffect last makes repeated calls no-ops.
                ActiveEffect = null;
            }
        }

        /// <summary>
        /// Counts down in real frame time while not paused and removes the effect on the first
        /// frame the remaining time drops below zero. Example: with Duration 3 at 60 fps, removal
        /// happens after about 181 frames.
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

        #region Ability

        /// <summary>
        /// Applies one effect entry of an ability; the first entry that needs a timer records the
        /// ability as active, and later entries leave it unchanged.
        /// </summary>
        private void ApplyAbilityEffect(AbilityEffectsPrefabs effectAndPrefab, Assets.Scripts.Objects.Ability.Ability ability)
        {
            switch (effectAndPrefab.effect)
            {
                case AbilityEffectsTypes.None:
                    break;
                case AbilityEffectsTypes.FlyAway:
                    // FlyAway blocks running and jumping, spawns its prefab under the player and
                    // starts the coroutine that pushes the player upward.
                    if (ActiveAbility == null)
                    {
                        ActiveAbility = ability;
                    }

                    OnlyKickEnabled = true;
                    AddPlayerPrefabUnderPlayer(effectAndPrefab.objSpawn);
                    _abilityCoroutine = ApplyFartAbility();
                    if (effectAndPrefab.effectAudio)
                        SoundManager.PlaySFX(effectAndPrefab.effectAudio);
                    StartCoroutine(_abilityCoroutine);
                    break;
                // Stun disables the ability button, makes the player look down and freezes head
                // tracking, spawns a marker above the head, stops all motion and turns controls
                // off.
                case AbilityEffectsTypes.Stun:
                    if (ActiveAbility == null)
                    {
                        ActiveAbility = ability;
                    }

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
                    // Zeroing velocity here keeps a stunned player from sliding on, since
                    // FixedUpdate no longer applies forces while controls are off.
                    GetComponent<Rigidbody2D>().velocity = Vector3.zero;
                    if (effectAndPrefab.effectAudio)
                        SoundManager.PlaySFX(effectAndPrefab.effectAudio);
                    ControlsEnabled = false;
                    break;
                // Shrink halves the current scale; RemoveAbilityEffect doubles it, which undoes
                // the halving when nothing else changes the scale in between.
                case AbilityEffectsTypes.Shrink:
                    if (ActiveAbility == null)
                    {
                        ActiveAbility = ability;
                    }

                    AddPlayerPrefabOnHead(effectAndPrefab.objSpawn);
                    if (effectAndPrefab.effectAudio)
                        SoundManager.PlaySFX(effectAndPrefab.effectAudio);
                    transform.localScale = transform.localScale * 0.5f;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears any effect and ability, then applies every effect entry of the new ability in
        /// order and starts a countdown only if some entry set ActiveAbility.
        /// </summary>
        public void ApplyAbility(Assets.Scripts.Objects.Ability.Ability ability)
        {
            RemoveCurrentEffect();
            RemoveCurrentAbility();
            // An ability with no effect entries leaves the player with no effect and no ability at
            // all.
            if (ability.EffectsPrefabs == null || ability.EffectsPrefabs.Count < 1)
            {
                return;
            }
            AbilityEffectsPrefabs[] arrAbility = ability.EffectsPrefabs.ToArray();
            for (int i = 0; i < arrAbility.Length; i++)
            {
                ApplyAbilityEffect(arrAbility[i], ability);
            }

            // Uses the Duration of ActiveAbility, which is the ability just applied because the
            // old one was cleared above.
            if (ActiveAbility != null)
            {
                _abilityRemainingTime = ActiveAbility.Duration;
                _abilityExpiration = StartCoroutine(AbilityExpirationCoroutine());
            }
        }

        /// <summary>
        /// Acts only for an active ability that has effect entries. It stops the countdown,
        /// reverses each entry, destroys the spawned visuals, and clears ActiveAbility last.
        /// </summary>
        public void RemoveCurrentAbility()
        {
            if (ActiveAbility != null && ActiveAbility.EffectsPrefabs != null && ActiveAbility.EffectsPrefabs.Count > 0)
            {
                if (_abilityExpiration != null)
                {
                    StopCoroutine(_abilityExpiration);
                    _abilityExpiration = null;
                }
                AbilityEffectsPrefabs[] arrAbility = ActiveAbility.EffectsPrefabs.ToArray();
                for (int i = 0; i < arrAbility.Length; i++)
                {
                    RemoveAbilityEffect(arrAbility[i].effect);
                }

                // Spawned child objects are removed once for the whole ability, not once per
                // effect entry.
                RemoveAllPlayerPrefabAdded();
                _abilityCoroutine = null;
                ActiveAbility = null;
            }
        }

        /// <summary>
        /// Reverses one ability effect type; it is called once for each of the ability's entries.
        /// </summary>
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
                        Destroy(_fartParticles.gameObject, 2);
                    }

                    // Movement is allowed again and the upward push stops right away, even if the
                    // player is still in the air.
                    OnlyKickEnabled = false;
                    StopCoroutine(_abilityCoroutine);

                    break;
                // Restores the ability button, head tracking and controls turned off by the stun.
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
                    transform.localScale = transform.localScale * 2;
                    break;
                default:
                    break;
            }
        }
        #endregion
        /// <summary>
        /// The hit bool is held for the current frame only; StopHitAnimation clears it at the end
        /// of that frame so the animator sees a single pulse.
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
        /// Only relays the goal to OnGoalScored subscribers; nothing else in the player changes.
        /// </summary>
        public void GoalScored()
        {
            if (OnGoalScored != null)
            {
                OnGoalScored();
            }
        }

        /// <summary>
        /// Mirrors EffectExpirationCoroutine for abilities and uses the same pause flag, so pausing
        /// effects also pauses ability timers.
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

        #region FartAbility

        /// <summary>
        /// Runs once per frame until stopped: while the player is below FartMaxHeight it adds an
        /// upward force scaled by frame time. Example: FartForce 100 at a frame time of 0.02 gives
        /// a force of 2 along transform.up for that frame.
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

        /// <summary>
        /// Places the prefab 0.6 units above the avatar head as a child of the player, so it
        /// follows the player; the head comes from the PlayerAvatarSpriteView on this object.
        /// </summary>
        private void AddPlayerPrefabOnHead(GameObject objToAdd)
        {
            if (objToAdd != null)
            {
                Vector3 poss = GetComponent<PlayerAvatarSpriteView>().Head.transform.position;
                Vector3 posSpawn = poss.WithY(poss.y + 0.6f);
                _addedObject.Add(Instantiate(objToAdd, posSpawn, Quaternion.identity, transform));
            }
        }

        /// <summary>
        /// Places the prefab 0.3 units below the player's pivot as a child, and records it so
        /// ability removal can destroy it.
        /// </summary>
        private void AddPlayerPrefabUnderPlayer(GameObject objToAdd)
        {
            if (objToAdd != null)
            {
                Vector3 posSpawn = transform.position.WithY(transform.position.y - 0.3f);
                _addedObject.Add(Instantiate(objToAdd, posSpawn, Quaternion.identity, transform));
            }
        }

        /// <summary>
        /// Every object spawned for the current ability; emptied each time the ability is removed.
        /// </summary>
        private List<GameObject> _addedObject = new List<GameObject>();

        /// <summary>
        /// Particle systems are stopped and destroyed 2 seconds later so particles already in the
        /// air can fade; other objects are destroyed at once.
        /// </summary>
        private void RemoveAllPlayerPrefabAdded()
        {
            for (int i = 0; i < _addedObject.Count; i++)
            {
                if (_addedObject[i] == null)
                    continue;
                var parentSystem = _addedObject[i].GetComponent<ParticleSystem>();
                if (parentSystem)
                {
                    parentSystem.Stop();
                    Destroy(_addedObject[i], 2);
                }
                else
                {
                    Destroy(_addedObject[i]);
                }
            }

            // The list is cleared even for entries that were not destroyed, so no reference
            // carries over to the next ability.
            _addedObject.Clear();
        }

        #endregion

        /// <summary>
        /// Editor-only aid: draws the body collider's size as a green box at the reset position, at
        /// the player's current depth.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;


            Vector3 position = new Vector3(ResetPosition.x, ResetPosition.y, transform.position.z);

            // Requires a child named bodyCollider that has a BoxCollider2D.
            BoxCollider2D box = transform.Find("bodyCollider").GetComponent<BoxCollider2D>();

            Gizmos.DrawWireCube(position, box.size);
        }


        /// <summary>
        /// Both reset overloads also reset the trail, so the move back to the reset point is not
        /// drawn as a streak.
        /// </summary>
        public override void ResetObject()
        {
            base.ResetObject();
            StartCoroutine(ResetTrailRenderer());
        }

        public override void ResetObject(Vector2 addedOffset)
        {
            base.ResetObject(addedOffset);
            StartCoroutine(ResetTrailRenderer());
        }

        /// <summary>
        /// Sets the trail's time to zero so no trail is drawn across the reset jump, then after 0.1
        /// seconds restores the saved length so the trail shows again from the new position.
        /// </summary>
        private IEnumerator ResetTrailRenderer()
        {
            if (_trailRenderer != null)
            {
                float trailTime = _trailRenderer.time;
                _trailRenderer.time = 0;

                yield return new WaitForSeconds(0.1f);
                _trailRenderer.time = trailTime;
            }
        }
    }
}
