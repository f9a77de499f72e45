// Stand-in for UnityEngine.Random: a seedable generator (InitState) with the engine's range rules
// (integer max exclusive, float max inclusive). Own generator, not the engine's sequence.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        [Serializable]
        public struct State
        {
            [SerializeField] internal int s0;
            [SerializeField] internal int s1;
        }

        private static State _state;

        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
            _state = new State { s0 = seed, s1 = 0 };
        }

        [Obsolete("use InitState")]
        public static int seed
        {
            get { return _state.s0; }
            set { InitState(value); }
        }

        /// <summary>The seed last given; setting it reseeds (the sequence position is not kept).</summary>
        public static State state
        {
            get { return _state; }
            set { InitState(value.s0); }
        }

        public static float value
        {
            get { return (float)_rng.NextDouble(); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            double t = _rng.Next(0, 16777217) / 16777216.0;
            return (float)(minInclusive + (maxInclusive - minInclusive) * t);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return _rng.Next(minInclusive, maxExclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = _rng.NextDouble() * Math.PI * 2;
                double r = Math.Sqrt(_rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = _rng.NextDouble() * 2 - 1;
                double angle = _rng.NextDouble() * Math.PI * 2;
                double r = Math.Sqrt(1 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(_rng.NextDouble(), 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }

        public static Quaternion rotationUniform
        {
            get { return rotation; }
        }

        public static Color ColorHSV()
        {
            return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax)
        {
            return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);
        }

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            var c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax), true);
            c.a = Range(alphaMin, alphaMax);
            return c;
        }
    }
}
