// Stand-in for Unity's UnityEngine.Time, read from a real clock; Engine.Step starts each frame.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch m_Clock = Stopwatch.StartNew();
        private static double m_FrameStart;

        /// <summary>
        /// Seconds between the start of the previous frame and this one.
        /// </summary>
        public static float deltaTime { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)m_Clock.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// Frames stepped so far; the first Step is frame 1.
        /// </summary>
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            double now = m_Clock.Elapsed.TotalSeconds;
            deltaTime = (float)(now - m_FrameStart);
            m_FrameStart = now;
            frameCount++;
        }

        internal static void Reset()
        {
            frameCount = 0;
            deltaTime = 0;
            m_FrameStart = m_Clock.Elapsed.TotalSeconds;
        }
    }
}
