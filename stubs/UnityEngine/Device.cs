// Stand-in for Unity's device settings: GL, Screen, SleepTimeout and SystemInfo. There is no
// screen or framebuffer.
using System;

namespace UnityEngine
{
    public static class GL
    {
        /// <summary>
        /// Nothing is drawn, so there is nothing to clear.
        /// </summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }
    }

    /// <summary>
    /// The size of the (invisible) screen: 1920x1080.
    /// </summary>
    public static class Screen
    {
        public static int width { get; } = 1920;

        public static int height { get; } = 1080;

        /// <summary>
        /// There is no display to keep awake, so the value is dropped.
        /// </summary>
        public static int sleepTimeout
        {
            set { }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Memory available to this process, in megabytes.
        /// </summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }
    }
}
