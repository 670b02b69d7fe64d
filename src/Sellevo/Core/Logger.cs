using System;

namespace Sellevo.Core
{
    /// <summary>
    /// The game's log: every line goes to UnityEngine.Debug. A failed Assert logs an error and
    /// does not throw, so the caller carries on as the game did on device.
    /// </summary>
    public static class Logger
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            UnityEngine.Debug.Log(Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                LogError("Assertion failed");
            }
        }

        public static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                LogError("Assertion failed: " + message);
            }
        }

        public static void Assert(bool condition, string format, params object[] args)
        {
            if (!condition)
            {
                LogError("Assertion failed: " + Format(format, args));
            }
        }

        /// <summary>
        /// A format string that does not match its arguments is logged as written rather than
        /// throwing from inside a log call.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " [" + string.Join(", ", args) + "]";
            }
        }
    }
}
