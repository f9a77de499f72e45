/*
 * Base for special-ability actions on match players. Apply(targets) checks the enabled flag and a
 * null array, then hands each target to the subclass's per-target Apply, and Remove lets a
 * subclass undo its effect. Rate, Limit and NextLevel are read-only views of protected fields.
 */
using Assets.Scripts.Objects.LeveledCards.Characters;
using UnityEngine;

namespace Assets.Scripts.Objects.SpecialAbility.Actions {
    public abstract class AAction {
        //fields
        protected SpecialAbility parentAbility;
        protected float rate;

        //getters
        public float Rate {
            get { return rate; }
        }

        protected float limit;

        public float Limit {
            get { return limit; }
        }

        protected float nextLevel;

        public float NextLevel {
            get { return nextLevel; }
        }

        private bool _isEnabled = true;

        //methods
        protected AAction(
            SpecialAbility parentAbility, CharacterCardDefinition cardDef, int playerLevel ) {
        }

        protected abstract void Apply( MatchPlayer target );

        public void SetEnabled( bool enabled ) {
            _isEnabled = enabled;
        }

        /// <summary>
        /// Returns at once when disabled through SetEnabled or when targets is null. Null entries
        /// inside the array are passed on, so each subclass must guard against them.
        /// </summary>
        public virtual void Apply( MatchPlayer[] targets ) {
            if( !_isEnabled
                || null == targets ) {
                return;
            }
            
            foreach( MatchPlayer target in targets ) {
                Apply( target );
            }
        }

        public virtual void Remove( MatchPlayer[] targets ) {
        }

        protected static int GetAbilityLevel(
            CharacterCardDefinition cardDef, int playerLevel ) {
            return 0;
        }
    }
}
