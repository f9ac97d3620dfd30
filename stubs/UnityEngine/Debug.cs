// Stand-in for Unity's UnityEngine.Debug (and the UnityEngine.Assertions namespace): each log call writes one line to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // The stand-in runs as the editor, where this is true.
        public static bool isDebugBuild => true;

        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogError(exception.GetType().Name + ": " + exception.Message);

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }
}

namespace UnityEngine.Assertions
{
    // Imported by the project's code without any call.
    public static class Assert { }
}
