/*
 * Computes kick vectors for one player and applies them to the ball. Callers must run UpdateReach
 * first, because it alone sets the in-range flag that UpdateKick, UpdateKickHighLow and
 * UpdateKickHighLow_New check before they build KickResult. Each kick method hands its result to
 * the BallController only when the shared cooldown has run out, then restarts the cooldown.
 * Initialize stores the base strength, nerf and goal height, and UpdateParameters uses the score
 * difference to set the target height and trajectory peak for the high kick. FixedUpdate counts
 * down the cooldown, and a match event turns ball drag off while a last kicker is recorded.
 */
using Assets.Scripts.AI;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Objects.LeveledCards.Stats;
using Assets.Scripts.SoccerMatchManager;
using System;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    public class KickCalculator : MonoBehaviour
    {
        // reference
        public GameObject Ball;
        public MatchManager MatchManager;

        /// <summary>
        /// If the player is on the left side, this value is true.
        /// </summary>
        [Space(10)]
        public bool Inverted = false;
        /// <summary>
        /// If the ball is correctly positioned for kicking.
        /// </summary>
        private bool _inRange = false;
        /// <summary>
        /// Only UpdateReach writes the backing flag, and no kick method fires while it is false.
        /// </summary>
        public bool InRange { get { return _inRange; } }
        /// <summary>
        /// Value of the result kick strength.
        /// </summary>
        public float KickStrengthResult { private set; get; }

        /// <summary>
        /// Scratch vector that Set and Normalize change in place on every call.
        /// </summary>
        private Vector2 _kickDirection = new Vector2();
        private BallController _ballController;
        private Rigidbody2D _ballRigidbody;
        /// <summary>
        /// Cooldown shared by all three kick methods: set to KickDelay after a kick and counted
        /// down to zero in FixedUpdate. A kick fires only while it is zero or below.
        /// </summary>
        private float _currentKickDelay;
        [HideInInspector]
        public float KickAngle;
        /// <summary>
        /// Fixed low-kick vector for UpdateKickHighLow_New, scaled by kick strength and chance
        /// modifier; its x is negated when Inverted is false.
        /// </summary>
        [SerializeField] private Vector2 _lowKickVector = new Vector2(0.3f, 0.1f);
        /// <summary>
        /// End result of the calculation.
        /// </summary>
        [HideInInspector]
        public Vector2 KickResult;
        /// <summary>
        /// Strength of kicking up.
        /// This vector solves mutli-angle lifiting.
        /// </summary>
        private Vector2 _kickYComponent;
        /// <summary>
        /// Strength of kicking forward.
        /// </summary>
        private Vector2 _kickXComponent;
        
        
        /// <summary>
        /// Set by Initialize. UpdateParameters compares it, plus the score offset, against
        /// MinKickWithMaxGoalHeight and 1, so it is treated as a 0..1 value.
        /// </summary>
        private float _baseKickStrength;
        /// <summary>
        /// Drag read in Start and restored when no player is recorded as the last kicker.
        /// </summary>
        private float _origBallLinearDrag;

        /// <summary>
        /// The fields below feed the high kick in UpdateKickHighLow_New. _trajectoryPeakY and
        /// _targetGoalHeight are heights above the floor, recomputed by UpdateParameters and only
        /// displayed in the inspector.
        /// </summary>
        [HeaderAttribute("NewApproach")]
        [SerializeField]
        [DorlaVia.EditorUtils.EditorAtributes.DisableInInspector]
        private float _trajectoryPeakY = 2.5f;
        public float MinTrajectoryPeakY = 2.5f;
        public float MaxTrajectoryPeakY = 4f;

        [SerializeField]
        [DorlaVia.EditorUtils.EditorAtributes.DisableInInspector]
        private float _targetGoalHeight = 2f;
        public float MinTargetGoalHeight = 1.5f;
        /// <summary>
        /// Set only in Initialize, to the goal height plus MaxTargetGoalHeightOffset; it stays 0
        /// until then.
        /// </summary>
        private float _maxTargetGoalHeight;
        public float MaxTargetGoalHeightOffset = 1.5f;
        /// <summary>
        /// Offset strength at which the target height reaches its maximum and the trajectory peak
        /// is highest. For example, with 0.75 a strength of 0.375 puts the target halfway between
        /// MinTargetGoalHeight and the maximum.
        /// </summary>
        [Range(0, 1)]
        public float MinKickWithMaxGoalHeight = 0.75f;
        /// <summary>
        /// Largest amount taken off the target height, reached when a nerf below 1 is active and
        /// the score difference gives no relief.
        /// </summary>
        public float MaxTargetOffsetFromNerf = 10f;

        private float _nerfMultiplier = 1f;

        /// <summary>
        /// Added per goal of score difference as seen from this side. Non-inverted with ScoreLeft 2
        /// and ScoreRight 0 gives dif 2 and +0.036; Inverted gives -0.036.
        /// </summary>
        private const float KickStrengthChangePerGoal = 0.018f;

        public float KickDelay = 0.5f;
        public float ParabolaHeightTransitionScale = 0.5f;

        /// <summary>
        /// Ball must be assigned by now. OnLastPlayerKickedChanged writes drag through the
        /// Rigidbody2D cached here.
        /// </summary>
        private void Start()
        {
            _ballController = Ball.GetComponent<BallController>();
            _ballRigidbody = Ball.GetComponent<Rigidbody2D>();
            _origBallLinearDrag = _ballRigidbody.drag;
        }

        private void OnEnable()
        {
            MatchManager.OnLastPlayerKickedChanged.AddListener(OnLastPlayerKickedChanged);
        }

        private void OnDisable()
        {
            MatchManager.OnLastPlayerKickedChanged.RemoveListener(OnLastPlayerKickedChanged);
        }

        /// <summary>
        /// Must run before any high kick, because it is the only place _maxTargetGoalHeight is set;
        /// it also applies the current score at once.
        /// </summary>
        public void Initialize(float kickStrength, float brankaHeight, float nerfMultiplier = 1f)
        {
            _baseKickStrength = kickStrength;
            _nerfMultiplier = nerfMultiplier;
            _maxTargetGoalHeight = brankaHeight + MaxTargetGoalHeightOffset;
            UpdateParameters();
        }


        public void UpdateParameters()
        {
            // Score difference from this side's view; Inverted flips its sign.
            int dif = (Inverted ? -1 : 1) * (MatchManager.ScoreLeft - MatchManager.ScoreRight);
            float strengthOffset = dif * KickStrengthChangePerGoal;
            float nerfNormalized = 1f;
            float targetGoalOffsetFromNerf = 0f;
            if (_nerfMultiplier < 1f)
            {
                // Mathf.Lerp clamps t to 0..1, so dif of 0 or below keeps the full nerf and dif of
                // 4 or more removes it. Example: nerf 0.5 and dif 2 give nerfNormalized 0.75 and a
                // height offset of Lerp(10, 0, 0.75) = 2.5.
                nerfNormalized = Mathf.Lerp(_nerfMultiplier, 1f, dif / 4f);
                targetGoalOffsetFromNerf = Mathf.Lerp(MaxTargetOffsetFromNerf, 0f, nerfNormalized);
            }
            float kickStrengthOffsetted = _baseKickStrength + strengthOffset;
            // InverseLerp clamps, so any strength at or above MinKickWithMaxGoalHeight gives the
            // maximum target height, before the nerf offset is subtracted.
            float targetNormalized = Mathf.InverseLerp(0f, MinKickWithMaxGoalHeight, kickStrengthOffsetted);
            _targetGoalHeight = Mathf.Lerp(MinTargetGoalHeight, _maxTargetGoalHeight, targetNormalized)
                                - targetGoalOffsetFromNerf;

            float trajInput = 0f;
            // The peak input rises from 0 at strength 0 to 1 at MinKickWithMaxGoalHeight, then
            // falls back to 0 at strength 1. Example with 0.75: strength 0.875 gives 1 - 0.5 =
            // 0.5, so the peak is Lerp(2.5, 4, 0.5) = 3.25.
            if (kickStrengthOffsetted < MinKickWithMaxGoalHeight)
            {
                trajInput = Mathf.InverseLerp(0f, MinKickWithMaxGoalHeight, kickStrengthOffsetted);
            }
            else
            {
                trajInput = 1 - Mathf.InverseLerp(MinKickWithMaxGoalHeight, 1f, kickStrengthOffsetted);
            }
            // The nerf also lowers the peak. The peak can end up below the target height, which
            // UpdateKickHighLow_New corrects with its Max.
            _trajectoryPeakY = nerfNormalized * Mathf.Lerp
                (MinTrajectoryPeakY, MaxTrajectoryPeakY, trajInput);
        }

        /// <summary>
        /// The kick direction is the normalized vector from the kick origin to the ball, plus a
        /// lift term that grows with horizontal distance, and move input picks low or high scaling.
        /// The vectors are recomputed on every call while in range, but Normal is returned only
        /// when Kick input is set and the cooldown is over.
        /// </summary>
        public KickType UpdateKick(IPlayerStateProvider playerState, IPlayerControls playerControls, IPlayerStatsHolder playerStatsHolder)
        {
            PlayerStats playerStats = playerStatsHolder.PlayerStats;
            if (playerStats == null)
            {
                return KickType.None;
            }

            float distanceX, distanceY, originX, originY;
            Vector3 ballPos = Ball.transform.position;
            Vector3 playerPos = playerState.Position;
            if (Inverted)
            {
                // On the inverted side the origin is mirrored to the player's left. UpdateReach
                // accepts only distanceX between 0 and KickXReach here, so distanceX is positive.
                originX = playerPos.x - playerStats.KickOrigin.x;
                originY = playerPos.y + playerStats.KickOrigin.y;
                distanceX = ballPos.x - originX;
                distanceY = ballPos.y - originY;
                if (_inRange)
                {
                    _kickDirection.Set(distanceX, distanceY); //make a direction vector
                    _kickDirection.Normalize(); //normalize it so it isn't dependent on ball + player distance
                    _kickXComponent = _kickDirection * playerStats.KickStrength;

                    _kickYComponent =
                        (playerStats.NoDistanceVector + playerStats.LiftVectorDelta * distanceX)
                        * playerStats.KickStrength;

                    // Only y is negated on this side, while the other branch negates x too, which
                    // mirrors the lift horizontally.
                    _kickYComponent.Set(_kickYComponent.x, -_kickYComponent.y);

                    // Here moving right means low and moving left means high; the other branch
                    // swaps them. The two ifs are independent, so holding both applies both
                    // scalings.
                    if (playerControls.MoveRight)
                    {
                        _kickXComponent *= playerStats.LowKickXComponent;
                        _kickYComponent *= playerStats.LowKickYComponent;
                    }
                    if (playerControls.MoveLeft)
                    {
                        _kickXComponent *= playerStats.HighKickXComponent;
                        _kickYComponent *= playerStats.HighKickYComponent;
                    }


                    // Strength falls linearly from 1 with the ball at the origin to
                    // KickStrengthAtFullDistance at KickXReach. Example: reach 2, full-distance
                    // 0.4 and distanceX 1 give 1 - 0.5 * 0.6 = 0.7.
                    KickStrengthResult = 1 - (distanceX / playerStats.KickXReach) *
                        (1 - playerStats.KickStrengthAtFullDistance);

                    KickResult = (_kickXComponent + _kickYComponent) * KickStrengthResult;

                    // Atan2 gives radians; the angle only updates while in range.
                    KickAngle = Mathf.Atan2(KickResult.y, KickResult.x);
                }
            }
            else
            {
                // Here the origin lies to the player's right. In range, distanceX is between
                // -KickXReach and 0, hence the -distanceX below.
                originX = playerPos.x + playerStats.KickOrigin.x;
                originY = playerPos.y + playerStats.KickOrigin.y;
                distanceX = ballPos.x - originX;
                distanceY = ballPos.y - originY;
                if (_inRange)
                {
                    _kickDirection.Set(distanceX, distanceY); //make a direction vector
                    _kickDirection.Normalize(); //normalize it so it isn't dependent on ball + player distance
                    _kickXComponent = _kickDirection * playerStats.KickStrength;

                    _kickYComponent =
                        (playerStats.NoDistanceVector + playerStats.LiftVectorDelta * -distanceX)
                        * playerStats.KickStrength;

                    _kickYComponent.Set(-_kickYComponent.x, -_kickYComponent.y);

                    if (playerControls.MoveLeft)
                    {
                        _kickXComponent *= playerStats.LowKickXComponent;
                        _kickYComponent *= playerStats.LowKickYComponent;
                    }
                    if (playerControls.MoveRight)
                    {
                        _kickXComponent *= playerStats.HighKickXComponent;
                        _kickYComponent *= playerStats.HighKickYComponent;
                    }


                    // Same falloff as the inverted branch, using -distanceX, which is positive in
                    // range.
                    KickStrengthResult = 1 - (-distanceX / playerStats.KickXReach) *
                        (1 - playerStats.KickStrengthAtFullDistance);

                    KickResult = (_kickXComponent + _kickYComponent) * KickStrengthResult;

                    KickAngle = Mathf.Atan2(KickResult.y, KickResult.x);
                }
            }
            // Kick input is cleared only when a kick happens. During the cooldown it stays set, so
            // the kick fires as soon as the delay ends if the ball is still in range.
            if (_inRange && playerControls.Kick && _currentKickDelay <= 0)
            {
                playerControls.Kick = false;
                _ballController.KickBall(KickResult);
                _currentKickDelay = KickDelay;
                return KickType.Normal;
            }
            return KickType.None;
        }

        /// <summary>
        /// Projectile launch velocity that peaks at the given height and lands on target. The rise
        /// time is sqrt(-2h/g) and the fall time is sqrt(2(dy-h)/g), and vx is the horizontal
        /// distance over their sum. Example: g -10, ball at (0, 0), peak 5, target (10, 0) give vy
        /// 10, both times 1, and vx 5.
        /// </summary>
        private Vector2 GetInitialVelocity(Vector3 ballPosition, Vector2 target, float height, float gravity)
        {
            //Based on https://forum.unity.com/threads/calculate-velocity-needed-to-throw-object-to-a-point.463161/
            float displacementX = target.x - ballPosition.x;
            float displacementY = target.y - ballPosition.y;
            // Height becomes the peak's rise above the ball. The 0.01 floor keeps vertical speed
            // and rise time above zero when the ball is at or above the peak.
            height -= ballPosition.y;
            if (height < 0.01f)
                height = 0.01f;

            // gravity is negative (gravity scale times Physics2D.gravity.y), so the root argument
            // is positive.
            float velocityY = Mathf.Sqrt(-2 * gravity * height);
            // dy - h is negative while the peak is above the target and gravity is negative, so
            // the second root stays real; the caller keeps the peak at least 0.001 above the
            // target.
            float velocityX = displacementX / (Mathf.Sqrt(-2 * height / gravity) + Mathf.Sqrt(2 * (displacementY - height) / gravity));
            
            return new Vector2(velocityX, velocityY);
        }

        /// <param name="fieldWidth">Horison-tal span of the field (full, -= 3f).</param>
        /// <param name="floorHeight">Floor height. Not floor offset, but actual Y coordinate of the filed floor.</param>
        public KickType UpdateKickHighLow_New(IPlayerStateProvider playerState, IPlayerControls playerControls, IPlayerStatsHolder playerStatsHolder,
            float fieldWidth, float floorHeight)
        {
            // Returns before UpdateParameters, so the score-based parameters are recomputed only
            // when a high or low kick is requested in range.
            if (!_inRange || (!playerControls.KickHigh && !playerControls.KickLow))
            {
                return KickType.None;
            }

            UpdateParameters();

            PlayerStats playerStats = playerStatsHolder.PlayerStats;
            if (playerStats == null)
            {
                return KickType.None;
            }

            // Low wins when both inputs are set: the fixed vector is used here, yet res below
            // still reports High.
            if (playerControls.KickLow)
            {
                KickResult = _lowKickVector * playerStats.KickStrength * playerStats.KickChanceModifier;
                if (!Inverted)
                {
                    KickResult.x *= -1;
                }
            }
            else
            {
                float halfFieldLength = fieldWidth * 0.5f;
                Vector3 ballPos = Ball.transform.position;
                // Ball x is measured against half the field times ParabolaHeightTransitionScale,
                // bounded to -1..1, flipped for Inverted, then mapped to 0..1. Example: field 20
                // and scale 0.5 give a divisor of 5, and ball x 2.5 gives 0.5, then 0.75.
                float transformedTimeInput = MathHelper.Limit
                    (ballPos.x / (halfFieldLength * ParabolaHeightTransitionScale),
                    -1, 1);
                if (Inverted)
                    transformedTimeInput *= -1;
                transformedTimeInput = (transformedTimeInput + 1) / 2;

                var peakY = floorHeight + _trajectoryPeakY;
                var targetHeight = floorHeight + _targetGoalHeight;

                // The +0.01 keeps dif positive when the peak equals the target. Max keeps the peak
                // at least 0.001 above the target, even when the nerf pushed it lower, so the
                // launch math stays real.
                float dif = peakY - targetHeight + 0.01f;
                // With an input of 0 the peak sits just above the target, a flat shot; with 1 it
                // reaches the full trajectory peak.
                peakY = Mathf.Max(targetHeight + 0.001f, targetHeight + dif * transformedTimeInput);

                // Aims at the far goal line: x = +halfField when Inverted, -halfField otherwise,
                // at the target height.
                int sign = Inverted ? 1 : -1;
                float halfFieldLengthSigned = halfFieldLength * sign;

                KickResult = GetInitialVelocity(ballPos, new Vector2(halfFieldLengthSigned,
                    targetHeight),
                    peakY,
                    _ballController.GetGravityScale() * Physics2D.gravity.y
                    );
            }

            if (_currentKickDelay <= 0)
            {
                // Read before the inputs are cleared; with both inputs set it reports High.
                KickType res = playerControls.KickHigh ? KickType.High : KickType.Low;
                bool isLowKick = playerControls.KickLow;
                playerControls.KickHigh = false;
                playerControls.KickLow = false;

                // The low vector goes through KickBall, while the computed launch velocity goes to
                // KickBallVelocity.
                if (isLowKick)
                {
                    _ballController.KickBall(KickResult);
                }
                else
                {
                    _ballController.KickBallVelocity(KickResult);
                }
                _currentKickDelay = KickDelay;

                return res;
            }

            return KickType.None;
        }

        /// <summary>
        /// Like UpdateKick, but the direction is just ±1 on x toward the ball's side,
        /// KickLow/KickHigh rather than movement choose the scaling, and it returns High or Low.
        /// </summary>
        public KickType UpdateKickHighLow(IPlayerStateProvider playerState, IPlayerControls playerControls, IPlayerStatsHolder playerStatsHolder)
        {
            if (!_inRange || (!playerControls.KickHigh && !playerControls.KickLow))
            {
                return KickType.None;
            }

            PlayerStats playerStats = playerStatsHolder.PlayerStats;
            if (playerStats == null)
            {
                return KickType.None;
            }

            float sign, distanceX, originX;
            Vector3 ballPos = Ball.transform.position;
            Vector3 playerPos = playerState.Position;
            if (Inverted)
            {
                originX = playerPos.x - playerStats.KickOrigin.x;
                distanceX = ballPos.x - originX;
                // Always 1 in range here, because UpdateReach requires positive distanceX; in the
                // other branch it is -1.
                sign = distanceX < 0 ? -1 : 1;
                _kickDirection.Set(sign, 0); //make a direction vector
                _kickXComponent = _kickDirection * playerStats.KickStrength;

                _kickYComponent =
                    (playerStats.NoDistanceVector + playerStats.LiftVectorDelta * distanceX)
                    * playerStats.KickStrength;

                _kickYComponent.Set(_kickYComponent.x, -_kickYComponent.y);

                if (playerControls.KickLow)
                {
                    _kickXComponent *= playerStats.LowKickXComponent;
                    _kickYComponent *= playerStats.LowKickYComponent;
                }
                if (playerControls.KickHigh)
                {
                    _kickXComponent *= playerStats.HighKickXComponent;
                    _kickYComponent *= playerStats.HighKickYComponent;
                }

                KickStrengthResult = 1 - (distanceX / playerStats.KickXReach) *
                                     (1 - playerStats.KickStrengthAtFullDistance);

                KickResult = (_kickXComponent + _kickYComponent) * KickStrengthResult;

                KickAngle = Mathf.Atan2(KickResult.y, KickResult.x);
            }
            else
            {
                originX = playerPos.x + playerStats.KickOrigin.x;
                distanceX = ballPos.x - originX;
                sign = distanceX < 0 ? -1 : 1;
                _kickDirection.Set(sign, 0); //make a direction vector
                _kickXComponent = _kickDirection * playerStats.KickStrength;

                _kickYComponent =
                    (playerStats.NoDistanceVector + playerStats.LiftVectorDelta * -distanceX)
                    * playerStats.KickStrength;

                _kickYComponent.Set(-_kickYComponent.x, -_kickYComponent.y);

                if (playerControls.KickLow)
                {
                    _kickXComponent *= playerStats.LowKickXComponent;
                    _kickYComponent *= playerStats.LowKickYComponent;
                }
                if (playerControls.KickHigh)
                {
                    _kickXComponent *= playerStats.HighKickXComponent;
                    _kickYComponent *= playerStats.HighKickYComponent;
                }


                KickStrengthResult = 1 - (-distanceX / playerStats.KickXReach) *
                                     (1 - playerStats.KickStrengthAtFullDistance);

                KickResult = (_kickXComponent + _kickYComponent) * KickStrengthResult;

                KickAngle = Mathf.Atan2(KickResult.y, KickResult.x);
            }

            // Both kick inputs stay set during the cooldown, so the kick fires once the delay ends
            // if still in range.
            if (_currentKickDelay <= 0)
            {
                KickType res = playerControls.KickHigh ? KickType.High : KickType.Low;
                playerControls.KickHigh = false;
                playerControls.KickLow = false;
                _ballController.KickBall(KickResult);
                _currentKickDelay = KickDelay;

                return res;
            }

            return KickType.None;
        }

        /// <summary>
        /// The ball is in reach when it lies strictly within KickXReach on the kicking side of the
        /// origin (exactly at the origin is out) and within KickYReach above or below. With null
        /// stats the previous flag is kept.
        /// </summary>
        public void UpdateReach(IPlayerStateProvider playerState, IPlayerStatsHolder playerStatsHolder)
        {
            PlayerStats playerStats = playerStatsHolder.PlayerStats;
            if (playerStats == null)
            {
                return;
            }

            float distanceX, distanceY, originX, originY;
            Vector3 ballPos = Ball.transform.position;
            Vector3 playerPos = playerState.Position;
            if (Inverted)
            {
                originX = playerPos.x - playerStats.KickOrigin.x;
                originY = playerPos.y + playerStats.KickOrigin.y;
                distanceX = ballPos.x - originX;
                distanceY = ballPos.y - originY;
                _inRange = distanceX < playerStats.KickXReach && distanceX > 0 && Mathf.Abs(distanceY) < playerStats.KickYReach;
            }
            else
            {
                originX = playerPos.x + playerStats.KickOrigin.x;
                originY = playerPos.y + playerStats.KickOrigin.y;
                distanceX = ballPos.x - originX;
                distanceY = ballPos.y - originY;

                // Example: origin x 0.5 and ball x -0.5 give distanceX -1, which is in reach when
                // KickXReach is 1.5.
                _inRange = distanceX > -playerStats.KickXReach && distanceX < 0 && Mathf.Abs(distanceY) < playerStats.KickYReach;
            }

        }

        /// <summary>
        /// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the cooldown counts in
        /// seconds and is clamped at 0.
        /// </summary>
        private void FixedUpdate()
        {
            //update kick delay
            if (this._currentKickDelay > 0f)
            {
                _currentKickDelay -= Time.deltaTime;
                if (_currentKickDelay < 0f)
                {
                    this._currentKickDelay = 0f;
                }
            }
        }

        /// <summary>
        /// Drag is zero while any player is recorded as last kicker, and returns to the value
        /// cached in Start once that is cleared.
        /// </summary>
        private void OnLastPlayerKickedChanged()
        {
            if (MatchManager.LastPlayerKicked != null)
            {
                _ballRigidbody.drag = 0f;
            }
            else
            {
                _ballRigidbody.drag = _origBallLinearDrag;
            }
        }
    }

}
