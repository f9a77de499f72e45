/*
 * Serializable settings for one power-up effect: its type, probability weight, strength, duration,
 * self-effect and shield flags, and two icon sprites.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.PowerUp
{
    [System.Serializable]
    public class Effect
    {
        public EffectType Type;
        public float ProbabilityWeight;
        public float EffectStrength;
        public float Duration;
        public bool SelfEffect;
        public bool NegatedByShield;

        public Sprite IconSprite;
        public Sprite OverlayIconSprite;

        /// <summary>
        /// The constructor leaves NegatedByShield and both sprites at false and null unless they
        /// are assigned afterwards or in the inspector.
        /// </summary>
        public Effect(EffectType type = EffectType.None, float probabilityWeight = 1.0f, float effectStrength = 0, float duration = 0, bool selfEffect = false)
        {
            Type = type;
            ProbabilityWeight = probabilityWeight;
            Duration = duration;
            EffectStrength = effectStrength;
            SelfEffect = selfEffect;
        }
    }
}
