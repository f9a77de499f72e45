/*
 * Anything that carries a match player's stats: the player's intelligence during a match and the
 * card preset in a scene. The kick maths and the player's movement read the stats through it.
 */
namespace Assets.Scripts.Objects.LeveledCards.Stats
{
    public interface IPlayerStatsHolder
    {
        /// <summary>
        /// The stats in force now; null while none are set, which the kick maths treat as "no kick".
        /// </summary>
        PlayerStats PlayerStats { get; }
    }
}
