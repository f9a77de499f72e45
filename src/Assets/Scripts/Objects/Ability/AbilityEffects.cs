using System;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    /// <summary>
    /// What an ability does to the player it hits.
    /// </summary>
    public enum AbilityEffectsTypes
    {
        None,
        FlyAway,
        Stun,
        Shrink
    }

    /// <summary>
    /// One effect of an ability with the object spawned on the hit player and the sound it plays.
    /// </summary>
    [Serializable]
    public class AbilityEffectsPrefabs
    {
        public AbilityEffectsTypes effect;
        public GameObject objSpawn;
        public AudioClip effectAudio;
    }

    /// <summary>
    /// Where an ability spawns an item: a world position, or an offset from its owner or from the opponent.
    /// </summary>
    public enum AbilityPositionType
    {
        Global,
        OwnerLocal,
        OpponentLocal
    }

    [Serializable]
    public class AbilityPosition
    {
        public Vector3 position;
        public AbilityPositionType type;

        public AbilityPosition(Vector3 position, AbilityPositionType type)
        {
            this.position = position;
            this.type = type;
        }
    }

    /// <summary>
    /// An item spawned by an ability: told its index, the colliders it must not hit and its owner.
    /// </summary>
    public interface SpawnedItemByAbility
    {
        void Init(int index, Collider2D[] toIgnor, AbilityControllerBase owner, object contex = null);
    }
}
