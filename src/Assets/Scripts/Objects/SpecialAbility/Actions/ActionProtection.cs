/*
 * A special-ability action whose constructor passes its arguments unchanged to AAction, and whose
 * Apply is reached through AAction's enabled check and target loop.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
    public class ActionProtection : AAction {
        public ActionProtection(
            SpecialAbility parentAbility, CharacterCardDefinition cardDef, int playerLevel
        ) : base( parentAbility, cardDef, playerLevel ) {
        }

        protected override void Apply( MatchPlayer target ) {
        }
    }
}
