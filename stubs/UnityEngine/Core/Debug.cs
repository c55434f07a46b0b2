// Stand-in for Unity's UnityEngine.Debug: the log goes to standard output as [log], [warning], [error].
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            Console.Out.WriteLine("[" + kind + "] " + (message ?? "Null"));
        }

        public static void Log(object message) { Write("log", message); }
        public static void LogWarning(object message) { Write("warning", message); }
        public static void LogError(object message) { Write("error", message); }
        public static void LogException(Exception exception) { Write("error", exception); }
        /// <summary>
        /// Both draw calls do nothing here; Unity draws these lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
