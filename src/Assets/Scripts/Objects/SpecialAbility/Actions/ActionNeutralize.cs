/*
 * Switches off the special ability of each target it is applied to and records who was affected,
 * so that Remove switches exactly those back on.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
    public class ActionNeutralize : AAction {
        private List<MatchPlayer> _affectedPlayers = new List<MatchPlayer>();

        public ActionNeutralize(
            SpecialAbility parentAbility, CharacterCardDefinition cardDef, int playerLevel
        ) : base( parentAbility, cardDef, playerLevel ) {
        }

        protected override void Apply( MatchPlayer target ) {
            if( null == target ) {
                return;
            }
            target.SpecialAbility.SetEnabled(false);

            // Skipping duplicates means a player hit twice is re-enabled once. Remove ignores its
            // targets argument, walks this list and then clears it, so a second Remove re-enables
            // nobody.
            if (!_affectedPlayers.Contains(target))
            {
                _affectedPlayers.Add(target);
            }
        }

        public override void Remove( MatchPlayer[] targets ) {
            foreach(var target in _affectedPlayers)
            {
                target.SpecialAbility.SetEnabled(true);
            }
            _affectedPlayers.Clear();
        }
    }
}
