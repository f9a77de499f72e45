/*
 * A special-ability action built from the same three arguments, passed straight to AAction, whose
 * enabled check and per-target loop call its Apply.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
    public class ActionRage : AAction {
        public ActionRage(
            SpecialAbility parentAbility, CharacterCardDefinition cardDef, int playerLevel
        ) : base( parentAbility, cardDef, playerLevel ) {
        }

        protected override void Apply( MatchPlayer target ) {
        }
    }
}
