// Stand-in for Unity's UnityEngine.Application, RuntimePlatform and NetworkReachability. The
// host and tests may set the platform, the folders and the reachability.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        private static string m_DataPath;
        private static string m_StreamingAssetsPath;
        private static string m_PersistentDataPath;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;

        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>
        /// Default: Assets in the working folder.
        /// </summary>
        public static string dataPath
        {
            get { return m_DataPath ?? WorkingFolder() + "/Assets"; }
            set { m_DataPath = value; }
        }

        /// <summary>
        /// Default: dataPath + "/StreamingAssets", following dataPath until set.
        /// </summary>
        public static string streamingAssetsPath
        {
            get { return m_StreamingAssetsPath ?? dataPath + "/StreamingAssets"; }
            set { m_StreamingAssetsPath = value; }
        }

        /// <summary>
        /// Default: zenlarel/persistent in the working folder.
        /// </summary>
        public static string persistentDataPath
        {
            get { return m_PersistentDataPath ?? WorkingFolder() + "/zenlarel/persistent"; }
            set { m_PersistentDataPath = value; }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Frames per second Engine.Run aims at; 0 or less means 60.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        private static string WorkingFolder()
        {
            return Directory.GetCurrentDirectory().Replace('\\', '/');
        }
    }
}
