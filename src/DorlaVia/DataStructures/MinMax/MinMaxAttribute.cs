/*
 * Inspector hint: a MinMaxPair field is edited as a range slider between the given limits. It has
 * no effect at run time.
 */
using System;

namespace DorlaVia.DataStructures.MinMax
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class MinMaxAttribute : Attribute
    {
        public readonly float MinLimit;
        public readonly float MaxLimit;

        public MinMaxAttribute(float minLimit, float maxLimit)
        {
            MinLimit = minLimit;
            MaxLimit = maxLimit;
        }
    }
}
