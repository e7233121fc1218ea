// Stand-in for Unity's device settings: GL, Screen, SleepTimeout and SystemInfo. There is no
// screen or framebuffer; values set here are only kept.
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
    /// The size the host gives the (invisible) screen; 1920x1080 unless set.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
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
