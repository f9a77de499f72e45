/*
 * A pair of limits edited together in the inspector. RandomValue draws a value between them and
 * Limit clamps a value into them.
 */
using System;
using UnityEngine;

namespace DorlaVia.DataStructures.MinMax
{
    [Serializable]
    public struct MinMaxPair
    {
        public float Min;
        public float Max;

        public MinMaxPair(float min, float max)
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// A new random value between Min and Max (both included) on every read.
        /// </summary>
        public float RandomValue
        {
            get { return UnityEngine.Random.Range(Min, Max); }
        }

        public float Limit(float value)
        {
            return Mathf.Clamp(value, Min, Max);
        }
    }
}
