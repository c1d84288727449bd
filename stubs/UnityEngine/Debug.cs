// Stand-in for UnityEngine.Debug: log messages go to the standard error stream when UNITY_LOG=1, else nowhere.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly bool enabled = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        /// <summary>
        /// Always false in this stub, whereas Unity gives true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        private static void Write(string prefix, object message)
        {
            if (enabled)
            {
                Console.Error.WriteLine(prefix + message);
            }
        }
    }
}
