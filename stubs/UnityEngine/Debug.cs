// Stand-in for UnityEngine.Debug (Unity engine): log lines to the console, prefixed by their kind,
// and raised as the logged event for a host or test to read.
using System;

namespace UnityEngine
{
    public class Debug
    {
        // Each line as printed, e.g. "[Log] text", "[Warning] text", "[Error] text", "[Exception] ...".
        public static event Action<string> logged;

        public static void Log(object message)
        {
            Write("[Log] ", message);
        }

        public static void LogWarning(object message)
        {
            Write("[Warning] ", message);
        }

        public static void LogError(object message)
        {
            Write("[Error] ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("[Exception] ", exception);
        }

        private static void Write(string prefix, object message)
        {
            string line = prefix + (message == null ? "Null" : message.ToString());
            Console.WriteLine(line);
            logged?.Invoke(line);
        }
    }
}
