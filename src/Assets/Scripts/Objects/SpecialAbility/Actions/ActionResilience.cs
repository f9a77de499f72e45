/*
 * Sets each target's incoming goal multiplier to 1 plus the action's rate, so a rate of 0.25 gives
 * 1.25. Remove puts it back to 1.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
    public class ActionResilience : AAction {
        public ActionResilience(
            SpecialAbility parentAbility, CharacterCardDefinition cardDef, int playerLevel
        ) : base( parentAbility, cardDef, playerLevel ) {
        }

        protected override void Apply( MatchPlayer target ) {
            if( null == target ) {
                return;
            }
            target.GoalMultiplierIncoming = 1f + rate;
        }

        /// <summary>
        /// Resets every target passed in, whether or not Apply reached it.
        /// </summary>
        public override void Remove( MatchPlayer[] targets ) {
            foreach( MatchPlayer target in targets ) {
                target.GoalMultiplierIncoming = 1f;
            }
        }
    }
}
