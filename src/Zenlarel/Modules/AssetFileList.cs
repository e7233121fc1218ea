using System;
using System.Collections.Generic;

namespace Zenlarel.Modules
{
    /// <summary>
    /// One file of a module's manifest. group_ "video" is downloaded from videoUrl.
    /// </summary>
    [Serializable]
    public class AssetFileItem
    {
        public string name;
        public string hash;
        public long size;
        public string group_;
    }

    /// <summary>
    /// A module's manifest, as JsonUtility reads it.
    /// </summary>
    [Serializable]
    public class AssetFileList
    {
        public string version;
        public List<AssetFileItem> items = new List<AssetFileItem>();
    }
}
