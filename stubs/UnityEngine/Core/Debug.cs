// Stand-in for Unity's UnityEngine.Debug: messages go to standard output; a release build.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        /// <summary>
        /// The context argument is ignored here, and a null message prints an empty line, unlike
        /// Unity, which prints Null.
        /// </summary>
        public static void Log(object message, Object context) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message, Object context) => Console.Out.WriteLine(message);
        public static void LogError(object message) => Console.Out.WriteLine(message);
        public static void LogError(object message, Object context) => Console.Out.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.Out.WriteLine(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Console.Out.WriteLine(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Console.Out.WriteLine(string.Format(format, args));
        public static void LogException(Exception e) => Engine.LogException(e);
        public static void Assert(bool condition) { if (!condition) Console.Out.WriteLine("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Console.Out.WriteLine(message); }
        /// <summary>
        /// These draw nothing in this stub; Unity shows such lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d) { }
    }
}
