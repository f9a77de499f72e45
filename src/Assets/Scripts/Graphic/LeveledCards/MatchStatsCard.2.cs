/*
 * Per-match state of one character card: level, its team and the opposing team, combat numbers,
 * status counters, and signals other match code can subscribe to. The constructor records the card
 * ID, level, teams, display name and ability index, and captures the armor baseline. The attack
 * helpers measure bonuses against _DefaultAttack, so stacked buffs don't add beyond the largest
 * one and debuffs can't push attack below the minimum of 1.
 */
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Characters;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Objects.LevelItems;
using Strategy;
using strange.extensions.signal.impl;
using Signal = strange.extensions.signal.impl.Signal;
using IntSignal = strange.extensions.signal.impl.Signal<int>;

namespace Assets.Scripts.Graphic.LeveledCards {
    public class MatchStatsCard {
        public int Level;
        public int Initiative;
        public CharacterCardID card;
        public LevelTeamController Team;
        public LevelTeamController OponentTeam;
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
        public string AltName = string.Empty;
        public int Armor;
        public int Shield;
        public int LifeDrain;
        public int Spike;
        public int Poison;
        public int Stun;
        /// <summary>
        /// ResetSwitch copies FullSwitchLeft into SwitchLeft. Both start at 1.
        /// </summary>
        public int SwitchLeft = 1;
        public int FullSwitchLeft = 1;
        public int AbilitySelected;
        public bool UsedTeammateBonus;
        public PlayerClassTag Class;
        /// <summary>
        /// Captured in the constructor from Armor as it is at that moment.
        /// </summary>
        private int _DefaultArmor;
        /// <summary>
        /// Baseline that GetAddedAttackValue subtracts from Attack to get the current net bonus.
        /// </summary>
        private int _DefaultAttack;
        /// <summary>
        /// The signals are readonly, so subscribers attached through the properties are never lost
        /// to a replaced instance. The round fields are exposed under the Turn names.
        /// </summary>
        private readonly Signal _signalOnStartRound = new Signal();
        private readonly Signal _signalOnEndRound = new Signal();
        private readonly Signal _signalBeforeDie = new Signal();
        private readonly Signal _signalBeforeAttack = new Signal();
        private readonly Signal _signalAfterAttack = new Signal();
        private readonly IntSignal _signalAfterTakeDamage = new IntSignal();

        public MatchStatsCard(CharacterCardID card, int level, LevelTeamController player, LevelTeamController oponent, string Name, int AbilityIndex) {
            this.card = card;
            this.Level = level;
            this.Team = player;
            this.OponentTeam = oponent;
            var levelStats = CardUpgradeConstants.GetFootballLevelStats(card, this.Level);
            var cardDef = LeveledCardPresets.Instance.GetCardDefinition(card);
            this.AltName = Name;
            this.AbilitySelected = AbilityIndex;
            _DefaultArmor = this.Armor;
        }


        public Signal SignalOnStartTurn {
            get {
                return _signalOnStartRound;
            }
        }

        public Signal SignalOnEndTurn {
            get {
                return _signalOnEndRound;
            }
        }

        public Signal SignalBeforeDie {
            get {
                return _signalBeforeDie;
            }
        }
        public Signal SignalBeforeAttack {
            get {
                return _signalBeforeAttack;
            }
        }
        public Signal SignalAfterAttack {
            get {
                return _signalAfterAttack;
            }
        }
        public IntSignal SignalAfterTakeDamage {
            get {
                return _signalAfterTakeDamage;
            }
        }

        /// <summary>
        /// Lowest attack a debuff may leave.
        /// </summary>
        public int GetMminimalAttackValue() {
            return 1;
        }

        public int GetAddedAttackValue() {
            return Attack - _DefaultAttack;
        }

        /// <summary>
        /// Buff with net +3 already: +5 adds 2 and +2 adds 0. Debuff with net -2: -5 adds -3 and -1
        /// adds 0. Then the floor applies: with Attack 3, net 0 and -5, max(-2, -5) = -2, which
        /// leaves attack at 1.
        /// </summary>
        public int GetAttackValueToAdd(int value) {
            int curAdd = this.GetAddedAttackValue();
            if (value > 0) {
                return curAdd > 0
                       ? Mathf.Max(value - curAdd, 0)
                       : value;
            } else {
                int clampAdd = curAdd < 0
                               ? Mathf.Min(value - curAdd, 0)
                               : value;
                return Mathf.Max(-Attack + GetMminimalAttackValue(), clampAdd);
            }
        }

        public void ResetSwitch() {
            this.SwitchLeft = this.FullSwitchLeft;
        }
    }
}
