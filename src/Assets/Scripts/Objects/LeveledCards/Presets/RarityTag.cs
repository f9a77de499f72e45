/*
 * Card rarity levels, numbered upward from Common at 0 to Hero at 4.
 */
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public enum RarityTag
    {
        Common,
        Rare,
        Epic,
        Legendary,
        Hero
    }
}
