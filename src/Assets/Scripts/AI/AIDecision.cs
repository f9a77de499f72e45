/*
 * A plain value for one tick of AI input: the jump, low-kick and high-kick flags plus the X
 * position to walk toward. The default value has every flag false and TargetX set to zero.
 */
namespace Assets.Scripts.AI
{
    /// <summary>
    /// Represents a decision made by the player's AI
    /// Instances should be treated as immutable
    /// </summary>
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
