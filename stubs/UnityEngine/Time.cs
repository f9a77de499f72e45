// Stand-in for UnityEngine.Time: the simulated clock that Stubs.Engine.Engine advances each frame
// (no wall clock is read). Inside FixedUpdate, deltaTime is the fixed step, as in the engine.
using Stubs.Engine;

namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return Clock.InFixedStep ? Clock.FixedTime : Clock.Time; }
        }

        public static double timeAsDouble
        {
            get { return time; }
        }

        public static float deltaTime
        {
            get { return Clock.InFixedStep ? Clock.FixedDeltaTime : Clock.DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return Clock.UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return Clock.UnscaledDeltaTime; }
        }

        public static float smoothDeltaTime
        {
            get { return Clock.DeltaTime; }
        }

        public static float fixedTime
        {
            get { return Clock.FixedTime; }
        }

        public static float fixedUnscaledTime
        {
            get { return Clock.FixedTime; }
        }

        public static float fixedDeltaTime
        {
            get { return Clock.FixedDeltaTime; }
            set { Clock.FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static float fixedUnscaledDeltaTime
        {
            get { return Clock.FixedDeltaTime; }
        }

        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float realtimeSinceStartup
        {
            get { return (float)Clock.RealTime; }
        }

        public static double realtimeSinceStartupAsDouble
        {
            get { return Clock.RealTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return Clock.Time; }
        }

        public static float timeScale
        {
            get { return Clock.TimeScale; }
            set { Clock.TimeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return Clock.FrameCount; }
        }

        public static int renderedFrameCount
        {
            get { return Clock.FrameCount; }
        }

        public static int captureFramerate { get; set; }

        public static bool inFixedTimeStep
        {
            get { return Clock.InFixedStep; }
        }
    }
}
