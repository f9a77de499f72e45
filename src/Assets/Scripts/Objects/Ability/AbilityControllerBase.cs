/*
 * Shared base for ability objects spawned by a player. Initialize must be called before the object
 * is enabled. It stores the ability data, match and origin player, copies this controller's
 * Effects into the ability's EffectsPrefabs, works out the player's side and mirrors the object
 * for the left player. Subclasses then use OnEnable to start the ability and OnDisable to reset
 * it, and they may override SetupPosition.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.Player;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
    public abstract class AbilityControllerBase : MonoBehaviour {
        /// <summary>
        /// Doba předpřipravení ability k útoku.
        /// </summary>
        public float Duration = 3.5f;
        
        internal Ability AbilitySetup;
        
        /// <summary>
        /// Všechny efekty, co se mohou vyskytnout jako následek schopnosti (může jich mít víc).
        /// </summary>
        public AbilityEffectsPrefabs[] Effects;
        
        /// <summary>
        /// Zvuk, který se spustí na začátku.
        /// </summary>
        public AudioClip StartSound;
        
        protected MatchManager MatchManager;
        protected PlayerController Origin;
        protected bool RightPlayer;

        /// <summary>
        /// OnEnable se volá po instanci objektu (Instantiate).
        /// </summary>
        protected abstract void OnEnable();
        /// <summary>
        /// OnDisable se volá po zániku objektu (Destroy).
        /// </summary>
        protected abstract void OnDisable();


        /// <summary>
        /// Specifická inicializace schopností. Volá se u konkrétních implementací.
        /// </summary>
        public virtual void Initialize(Ability abilitySetup, MatchManager mm, PlayerController origin) {
            AbilitySetup = abilitySetup;
            // Each Initialize replaces the list on the Ability object, so the last controller
            // initialised with it decides what GetEffectObject returns. Effects must be assigned,
            // or the List constructor throws.
            AbilitySetup.EffectsPrefabs = new List<AbilityEffectsPrefabs>(Effects);
            MatchManager = mm;
            Origin = origin;
            // Any origin other than the right player controller counts as the left player.
            RightPlayer = Origin.Equals(MatchManager.PlayerRightController);
            // Negates the current x scale, so calling Initialize twice on the same object flips it
            // back.
            if (!RightPlayer) transform.localScale = transform.localScale.WithX(-transform.localScale.x);
        }

        /// <summary>
        /// Nastavuje pozici schopnosti vzhlef k uživateli schopnosti.
        /// </summary>
        protected virtual void SetupPosition() {
            // Default placement at the origin's position; AbilityBoxerController overrides this to
            // start higher.
            transform.position = Origin.transform.position;
        }

        /// <summary>
        /// Při projekci schopnosti můžeme nastavit do podřízených objektů triggery, které získají hodnotu OnCollisionEnter2D a volají z tohoto objektu. 
        /// </summary>
        /// <param name="childIndex">Index podřízeného objektu</param>
        /// <param name="coll">Náraz</param>
        public virtual void ChildCollision(int childIndex, Collision2D coll) {}
    }
}
