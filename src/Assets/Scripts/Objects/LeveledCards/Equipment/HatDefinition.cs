/*
 * Hat definition whose IHasLeveledStats methods forward to the base equipment formulas, so calls
 * through the interface and direct calls give the same rounded-up values.
 */
using System;
using Assets.Scripts.Data.Character;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Equipment
{
    [Serializable]
    public class HatDefinition : ABaseEquipmentDefinition<HatID, HatDefinition>, IHasLeveledStats
    {
        int IHasLeveledStats.GetAttackAtLevel(int level)
        {
            return this.GetAttackAtLevel(level);
        }

        int IHasLeveledStats.GetJumpAtLevel(int level)
        {
            return this.GetJumpAtLevel(level);
        }

        int IHasLeveledStats.GetSpeedAtLevel(int level)
        {
            return this.GetSpeedAtLevel(level);
        }
    }
}
