// Stand-in for UnityEngine.Debug / LogType / Assertions.Assert: logs to the console and raises Application.logMessageReceived.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    internal sealed class StandInLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static ILogger unityLogger { get; } = new StandInLogger();
        public static bool isDebugBuild => true;

        internal static string Str(object message) =>
            message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture);

        internal static void Write(LogType type, string message, string stackTrace)
        {
            if (!unityLogger.logEnabled) return;
            lock (s_Lock)
            {
                switch (type)
                {
                    case LogType.Log: Console.Out.WriteLine(message); break;
                    case LogType.Warning: Console.Out.WriteLine("[Warning] " + message); break;
                    case LogType.Assert: Console.Out.WriteLine("[Assert] " + message); break;
                    case LogType.Error: Console.Out.WriteLine("[Error] " + message); break;
                    case LogType.Exception: Console.Out.WriteLine("[Exception] " + message + Environment.NewLine + stackTrace); break;
                }
            }
            Application.RaiseLogMessage(message, stackTrace, type);
        }

        public static void Log(object message) => Write(LogType.Log, Str(message), "");
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
        public static void LogError(object message) => Write(LogType.Error, Str(message), Environment.StackTrace);
        public static void LogException(Exception exception) =>
            Write(LogType.Exception, exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message, exception?.StackTrace ?? "");

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}

namespace UnityEngine.Assertions
{
    // The game names this namespace (using UnityEngine.Assertions) and calls nothing in it.
    public static class Assert { }
}
