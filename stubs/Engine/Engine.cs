// Stand-in engine internals (not an engine API): the frame loop that the example and tests drive.
// One frame: advance the simulated clock; input; Stubs.Engine.FrameQueue.RunPending(); Start for new
// scripts; fixed steps (FixedUpdate, the FixedStep hook, WaitForFixedUpdate); Update; coroutines,
// Invoke and delayed Destroy; animators (their animation events); LateUpdate; objects destroyed this
// frame; WaitForEndOfFrame.
// Also: pausing (OnApplicationFocus / OnApplicationPause), quitting, and a fresh state for tests.
using System;
using UnityEngine;

namespace Stubs.Engine
{
    public static class Engine
    {
        /// <summary>Length of one frame in seconds (default 1/30 s).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Called once per fixed step after FixedUpdate, with the step length (for a physics simulation).</summary>
        public static event Action<float> FixedStep;

        /// <summary>Called at the end of every frame.</summary>
        public static event Action FrameEnded;

        public static bool Paused { get; private set; }

        public static bool HasQuit { get; private set; }

        private static bool _inFrame;

        /// <summary>Runs one frame of FrameTime seconds.</summary>
        public static void Frame()
        {
            Frame(FrameTime);
        }

        /// <summary>Runs one frame of dt seconds (real time; game time is scaled by Time.timeScale). While the
        /// app is paused only the real-time clock moves.</summary>
        public static void Frame(float dt)
        {
            if (HasQuit || _inFrame)
            {
                return;
            }
            if (dt < 0f)
            {
                dt = 0f;
            }
            if (Paused)
            {
                Clock.RealTime += dt;
                return;
            }
            _inFrame = true;
            try
            {
                Clock.FrameCount++;
                Clock.UnscaledDeltaTime = dt;
                Clock.UnscaledTime += dt;
                Clock.RealTime += dt;
                Clock.DeltaTime = dt * Clock.TimeScale;
                Clock.Time += Clock.DeltaTime;

                InputState.BeginFrame();
                FrameQueue.RunPending();
                Lifecycle.RunStarts();
                RunFixedSteps();
                CallAll("Update");
                Scheduler.ResumeAfterUpdate();
                foreach (var animator in Registry.Animators.ToArray())
                {
                    if (animator.isActiveAndEnabled)
                    {
                        animator.Update(Clock.DeltaTime);
                    }
                }
                CallAll("LateUpdate");
                Lifecycle.FlushDestroys();
                Scheduler.ResumeEndOfFrame();
                Lifecycle.FlushDestroys();
                InputState.EndFrame();
                Registry.Compact();
                FrameEnded?.Invoke();
            }
            finally
            {
                _inFrame = false;
            }
        }

        private static void RunFixedSteps()
        {
            Clock.FixedAccumulator += Clock.DeltaTime;
            int steps = 0;
            while (Clock.FixedAccumulator >= Clock.FixedDeltaTime && steps < 50)
            {
                steps++;
                Clock.FixedAccumulator -= Clock.FixedDeltaTime;
                Clock.FixedTime += Clock.FixedDeltaTime;
                Clock.InFixedStep = true;
                try
                {
                    CallAll("FixedUpdate");
                    var step = FixedStep;
                    if (step != null)
                    {
                        Messages.Guard(() => step(Clock.FixedDeltaTime), null);
                    }
                }
                finally
                {
                    Clock.InFixedStep = false;
                }
                Scheduler.ResumeAfterFixedUpdate();
            }
            if (steps == 50)
            {
                Clock.FixedAccumulator = 0f;
            }
        }

        /// <summary>Calls a per-frame message on every started, enabled script of an active object.</summary>
        private static void CallAll(string message)
        {
            foreach (var mb in Registry.Behaviours.ToArray())
            {
                if (!mb._started || mb._destroyed || !mb.m_Enabled || !mb._gameObject._lastActive)
                {
                    continue;
                }
                var m = Messages.Find(mb.GetType(), message);
                if (m != null)
                {
                    Messages.Invoke(mb, m, null);
                }
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until this many (real) seconds have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            RunFrames(frames);
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or maxSeconds pass;
        /// returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Clock.RealTime + maxSeconds;
            while (!condition())
            {
                if (HasQuit || Clock.RealTime >= end)
                {
                    return condition();
                }
                Frame();
            }
            return true;
        }

        /// <summary>The app goes to the background (true) or comes back (false), as on a phone:
        /// OnApplicationFocus(false) then OnApplicationPause(true); on return OnApplicationPause(false)
        /// then OnApplicationFocus(true).</summary>
        public static void Pause(bool paused)
        {
            if (HasQuit || Paused == paused)
            {
                return;
            }
            if (paused)
            {
                SendToAll("OnApplicationFocus", false);
                Application.RaiseFocusChanged(false);
                SendToAll("OnApplicationPause", true);
                Paused = true;
            }
            else
            {
                Paused = false;
                SendToAll("OnApplicationPause", false);
                SendToAll("OnApplicationFocus", true);
                Application.RaiseFocusChanged(true);
            }
        }

        /// <summary>Ends the app as the engine does: OnApplicationQuit to every script, Application.quitting,
        /// then every object is destroyed (OnDisable, OnDestroy). Later frames do nothing.</summary>
        public static void Quit()
        {
            if (HasQuit)
            {
                return;
            }
            if (!Application.RaiseWantsToQuit())
            {
                return;
            }
            foreach (var mb in Registry.Behaviours.ToArray())
            {
                if (!mb._destroyed && mb._gameObject._lastActive)
                {
                    Messages.Call(mb, "OnApplicationQuit");
                }
            }
            Messages.Guard(Application.RaiseQuitting, null);
            HasQuit = true;
            PlayerPrefs.Save();
            Lifecycle.DestroyAll();
        }

        private static void SendToAll(string message, bool value)
        {
            foreach (var mb in Registry.Behaviours.ToArray())
            {
                if (!mb._destroyed && mb._gameObject._lastActive)
                {
                    Messages.Call(mb, message, value, typeof(bool));
                }
            }
        }

        /// <summary>A fresh engine: every object dropped without callbacks, clock, input, schedules, queues,
        /// caches, log handlers, settings and placeholder options back to their defaults. Statics of the
        /// game's own classes are not touched; the log's console options stay.</summary>
        public static void Reset()
        {
            foreach (var c in Registry.Components.ToArray())
            {
                c._destroyed = true;
                if (c._gameObject != null)
                {
                    c._gameObject._destroyed = true;
                }
            }
            foreach (var root in Registry.Roots.ToArray())
            {
                root._destroyed = true;
            }
            foreach (var so in Registry.ScriptableObjects.ToArray())
            {
                so._destroyed = true;
            }
            Registry.Clear();
            Lifecycle.Clear();
            Scheduler.Clear();
            Clock.Reset();
            InputState.Clear();
            FrameQueue.Clear();
            PlayerPrefs.Unload();
            ResourceStore.Clear();
            Application.ClearEvents();
            UnityEngine.SceneManagement.SceneManager.Reset();
            Physics2D.Reset();
            UnityEngine.EventSystems.EventSystem.ResetAll();
            EngineLog.ResetCounters();
            EngineSettings.Reset();
            Placeholders.Reset();
            Paused = false;
            HasQuit = false;
            _inFrame = false;
        }
    }
}
