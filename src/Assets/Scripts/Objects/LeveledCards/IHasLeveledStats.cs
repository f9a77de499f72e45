/*
 * Lets a card report its attack, jump and speed values for a given level.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    public interface IHasLeveledStats
    {
        int GetAttackAtLevel(int level);
        int GetJumpAtLevel(int level);
        int GetSpeedAtLevel(int level);
    }
}
