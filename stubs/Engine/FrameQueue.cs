// Stand-in engine internals (not an engine API): work posted from outside the frame loop, such as
// the stand-in server's answers, runs on the main thread at the start of the next frame.
using System;
using System.Collections.Generic;

namespace Stubs.Engine
{
    public static class FrameQueue
    {
        private static readonly Queue<Action> _pending = new Queue<Action>();

        /// <summary>Runs the action at the start of the next frame.</summary>
        public static void Post(Action action)
        {
            lock (_pending)
            {
                _pending.Enqueue(action);
            }
        }

        /// <summary>Called once a frame by the frame loop; runs what was posted before this frame
        /// (exceptions are logged, like the engine's).</summary>
        public static void RunPending()
        {
            Action[] actions;
            lock (_pending)
            {
                actions = _pending.ToArray();
                _pending.Clear();
            }
            foreach (var action in actions)
            {
                // as in the engine, an exception in one callback is logged and the others still run
                Messages.Guard(action, null);
            }
        }

        /// <summary>Drops everything posted (a fresh start in tests).</summary>
        public static void Clear()
        {
            lock (_pending)
            {
                _pending.Clear();
            }
        }
    }
}
