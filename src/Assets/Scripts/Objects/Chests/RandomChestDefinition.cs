/*
 * Holds a table of weighted chest entries and picks one. PickChest copies the weights into an
 * array, lets MathHelper.RandomWeighted choose an index, and returns that entry; a null or empty
 * table returns null.
 */
using UnityEngine;
using DorlaVia.Utils;
using Assets.Scripts.Data.ConditionalReward;
using System;

namespace Assets.Scripts.Objects.Chests
{
    [Serializable]
    public class RandomChestDefinition
    {
        public ChestProbability[] Chests;

        public RandomChestDefinition()
        {
        }

        public ChestProbability PickChest()
        {
            if (Chests == null || Chests.Length == 0)
            {
                return null;
            }

            int n = Chests.Length;
            float[] weights = new float[n];
            for (int i = 0; i < n; ++i)
                weights[i] = Chests[i].Weight;

            int index = MathHelper.RandomWeighted(weights);
            return Chests[index];
        }

    }
}
