/*
 * One match player's stats. The card's base strength, jump and speed (BaseStats, in the game units
 * of CardUpgradeConstants) give the values the match reads: stride acceleration and top speed, jump
 * force and kick strength. Each of these is its value at stat 0 plus a gain per stat point, scaled
 * by the boost a power-up effect sets and by the handicap an AI brain sets (both 1 when neutral).
 * The kick geometry (origin, reach, lift, high and low scaling) is tuning shared by every card.
 * The chance modifiers scale how often an AI strategy decides to kick or jump.
 */
using System;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Stats
{
    [Serializable]
    public class PlayerStats
    {
        [SerializeField] private PlayerBaseStats _baseStats = new PlayerBaseStats();

        /// <summary>
        /// Impulse added on each physics step while a move input is held, at speed stat 0.
        /// </summary>
        [Header("Stride")]
        public float StrideAccelerationAtZero = 0.8f;
        public float StrideAccelerationPerSpeed = 0.02f;

        /// <summary>
        /// Horizontal speed limit at speed stat 0.
        /// </summary>
        public float StrideMaxVelocityAtZero = 4.5f;
        public float StrideMaxVelocityPerSpeed = 0.1f;

        /// <summary>
        /// Upward force applied over one physics step when a jump starts, at jump stat 0. With a
        /// body of mass 1, a 0.02 s step and a gravity scale of 1.25, 300 lifts the player about
        /// 1.5 units and 400 about 2.6 units.
        /// </summary>
        [Header("Jump")]
        public float JumpForceAtZero = 300f;
        public float JumpForcePerJump = 5f;

        /// <summary>
        /// Force of a kick at strength stat 0. A kick sets the ball's velocity to zero and adds the
        /// kick as a force, so with a ball of mass 1 and a 0.02 s step, 450 sends it off at 9 units
        /// a second.
        /// </summary>
        [Header("Kick")]
        public float KickStrengthAtZero = 450f;
        public float KickStrengthPerStrength = 10f;

        /// <summary>
        /// The point kicks start from, relative to the player's position, for a player facing left
        /// (the right side); the kick maths mirror x for the left side.
        /// </summary>
        public Vector2 KickOrigin = new Vector2(0.1f, -0.35f);

        /// <summary>
        /// How far in front of the kick origin the ball can be kicked, and how far above or below it.
        /// </summary>
        public float KickXReach = 1.1f;
        public float KickYReach = 0.6f;

        /// <summary>
        /// Share of the kick strength left when the ball is at the far end of the reach; at the origin
        /// the kick has full strength.
        /// </summary>
        [Range(0, 1)]
        public float KickStrengthAtFullDistance = 0.5f;

        /// <summary>
        /// Lift added to a kick, as a share of the kick strength, with the ball at the origin. It is
        /// stored as (forward, down): the kick maths negate y, so a negative y lifts the ball.
        /// </summary>
        public Vector2 NoDistanceVector = new Vector2(0f, -0.45f);

        /// <summary>
        /// Extra lift per unit of distance between the origin and the ball, stored like
        /// NoDistanceVector.
        /// </summary>
        public Vector2 LiftVectorDelta = new Vector2(0f, -0.15f);

        /// <summary>
        /// Scaling of the forward and lift parts of a low kick: harder and flatter.
        /// </summary>
        public float LowKickXComponent = 1.2f;
        public float LowKickYComponent = 0.3f;

        /// <summary>
        /// Scaling of the forward and lift parts of a high kick: softer and steeper.
        /// </summary>
        public float HighKickXComponent = 0.8f;
        public float HighKickYComponent = 1.8f;

        public PlayerBaseStats BaseStats
        {
            get { return _baseStats; }
        }

        /// <summary>
        /// Set by power-up effects (for example 0.5 halves the speed) and put back to 1 when the
        /// effect ends. Runtime state, not serialized.
        /// </summary>
        public float SpeedBoost { get; set; } = 1f;
        public float JumpBoost { get; set; } = 1f;
        public float KickBoost { get; set; } = 1f;

        /// <summary>
        /// Set by an AI brain from the score and the match's nerf; 1 leaves the stats as they are.
        /// </summary>
        public float SpeedHandicap { get; set; } = 1f;
        public float JumpHandicap { get; set; } = 1f;
        public float KickHandicap { get; set; } = 1f;

        /// <summary>
        /// Multiply an AI strategy's kick and jump probabilities; 1 leaves them as they are.
        /// </summary>
        public float KickChanceModifier { get; set; } = 1f;
        public float JumpChanceModifier { get; set; } = 1f;

        public float StrideAcceleration
        {
            get
            {
                return (StrideAccelerationAtZero + StrideAccelerationPerSpeed * _baseStats.BaseSpeed)
                       * SpeedBoost * SpeedHandicap;
            }
        }

        public float StrideMaxVelocity
        {
            get
            {
                return (StrideMaxVelocityAtZero + StrideMaxVelocityPerSpeed * _baseStats.BaseSpeed)
                       * SpeedBoost * SpeedHandicap;
            }
        }

        /// <summary>
        /// The jump's force (applied over one physics step), not a height in units; a higher force
        /// gives a higher jump.
        /// </summary>
        public float JumpHeight
        {
            get
            {
                return (JumpForceAtZero + JumpForcePerJump * _baseStats.BaseJump) * JumpBoost * JumpHandicap;
            }
        }

        public float KickStrength
        {
            get
            {
                return (KickStrengthAtZero + KickStrengthPerStrength * _baseStats.BaseStrength)
                       * KickBoost * KickHandicap;
            }
        }

        /// <summary>
        /// New stats with the default tuning and the base stats of the card at its current level.
        /// </summary>
        public static PlayerStats GetWithCurrentBaseStats(CharacterCardID cardID)
        {
            var playerStats = new PlayerStats();
            CardUpgradeConstants.FootballLevelStats levelStats = CardUpgradeConstants.GetFootballLevelStats(cardID);
            playerStats.BaseStats.SetBaseStats(levelStats.Attack, levelStats.Jump, levelStats.Speed);
            return playerStats;
        }
    }
}
