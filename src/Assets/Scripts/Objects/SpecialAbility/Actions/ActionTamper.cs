/*
 * Sets each target's outgoing goal multiplier to 1 plus the action's rate, so a rate of 0.5 gives
 * 1.5. Remove returns it to 1.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
    public class ActionTamper : AAction {
        public ActionTamper(
            SpecialAbility parentAbility, CharacterCardDefinition cardDef, int playerLevel
        ) : base(
            parentAbility, cardDef, playerLevel
        ) {
        }

        protected override void Apply( MatchPlayer target ) {
            if( null == target ) {
                return;
            }
            target.GoalMultiplierOutgoing = 1f + rate;
        }

        /// <summary>
        /// Works on the targets passed in rather than a stored list, so the caller must pass the
        /// players that Apply changed.
        /// </summary>
        public override void Remove( MatchPlayer[] targets ) {
            foreach( MatchPlayer target in targets ) {
                target.GoalMultiplierOutgoing = 1f;
            }
        }
    }
}
