/*
 * Holds one AI tick's result from a strategy: whether to jump, low kick or high kick, and the
 * horizontal position to move toward.
 */
using UnityEngine;

namespace Assets.Scripts.AI
{
    public struct AIDecision
	{
        public bool Jump;
        public bool LowKick;
        public bool HighKick;
        public float TargetX;

        public AIDecision(bool jump, bool lowKick, bool highKick, float targetX)
        {
            Jump = jump;
            LowKick = lowKick;
            HighKick = highKick;
            TargetX = targetX;
        }
    }
}
