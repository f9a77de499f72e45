/*
 * Holds one character card's numbers for a match: level, attack, defense and status values, its
 * own team and the opposing team. It also exposes signals that other code can subscribe to for
 * turn start and end, before and after attacks, damage taken and death. The constructor records
 * the card, level, teams, display name and ability index, and sets none of the combat stats.
 * Attack changes are measured against a stored default, so bonuses or penalties take the larger
 * value instead of adding up.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    public class MatchStatsCard
    {
        public int Level;
        public int Initiative;
        public CharacterCardID card;
        public Screens.LevelScreen.LevelTeamController Team;
        public Screens.LevelScreen.LevelTeamController OponentTeam;
        public MatchStatsCard SelectedTargetCard;
        
        public int Attack;
        public PlayerAttackType AttackType;
        public int DefensePriority;
        public int AttacksNum;
        public int TauntBreak;
        public bool IgnoreTaunt;
        public bool StealthHunter;

        public int Health;
        public int MaxHealth;
        public int Armor;
        public int Shield;
        public int LifeDrain;
        public int Spike;
        public int Poison;
        public int Stun;
        public string AltName = string.Empty;
        
        /// <summary>
        /// Switches left for this round; ResetSwitch copies FullSwitchLeft back into it.
        /// </summary>
        public int SwitchLeft = 1;
        public int FullSwitchLeft = 1;
        public int AbilitySelected;

        public bool UsedTeammateBonus;

        public PlayerClassTag Class;

        private int _DefaultArmor;
        private int _DefaultAttack;
        
        /// <summary>
        /// Readonly and created once, so subscriptions made through the properties below stay in
        /// place for the card's lifetime.
        /// </summary>
        private readonly Signal _signalOnStartRound = new Signal();
        private readonly Signal _signalOnEndRound = new Signal();
        private readonly Signal _signalBeforeDie = new Signal();
        private readonly Signal _signalBeforeAttack = new Signal();
        private readonly Signal _signalAfterAttack = new Signal();
        private readonly Signal<int> _signalAfterTakeDamage = new Signal<int>();
        private System.Collections.Generic.List<SpecialAbility> _cardAbilities;

        #region Constructors

        public MatchStatsCard( CharacterCardID card, int level, Screens.LevelScreen.LevelTeamController player,
            Screens.LevelScreen.LevelTeamController oponent, string Name, int AbilityIndex)
        {
            this.card = card;
            Level = level;
            Team = player;
            OponentTeam = oponent;

            CardUpgradeConstants.FootballLevelStats cardStats = CardUpgradeConstants.GetFootballLevelStats( card, Level );
            CharacterCardDefinition cardDef = Singleton<LeveledCardPresets>.Instance.GetCardDefinition( card );

            AltName = Name;
            AbilitySelected = AbilityIndex;
            
            _cardAbilities = new System.Collections.Generic.List<SpecialAbility>();

            _DefaultArmor = Armor;
        }

        public Signal SignalOnStartTurn => _signalOnStartRound;
        public Signal SignalOnEndTurn => _signalOnEndRound;
        public Signal SignalBeforeDie => _signalBeforeDie;
        public Signal SignalBeforeAttack => _signalBeforeAttack;
        public Signal SignalAfterAttack => _signalAfterAttack;
        public Signal<int> SignalAfterTakeDamage => _signalAfterTakeDamage;

        /// <summary>
        /// GetAttackValueToAdd never lets Attack drop below this floor.
        /// </summary>
        public int GetMminimalAttackValue()
        {
            return 1;
        }

        public int GetAddedAttackValue()
        {
            return Attack - _DefaultAttack;
        }

        /// <summary>
        /// Returns the change to apply to Attack so that the total bonus becomes the larger one
        /// rather than the sum. With a default of 5 and Attack 7 (bonus 2), a +3 returns 1 and a +1
        /// returns 0; with no bonus, a +3 returns 3.
        /// </summary>
        public int GetAttackValueToAdd(int value)
        {
            int currentAddition = GetAddedAttackValue();
            if (value > 0)
            {
                return currentAddition > 0 ? Mathf.Max(value - currentAddition, 0) : value;
            }

            // Penalties work the same way: with Attack 3 against a default of 5, a -3 returns -1.
            // The result is then raised so that Attack stays at least 1. For example, with Attack
            // 2 at its default, a -5 returns -1.
            int maxAddition = currentAddition < 0 ? Mathf.Min(value - currentAddition, 0) : value;
            return Mathf.Max(GetMminimalAttackValue() - Attack, maxAddition);
        }

        public void ResetSwitch()
        {
            SwitchLeft = FullSwitchLeft;
        }
        #endregion
    }
}
