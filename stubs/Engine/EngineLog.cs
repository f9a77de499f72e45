// Stand-in engine internals (not an engine API): where the engine's log goes — the console (can be
// silenced or raised to a minimum level), UnityEngine.Application.logMessageReceived, and counters and
// a short history that the example and tests can read.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Stubs.Engine
{
    public static class EngineLog
    {
        /// <summary>Whether log messages are written to the console.</summary>
        public static bool ToConsole = true;

        /// <summary>Messages less severe than this are not written to the console (Log &lt; Warning &lt; Error).</summary>
        public static LogType ConsoleMinimum = LogType.Log;

        /// <summary>Where console output goes (default: standard error, so it does not mix with the
        /// example's own output).</summary>
        public static TextWriter Writer;

        /// <summary>When set, exceptions thrown by scripts are rethrown instead of logged (for debugging).</summary>
        public static bool RethrowExceptions;

        /// <summary>Raised for every message (type, text) after it is logged.</summary>
        public static event Action<LogType, string> Logged;

        public static int ErrorCount { get; private set; }
        public static int WarningCount { get; private set; }
        public static int ExceptionCount { get; private set; }
        public static Exception LastException { get; private set; }

        private const int HistorySize = 200;
        private static readonly LinkedList<string> _history = new LinkedList<string>();
        private static int _depth;

        /// <summary>The last messages (up to 200), oldest first, each "[Type] text".</summary>
        public static string[] History
        {
            get
            {
                lock (_history)
                {
                    var a = new string[_history.Count];
                    _history.CopyTo(a, 0);
                    return a;
                }
            }
        }

        public static void ResetCounters()
        {
            ErrorCount = 0;
            WarningCount = 0;
            ExceptionCount = 0;
            LastException = null;
            lock (_history)
            {
                _history.Clear();
            }
        }

        internal static void Write(LogType type, string message, Object context)
        {
            Emit(type, message ?? "", "");
        }

        internal static void WriteException(Exception e, Object context)
        {
            if (RethrowExceptions)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            }
            ExceptionCount++;
            LastException = e;
            Emit(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        }

        private static void Emit(LogType type, string message, string stackTrace)
        {
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                    ErrorCount++;
                    break;
                case LogType.Warning:
                    WarningCount++;
                    break;
            }
            lock (_history)
            {
                _history.AddLast("[" + type + "] " + message);
                while (_history.Count > HistorySize)
                {
                    _history.RemoveFirst();
                }
            }
            if (ToConsole && Severity(type) >= Severity(ConsoleMinimum))
            {
                var w = Writer ?? Console.Error;
                w.WriteLine("[" + type + "] " + message);
                if (type == LogType.Exception && stackTrace.Length > 0)
                {
                    w.WriteLine(stackTrace);
                }
            }
            if (_depth > 3)
            {
                return;
            }
            _depth++;
            try
            {
                Application.RaiseLog(message, stackTrace, type);
                Logged?.Invoke(type, message);
            }
            catch (Exception e)
            {
                if (ToConsole)
                {
                    (Writer ?? Console.Error).WriteLine("[Exception in log handler] " + e);
                }
            }
            finally
            {
                _depth--;
            }
        }

        private static int Severity(LogType type)
        {
            switch (type)
            {
                case LogType.Log: return 0;
                case LogType.Warning: return 1;
                default: return 2;
            }
        }
    }
}
