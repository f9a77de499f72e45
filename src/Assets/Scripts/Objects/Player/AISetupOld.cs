/*
 * Holds serializable float settings with defaults for an AI player (horizontal speed and
 * precision, distances from the ball and net, jump height limits, jump and kick probabilities); it
 * has no behaviour of its own.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    [Serializable]
    public class AISetupOld
    {
        public float HorizontalPrecision = 0.2f;
        public float HorizontalSpeed = 5.0f;
        public float OffsetFromTheBall = 1;
        public float IdleDistFromNet = 0.15f;
        public float AttackDistFromNet = 0.8f;
        public float MaxJumpAtBallHeight = 1.2f;
        public float MinJumpAtBallHeight = -0.5f;
        public float JumpAtBallDistance = 2.2f;
        public float JumpProbability = 0.5f;
        public float KickProbability = 0.14f;
    }
}
