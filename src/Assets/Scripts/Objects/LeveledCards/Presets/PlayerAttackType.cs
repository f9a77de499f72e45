/*
 * Attack modes Normal, Splash and All, with Normal as default 0.
 */
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public enum PlayerAttackType
    {
        Normal,
        Splash,
        All
    }
}
