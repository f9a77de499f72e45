/*
 * Holds the tuning values a soccer strategy reads when it positions, jumps and kicks. The
 * parameterless constructor chains to the full one with the same numbers as the field
 * initializers, so both paths start from identical values. The probabilities are per-update
 * chances that BaseSoccerStrategy scales by the player's chance modifiers before rolling.
 */
using DorlaVia.DataStructures.MinMax;
using DorlaVia.EditorUtils.EditorAtributes;
using UnityEngine;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// AI setup data
    /// </summary>
    [CreateAssetMenu(fileName = "AISetup", menuName = "DorlaVia/PlayerAI/Strategy/AISetup")]
    public class AISetup : ScriptableObject
    {
        /// <summary>
        /// Initial setup
        /// </summary>
        public AISetup() : this(new MinMaxPair(0.1f, 0.25f), new MinMaxPair(1, 3.5f), 1.2f, 2f, 0.2f, 0.14f) { }

        /// <summary>
        /// Specific constructor for editing
        /// </summary>
        public AISetup(MinMaxPair idleDistFromNet, MinMaxPair jumpAtBallHeight, float offsetFromTheBall,
            float jumpAtBallDistance, float jumpProbability, float kickProbability)
        {
            // IdleDistFromNet is a fraction of the brain's FieldDeltaX. With an 18-unit span, the
            // default 0.1–0.25 puts the idle spot 1.8 to 4.5 units in from the player's own
            // border.
            IdleDistFromNet = idleDistFromNet;
            // JumpAtBallHeight is added to the player's FieldY in the jump check, so 1 to 3.5
            // means that many units above that level.
            JumpAtBallHeight = jumpAtBallHeight;
            OffsetFromTheBall = offsetFromTheBall;
            JumpAtBallDistance = jumpAtBallDistance;
            // Jump and kick chances are compared against a fresh random draw on every strategy
            // update, after they are multiplied by the stats' chance modifiers.
            JumpProbability = jumpProbability;
            KickProbability = kickProbability;
        }

        /// <summary>
        /// Base height of a character
        /// </summary>
        public float CharacterBaseHeight = 1.2f;
        
        /// <summary>
        /// Distance from center net in idle state
        /// Scale 0 (at the net) - 1 (at the middle of the field)
        /// </summary>
        [MinMax(0, 1)]
        public MinMaxPair IdleDistFromNet = new MinMaxPair(0.1f, 0.25f);

        /// <summary>
        /// At which height should the AI jump for its goal?
        /// </summary>
        [MinMax(-2, 10)]
        public MinMaxPair JumpAtBallHeight = new MinMaxPair(1f, 3.5f);

        /// <summary>
        /// How far should the opponent stand from ball
        /// </summary>
        [Range(0, 5)] 
        public float OffsetFromTheBall = 1.2f;

        /// <summary>
        /// Max distance from the ball at which should AI jump
        /// </summary>
        [Range(0, 10)] 
        public float JumpAtBallDistance = 2f;
        
        /// <summary>
        /// Jump probability (1 - generate decision every update cycle, 0 - never)
        /// </summary>
        [Range(0, 1)]
        public float JumpProbability = 0.2f;

        /// <summary>
        /// Kick probability (1 - generate decision every update cycle, 0 - never)
        /// </summary>
        [Range(0, 1)]
        public float KickProbability = 0.14f;
    }
}
