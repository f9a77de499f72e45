// Stand-in engine internals (not an engine API): the simulated clock behind UnityEngine.Time,
// advanced only by the frame loop (Stubs.Engine.Engine).
namespace Stubs.Engine
{
    public static class Clock
    {
        public static float Time { get; internal set; }
        public static float DeltaTime { get; internal set; }
        public static float UnscaledTime { get; internal set; }
        public static float UnscaledDeltaTime { get; internal set; }
        public static double RealTime { get; internal set; }
        public static float TimeScale { get; internal set; } = 1f;
        public static int FrameCount { get; internal set; }
        public static float FixedDeltaTime { get; internal set; } = 0.02f;
        public static float FixedTime { get; internal set; }
        internal static float FixedAccumulator;
        public static bool InFixedStep { get; internal set; }

        internal static void Reset()
        {
            Time = 0f;
            DeltaTime = 0f;
            UnscaledTime = 0f;
            UnscaledDeltaTime = 0f;
            RealTime = 0.0;
            TimeScale = 1f;
            FrameCount = 0;
            FixedDeltaTime = 0.02f;
            FixedTime = 0f;
            FixedAccumulator = 0f;
            InFixedStep = false;
        }
    }
}
