/*
 * Lists the perk kinds, which PerkSpriteAndID uses as its key for sprites.
 */
using Assets.Scripts.Utils.I2Utils;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public enum PerkID
    {
        /// <summary>
        /// Undefined is 0, so an unset PerkID field reads as Undefined.
        /// </summary>
        Undefined,
        PerkFireball,
        PerkBigBall,
        PerkBubbleGum,
        PerkFart,
        PerkFist,
        PerkGoalExpand,
        PerkGoalShrink,
        PerkGrow,
        PerkGypsum,
        PerkFreeze,
        PerkJump,
        PerkSlow,
        PerkSpeed,
        PerkStrength,
        PerkShrinkOpponent
    }
}
