/*
 * Small number helpers: bounds, and random picks drawn from the engine's random generator so a
 * seeded run repeats them.
 */
namespace DorlaVia.Utils
{
    public static class MathHelper
    {
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static long Min(long a, long b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static long Max(long a, long b)
        {
            return a > b ? a : b;
        }

        /// <summary>
        /// The value held within min..max.
        /// </summary>
        public static int Limit(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Limit(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The value held within 0..1.
        /// </summary>
        public static float Saturate(float value)
        {
            return Limit(value, 0f, 1f);
        }

        /// <summary>
        /// A whole number from min to max, both included.
        /// </summary>
        public static int RandomRange(int min, int max)
        {
            return max > min ? UnityEngine.Random.Range(min, max + 1) : min;
        }

        /// <summary>
        /// An index picked with a chance proportional to its weight; weights of zero or less are
        /// never picked, and -1 means there was nothing to pick.
        /// </summary>
        public static int RandomWeighted(float[] weights)
        {
            float total = 0f;
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] > 0f)
                {
                    total += weights[i];
                }
            }
            if (total <= 0f)
            {
                return -1;
            }

            float roll = UnityEngine.Random.value * total;
            int last = -1;
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] <= 0f)
                {
                    continue;
                }
                last = i;
                roll -= weights[i];
                if (roll < 0f)
                {
                    return i;
                }
            }
            return last;
        }
    }
}
