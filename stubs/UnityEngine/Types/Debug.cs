// Stands in for the Unity engine: UnityEngine.Debug. Messages go to the console (errors to stderr) and to
// Debug.MessageLogged, which the stand-in's Application.RegisterLogCallback hands on to the game.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // condition, stack trace, type: the shape of Unity's log callbacks.
        public static event Action<string, string, LogType> MessageLogged;

        /// <summary>
        /// Always true in this stub, whereas Unity gives true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// This stub ignores the context object, whereas Unity uses it to link the message to that
        /// object in the editor console.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            string text = exception == null ? "null" : exception.GetType().Name + ": " + exception.Message;
            string stack = exception == null ? string.Empty : (exception.StackTrace ?? string.Empty);
            Console.Error.WriteLine("[Exception] " + text + Environment.NewLine + stack);
            Raise(text, stack, LogType.Exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        public static void Assert(bool condition)
        {
            if (!condition) { Write(LogType.Assert, "Assertion failed"); }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) { Write(LogType.Assert, message); }
        }

        // The editor would pause; headless there is nothing to pause, so it is only noted.
        public static void Break()
        {
            Write(LogType.Log, "Debug.Break()");
        }

        /// <summary>
        /// Nothing is drawn in this stub, whereas Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception)
            {
                Console.Error.WriteLine("[" + type + "] " + text);
            }
            else if (type == LogType.Warning)
            {
                Console.WriteLine("[Warning] " + text);
            }
            else
            {
                Console.WriteLine(text);
            }
            Raise(text, type == LogType.Log ? string.Empty : Environment.StackTrace, type);
        }

        private static void Raise(string condition, string stackTrace, LogType type)
        {
            Action<string, string, LogType> handler = MessageLogged;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
