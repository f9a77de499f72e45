/*
 * Shared base for hat and accessory definitions. It adds flat Attack, Jump and Speed bonuses and
 * scales all three by level with the same multiplier.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Equipment
{
    [System.Serializable]
    public class ABaseEquipmentDefinition<TID, TSelf> : ABaseCardDefinition<TID, TSelf>
        where TSelf : ABaseEquipmentDefinition<TID, TSelf>
    {
        public int Attack;
        public int Jump;
        public int Speed;

        /// <summary>
        /// Reports a single bonus stat, checked in the order Attack, Jump, Speed; the first
        /// positive one wins. Speed is the fallback even when it is zero. Icon and label come from
        /// the LeveledCardPresets singleton.
        /// </summary>
        public void GetBonusStatInfo(out Sprite icon, out string name, out int value)
        {
            if (Attack > 0)
            {
                icon = Singleton<LeveledCardPresets>.Instance.StatIconKick;
                name = Singleton<LeveledCardPresets>.Instance.KickTerm.Term;
                value = Attack;
            }
            else if (Jump > 0)
            {
                icon = Singleton<LeveledCardPresets>.Instance.StatIconJump;
                name = Singleton<LeveledCardPresets>.Instance.JumpTerm.Term;
                value = Jump;
            }
            else
            {
                icon = Singleton<LeveledCardPresets>.Instance.StatIconSpeed;
                name = Singleton<LeveledCardPresets>.Instance.SpeedTerm.Term;
                value = Speed;
            }
        }

        /// <summary>
        /// Rounds up, so any fractional result gains a point: a multiplier of 1.1 on base 5 gives
        /// 5.5, returned as 6.
        /// </summary>
        public int GetAttackAtLevel(int level)
        {
            return Mathf.CeilToInt(CardUpgradeConstants.GetStatMultiplierByLevel(level) * Attack);
        }

        public int GetJumpAtLevel(int level)
        {
            return Mathf.CeilToInt(CardUpgradeConstants.GetStatMultiplierByLevel(level) * Jump);
        }

        public int GetSpeedAtLevel(int level)
        {
            return Mathf.CeilToInt(CardUpgradeConstants.GetStatMultiplierByLevel(level) * Speed);
        }
    }
}
