// Stand-in for UnityEngine.Debug, LogType and ILogger basics: messages go to the console (switchable
// in Stubs.Engine.EngineLog) and to Application.logMessageReceived, as the engine's log does.
using System;
using System.Diagnostics;
using Stubs.Engine;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return EngineSettings.IsDebugBuild; }
        }

        public static bool developerConsoleVisible { get; set; }

        public static ILogger unityLogger
        {
            get { return Logger.Default; }
        }

        public static void Log(object message)
        {
            EngineLog.Write(LogType.Log, Text(message), null);
        }

        public static void Log(object message, Object context)
        {
            EngineLog.Write(LogType.Log, Text(message), context);
        }

        public static void LogFormat(string format, params object[] args)
        {
            EngineLog.Write(LogType.Log, Format(format, args), null);
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            EngineLog.Write(LogType.Log, Format(format, args), context);
        }

        public static void LogWarning(object message)
        {
            EngineLog.Write(LogType.Warning, Text(message), null);
        }

        public static void LogWarning(object message, Object context)
        {
            EngineLog.Write(LogType.Warning, Text(message), context);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            EngineLog.Write(LogType.Warning, Format(format, args), null);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            EngineLog.Write(LogType.Warning, Format(format, args), context);
        }

        public static void LogError(object message)
        {
            EngineLog.Write(LogType.Error, Text(message), null);
        }

        public static void LogError(object message, Object context)
        {
            EngineLog.Write(LogType.Error, Text(message), context);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            EngineLog.Write(LogType.Error, Format(format, args), null);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            EngineLog.Write(LogType.Error, Format(format, args), context);
        }

        public static void LogException(Exception exception)
        {
            EngineLog.WriteException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            EngineLog.WriteException(exception, context);
        }

        public static void LogAssertion(object message)
        {
            EngineLog.Write(LogType.Assert, Text(message), null);
        }

        public static void LogAssertionFormat(string format, params object[] args)
        {
            EngineLog.Write(LogType.Assert, Format(format, args), null);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                EngineLog.Write(LogType.Assert, "Assertion failed", null);
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                EngineLog.Write(LogType.Assert, Text(message), null);
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                EngineLog.Write(LogType.Assert, message, null);
            }
        }

        public static void Assert(bool condition, object message, Object context)
        {
            if (!condition)
            {
                EngineLog.Write(LogType.Assert, Text(message), context);
            }
        }

        public static void AssertFormat(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                EngineLog.Write(LogType.Assert, Format(format, args), null);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        public static void Break()
        {
        }

        public static void ClearDeveloperConsole()
        {
        }

        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static string Format(string format, object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format;
            }
        }
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }

        bool logEnabled { get; set; }

        LogType filterLogType { get; set; }

        void Log(LogType logType, object message);

        void Log(object message);

        void LogWarning(string tag, object message);

        void LogError(string tag, object message);
    }

    public class Logger : ILogger
    {
        internal static readonly Logger Default = new Logger(null);

        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }

        public bool logEnabled { get; set; }

        public LogType filterLogType { get; set; }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (logEnabled)
            {
                EngineLog.Write(logType, string.Format(format, args), context);
            }
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
            {
                EngineLog.WriteException(exception, context);
            }
        }

        public void Log(LogType logType, object message)
        {
            if (logEnabled)
            {
                EngineLog.Write(logType, message == null ? "Null" : message.ToString(), null);
            }
        }

        public void Log(object message)
        {
            Log(LogType.Log, message);
        }

        public void LogWarning(string tag, object message)
        {
            Log(LogType.Warning, tag + ": " + message);
        }

        public void LogError(string tag, object message)
        {
            Log(LogType.Error, tag + ": " + message);
        }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static bool raiseExceptions = true;

        public static void IsTrue(bool condition)
        {
            IsTrue(condition, null);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                Fail("Value was False", message);
            }
        }

        public static void IsFalse(bool condition)
        {
            IsFalse(condition, null);
        }

        public static void IsFalse(bool condition, string message)
        {
            if (condition)
            {
                Fail("Value was True", message);
            }
        }

        public static void IsNull(object value)
        {
            IsNull(value, null);
        }

        public static void IsNull(object value, string message)
        {
            if (!IsNullLike(value))
            {
                Fail("Value was not Null", message);
            }
        }

        public static void IsNotNull(object value)
        {
            IsNotNull(value, null);
        }

        public static void IsNotNull(object value, string message)
        {
            if (IsNullLike(value))
            {
                Fail("Value was Null", message);
            }
        }

        public static void AreEqual<T>(T expected, T actual)
        {
            AreEqual(expected, actual, null);
        }

        public static void AreEqual<T>(T expected, T actual, string message)
        {
            if (!Equals(expected, actual))
            {
                Fail("Values are not equal. Expected: " + expected + " == " + actual, message);
            }
        }

        public static void AreNotEqual<T>(T expected, T actual)
        {
            AreNotEqual(expected, actual, null);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message)
        {
            if (Equals(expected, actual))
            {
                Fail("Values are equal. Expected: " + expected + " != " + actual, message);
            }
        }

        private static bool IsNullLike(object value)
        {
            if (value is Object o)
            {
                return o == null;
            }
            return value == null;
        }

        private static void Fail(string text, string message)
        {
            var full = "Assertion failure. " + text + (message != null ? "\n" + message : "");
            if (raiseExceptions)
            {
                throw new AssertionException(full, message);
            }
            Debug.LogAssertion(full);
        }
    }

    public class AssertionException : Exception
    {
        private readonly string _userMessage;

        public AssertionException(string message, string userMessage) : base(message)
        {
            _userMessage = userMessage;
        }
    }
}
