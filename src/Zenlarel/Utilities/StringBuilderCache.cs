using System;
using System.Text;

namespace Zenlarel.Utilities
{
    /// <summary>
    /// Keeps one StringBuilder per thread for reuse. Acquire hands it out cleared; a second
    /// Acquire before the release gets a new one.
    /// </summary>
    public static class StringBuilderCache
    {
        [ThreadStatic]
        private static StringBuilder m_Cached;

        public static StringBuilder Acquire()
        {
            StringBuilder builder = m_Cached;
            if (builder == null)
            {
                return new StringBuilder();
            }
            m_Cached = null;
            builder.Clear();
            return builder;
        }

        public static string GetStringAndRelease(StringBuilder builder)
        {
            string result = builder.ToString();
            m_Cached = builder;
            return result;
        }
    }
}
