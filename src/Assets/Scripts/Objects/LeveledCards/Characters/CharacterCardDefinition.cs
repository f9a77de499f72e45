/*
 * Asset describing one character card: name and team strings, avatar, class, size, default
 * ability, base Attack, Jump and Speed with a growth type per stat, an evolution target, and
 * special abilities that unlock at set levels. A stat at a given level comes from
 * CardUpgradeConstants.GetStatAtLevel, using the base value, the level, the card's rarity and that
 * stat's growth type.
 */
using Assets.Scripts.Objects.Ability;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Characters
{
    [CreateAssetMenu(fileName = "CardDefinition", menuName = "DorlaVia/Presets/Card Definition")]
    public class CharacterCardDefinition : ABaseCardDefinition<CharacterCardID, CharacterCardDefinition>, IHasLeveledStats
    {
        public string AliasName;
        public string TeamID;
        public string AliasTeam;

        public PlayerAvatarDefinition AvatarDefinition;
        
        public PlayerClassTag ClassTag;
        public float SizeMultiplier = 1;
        
        public AbilityType DefaultAbility = AbilityType.Boxer;

        public int Attack;
        public int Jump;
        public int Speed;

        public string AttackIncType;
        public string JumpIncType;
        public string SpeedIncType;

        public CharacterCardID Evolution;

        /// <summary>
        /// Private, so outside code reaches these entries only through the three internal methods
        /// below.
        /// </summary>
        [Space(10)]
        [SerializeField]
        private SpecialAbilityInfo[] SpecialAbilityAction;

        /// <summary>
        /// Returns the index of the first ability whose AviableFromlevel equals the level exactly.
        /// Returns -1 when nothing matches or no array is set, so a level between two unlock levels
        /// gives -1.
        /// </summary>
        internal int IndexUnlockedAbilityAtLevel(int level)
        {
            if (this.SpecialAbilityAction == null)
            {
                return -1;
            }

            for (int i = 0; i < this.SpecialAbilityAction.Length; i++)
            {
                if (this.SpecialAbilityAction[i].AviableFromlevel == level)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// An index past the end falls back to the first ability, so with two abilities index 5
        /// returns entry 0. Null is returned only for a missing or empty array.
        /// </summary>
        internal SpecialAbilityInfo GetSpecialAbility(int index)
        {
            if (this.SpecialAbilityAction == null || this.SpecialAbilityAction.Length == 0)
            {
                return null;
            }
            
            if (this.SpecialAbilityAction.Length > index)
            {
                return this.SpecialAbilityAction[index];
            }

            return this.SpecialAbilityAction[0];
        }

        internal void SetSpecialAbility(SpecialAbilityInfo[] specialAbilityInfo)
        {
            this.SpecialAbilityAction = specialAbilityInfo;
        }

        /// <summary>
        /// Unlike equipment stats, character stats also depend on rarity and on the per-stat growth
        /// type.
        /// </summary>
        public int GetAttackAtLevel(int level)
        {
            return CardUpgradeConstants.GetStatAtLevel(Attack, level, Rarity, AttackIncType);
        }

        public int GetJumpAtLevel(int level)
        {
            return CardUpgradeConstants.GetStatAtLevel(Jump, level, Rarity, JumpIncType);
        }

        public int GetSpeedAtLevel(int level)
        {
            return CardUpgradeConstants.GetStatAtLevel(Speed, level, Rarity, SpeedIncType);
        }
    }
}
