/*
 * Holds a strategy's tunable AI values as an asset created from the editor's asset menu. AStrategy
 * shows one through its Setup field, and the editor attributes bound each value, for example the
 * jump and kick probabilities to 0 to 1.
 */
using DorlaVia.DataStructures.MinMax;
using UnityEngine;

namespace Assets.Scripts.AI
{
	
    [CreateAssetMenu(fileName = "AISetup", menuName = "DorlaVia/PlayerAI/Strategy/AISetup")]
    public class AISetup : ScriptableObject
	{
        public float CharacterBaseHeight = 1.2f;

        [MinMax(0f, 1f)]
        public MinMaxPair IdleDistFromNet = new MinMaxPair(0.1f,0.25f);
        [MinMax(-2f, 10f)]
        public MinMaxPair JumpAtBallHeight = new MinMaxPair(1f, 3.5f);
        [Range(0f, 5f)]
        public float OffsetFromTheBall = 1.2f;
        [Range(0f, 10f)]
        public float JumpAtBallDistance = 2f;

        [Range(0f, 1f)]
        public float JumpProbability = 0.2f;

        [Range(0f, 1f)]
        public float KickProbability = 0.14f;

        public AISetup()
        {
        }

        /// <summary>
        /// Sets every tuning value except CharacterBaseHeight, which keeps its field default of
        /// 1.2.
        /// </summary>
        public AISetup(MinMaxPair idleDistFromNet, MinMaxPair jumpAtBallHeight, float offsetFromTheBall, float jumpAtBallDistance, float jumpProbability, float kickProbability)
        {
            IdleDistFromNet = idleDistFromNet;
            JumpAtBallHeight = jumpAtBallHeight;
            OffsetFromTheBall = offsetFromTheBall;
            JumpAtBallDistance = jumpAtBallDistance;
            JumpProbability = jumpProbability;
            KickProbability = kickProbability;
        }
    }
}
