/*
 * Accessory definition whose IHasLeveledStats methods forward to the base equipment formulas. Code
 * holding the interface therefore gets the same rounded-up level multiplier as direct calls.
 */
using System;
using Assets.Scripts.Data.Character;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Equipment
{
    [Serializable]
    public class AccessoryDefinition : ABaseEquipmentDefinition<AccessoryID, AccessoryDefinition>, IHasLeveledStats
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
