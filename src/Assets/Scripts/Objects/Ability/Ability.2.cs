/*
 * Serializable data for one player ability: its type, cooldown, strength, duration, whether it
 * affects its own user, and prefabs. EffectsPrefabs is filled by AbilityControllerBase.Initialize
 * from the controller's Effects array. GetEffectObject looks up a spawn object for an effect type
 * in that list.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability
{
    [Serializable]
    public class Ability
    {

        public AbilityType Type;
        public float CoolDown;
        public float BaseEffectStrength;

        public float Duration;

        public bool SelfEffect;

        internal List<AbilityEffectsPrefabs> EffectsPrefabs;

        public GameObject AbilityPrefab;
        public Sprite ButtonSprite;
        
        /// <summary>
        /// Defaults give an ability of type None with a 15-second cooldown and no strength or
        /// duration. The constructor does not set EffectsPrefabs.
        /// </summary>
        public Ability(AbilityType type = AbilityType.None, float coolDown = 15f, float baseEffectStrength = 0f, float duration = 0f, bool selfEffect = false)
        {
            Type = type;
            CoolDown = coolDown;
            Duration = duration;
            BaseEffectStrength = baseEffectStrength;
            SelfEffect = selfEffect;
        }

        /// <summary>
        /// Returns the spawn object of the first entry whose effect matches, or null if none
        /// matches. EffectsPrefabs must already have been set by a controller's Initialize.
        /// </summary>
        public GameObject GetEffectObject(AbilityEffectsTypes effect)
        {
            int effectIndex = EffectsPrefabs.FindIndex(x => x.effect == effect);
            if (effectIndex != -1)
                return EffectsPrefabs[effectIndex].objSpawn;
            
            return null;
        }
    }
}
