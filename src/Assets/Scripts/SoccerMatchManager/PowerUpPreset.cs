/*
 * Holds the power-up effects a match can offer and picks one at random, weighted by each effect's
 * ProbabilityWeight; PowerUpManager's spawn loop calls the pick.
 */
using System.Collections.Generic;
using UnityEngine;
using DorlaVia.Utils;
using Assets.Scripts.Objects.PowerUp;

namespace Assets.Scripts.SoccerMatchManager
{
    [CreateAssetMenu(fileName = "PowerUpPreset", menuName = "DorlaVia/Presets/PowerUp Preset")]
    public class PowerUpPreset : ScriptableObject
    {
        public List<Effect> Effects;

        public static Effect PickEffect(List<Effect> effects)
        {
            float[] probabilityMap = new float[effects.Count];
            for (int i = 0; i < effects.Count; i++)
            {
                probabilityMap[i] = effects[i].ProbabilityWeight;
            }

            int index = MathHelper.RandomWeighted(probabilityMap);
            // A negative index from RandomWeighted means nothing was picked, and the null return
            // makes the spawner skip that pass.
            if (index < 0)
            {
                return null;
            }
            else
            {
                return effects[index];
            }
        }
    }
}
