/*
 * What a brain or strategy knows of the player it drives: its side and the pitch width, the play
 * time, the controls it writes and the player's state.
 */
namespace Assets.Scripts.AI
{
    public interface IPlayerIntelligence
    {
        FieldSide FieldSide { get; }

        float FieldWidth { get; }

        /// <summary>
        /// Seconds of play so far.
        /// </summary>
        float PlayTime { get; }

        IPlayerControls PlayerControls { get; }

        IPlayerStateProvider PlayerState { get; }
    }
}
