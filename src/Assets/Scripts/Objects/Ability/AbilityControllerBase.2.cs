/*
 * Shared base for ability objects spawned for a player. Initialize must run before the object is
 * enabled: it stores the ability, the match manager and the user. It copies this controller's
 * Effects into the ability and works out which side the user plays on, which subclasses read for
 * direction. Subclasses implement OnEnable and OnDisable and may override placement and
 * child-collision handling.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.ExtensionMethods;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    public abstract class AbilityControllerBase : MonoBehaviour
    {
        internal Ability AbilitySetup;
        public AbilityEffectsPrefabs[] Effects;
        protected MatchManager MatchManager;
        protected PlayerController Origin;
        protected bool RightPlayer;

        public float Duration = 3.5f;
        public AudioClip StartSound;
        
        protected abstract void OnEnable();

        protected abstract void OnDisable();

        /// <summary>
        /// Subclass OnEnable methods return early while AbilitySetup or Origin is null, so enabling
        /// before this call does nothing.
        /// </summary>
        public virtual void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin)
        {
            AbilitySetup = abilitySetup;
            
            // The list is written onto the passed Ability object, so every holder of that instance
            // sees this controller's effects.
            AbilitySetup.EffectsPrefabs = new List<AbilityEffectsPrefabs>(Effects);
            
            MatchManager = mm;
            Origin = origin;

            // Any user that is not the match's right controller counts as the left player.
            RightPlayer = Origin.Equals(MatchManager.PlayerRightController);

            // Left players get their X scale negated, for example 1 becomes -1. Calling Initialize
            // twice on a left player flips it back.
            if (!RightPlayer)
                transform.localScale = transform.localScale.WithX(-transform.localScale.x);
        }

        protected virtual void SetupPosition()
        {
            transform.position = Origin.transform.position;
        }
        
        /// <summary>
        /// Children can forward their collisions here with their index. The base does nothing.
        /// </summary>
        public virtual void ChildCollision(int childIndex, Collision2D coll) { }
    }
}
