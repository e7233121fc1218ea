// Stand-in for Unity's UnityEngine.Debug: messages go to the console (warnings and errors to
// standard error). Safe to call from any thread.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object m_Lock = new object();

        public static void Log(object message)
        {
            Write(Console.Out, "", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(Console.Out, "", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(Console.Error, "Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write(Console.Error, "Error: ", message);
        }

        private static void Write(TextWriter writer, string prefix, object message)
        {
            lock (m_Lock)
            {
                writer.WriteLine(prefix + message);
            }
        }
    }
}
