/*
 * Who controls a player in a match: the AI, or a human on an input channel (the 1 in the "Horz1",
 * "Jump1", ... input names).
 */
namespace Assets.Scripts.SoccerMatchManager
{
    public enum PlayerControlType
    {
        AI,
        Channel1
    }
}
