/*
 * Serializable data record for one ability: its type, cooldown, base strength, duration,
 * self-effect flag, spawned prefab and button sprite. A controller's Initialize fills
 * EffectsPrefabs from its inspector list. After that, GetEffectObject looks up the prefab spawned
 * for a given effect type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Objects.Ability {
    /// <summary>
    /// Datové üložiště pro jednotlivé schopnosti.
    /// Objekt je 1 záznam (prvek) v AbilitiesContainer.AvailableAbilities.
    /// </summary>
    [Serializable]
    public class Ability {
        /// <summary>
        /// Typ schopnosti.
        /// </summary>
        public AbilityType Type;

        /// <summary>
        /// Schopnost se znova aktivuje nejdříve po této době (koldaun).
        /// </summary>
        public float CoolDown;

        /// <summary>
        /// Base síla efektu schopnosti. V CalculateEffectStrengthForStat se přepočítá na finální hodnotu podle statu (pro speciman).
        /// </summary>
        public float BaseEffectStrength;

        /// <summary>
        /// Délka platnosti schopnosti na hráči, na kterého byla schopnost aplikována.
        /// </summary>
        public float Duration;

        /// <summary>
        /// Zda bude efekt schopností aplikován i na hráče, který schopnost použil.
        /// </summary>
        public bool SelfEffect;
        
        /// <summary>
        /// Seznam objektů s efekty, které jsou přidrouženy k této schopnosti.
        /// </summary>
        internal List<AbilityEffectsPrefabs> EffectsPrefabs;
        
        /// <summary>
        /// Prefab schopnosti, který bude vytvořen při použití schopnosti.
        /// </summary>
        public GameObject AbilityPrefab;
        
        /// <summary>
        /// Sprite tlačítka s schopností.
        /// </summary>
        public Sprite ButtonSprite;

        
        /// <summary>
        /// Defaults give a cooldown of 15 and zero strength and duration. EffectsPrefabs stays null
        /// until a controller's Initialize assigns it.
        /// </summary>
        public Ability(AbilityType type = AbilityType.None, float coolDown = 15.0f, float baseEffectStrength = 0.0f, float duration = 0.0f, bool selfEffect = false) {
            this.Type = type;
            this.CoolDown = coolDown;
            this.Duration = duration;
            this.BaseEffectStrength = baseEffectStrength;
            this.SelfEffect = selfEffect;
        }

        /// <summary>
        /// Vrací objekt efektu pro daný efekt.
        /// </summary>
        /// <param name="effect">AbilityEffectsTypes</param>
        /// <returns></returns>
        public GameObject GetEffectObject(AbilityEffectsTypes effect) {
            // FindIndex returns -1 when no entry matches, which maps to null. If several entries
            // share the effect, the first wins. EffectsPrefabs must already be set by Initialize,
            // or this throws NullReferenceException.
            int index = EffectsPrefabs.FindIndex(x => x.effect == effect);
            return index == -1 ? null : EffectsPrefabs[index].objSpawn;
        }
    }
}
