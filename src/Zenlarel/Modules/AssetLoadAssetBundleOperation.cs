/*
 * Loads Unity asset bundles from files. AssetLoadAssetBundleOperation does all its work in Start
 * with the blocking AssetBundle.LoadFromFile, so it is done when Start returns and its Progress
 * jumps from 0 to 1. AssetLoadMultiAssetBundlesOperation makes one such operation per name, queues
 * it on its QueueOperation base and records each finished one by name. The manifest variant fills
 * the name list before it calls the base Start, because that call is what queues the loads.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zenlarel.Modules
{
    /// <summary>
    /// Loads one asset bundle, e.g. "lua/lua_ui.unity3d", from a given folder or else from the
    /// first search path that holds it. Encrypted bundles are not decrypted here, so one fails to
    /// load.
    /// </summary>
    public class AssetLoadAssetBundleOperation : AssetLoadOperation
    {
        protected string m_AssetBundleName;
        protected string m_Folder;
        protected bool m_Encrypt;
        protected AssetBundle m_AssetBundle;
        protected string m_Error;
        protected bool m_IsDone;
        protected List<string> m_SearchPaths = new List<string>();

        public AssetLoadAssetBundleOperation(string assetBundleName, string folder, bool encrypt)
        {
            m_AssetBundleName = assetBundleName;
            m_Folder = folder;
            m_Encrypt = encrypt;
        }

        public string AssetBundleName
        {
            get { return m_AssetBundleName; }
        }

        public AssetBundle AssetBundle
        {
            get { return m_AssetBundle; }
        }

        public override string Error
        {
            get { return m_Error; }
        }

        public override float Progress
        {
            get { return m_IsDone ? 1.0f : 0.0f; }
        }

        public bool AddSearchPath(string path, bool front)
        {
            if (m_SearchPaths.Contains(path))
            {
                return false;
            }
            // Index 0 puts the path ahead of all others, and Count appends it. Adding A and B with
            // front false, then C with front true, gives C, A, B. A path that is already present
            // returns false and keeps its place.
            m_SearchPaths.Insert(front ? 0 : m_SearchPaths.Count, path);
            return true;
        }

        public override void Start()
        {
            // A set folder bypasses the search paths. Otherwise Find picks the first path under
            // which the file exists. Path and name are joined with no separator, so paths must end
            // in "/", as in "/data/main/" + "lua/lua_ui.unity3d". When no path holds the file,
            // Find gives null and the concatenation yields the bare name, which File.Exists then
            // checks against the working directory.
            string filePath = m_Folder != null ? m_Folder + m_AssetBundleName : m_SearchPaths.Find(path => File.Exists(path + m_AssetBundleName)) + m_AssetBundleName;
            if (!File.Exists(filePath))
            {
                m_Error = "not found " + m_AssetBundleName;
            }
            else
            {
                m_AssetBundle = AssetBundle.LoadFromFile(filePath);
                if (m_AssetBundle == null)
                {
                    m_Error = (m_Encrypt ? "fail to load encrypted " : "fail to load ") + m_AssetBundleName;
                }
            }
            // This is set on every path, success or not, so callers must read Error after IsDone
            // to tell the two apart.
            m_IsDone = true;
        }

        public override bool Update()
        {
            return !IsDone();
        }

        public override bool IsDone()
        {
            return m_IsDone;
        }

        public void Dispose()
        {
            if (m_AssetBundle != null)
            {
                // Unload(false) frees the bundle but leaves assets already loaded from it in use.
                m_AssetBundle.Unload(false);
                m_AssetBundle = null;
            }
        }
    }

    /// <summary>
    /// Loads several bundles from the main, then the module resource path, at most
    /// maxIntercurrentCount at a time; the first failure ends it.
    /// </summary>
    public class AssetLoadMultiAssetBundlesOperation : QueueOperation
    {
        protected List<string> m_AssetBundleNames;
        protected bool m_Encrypt;
        protected Dictionary<string, AssetBundle> m_LoadedAssetBundles = new Dictionary<string, AssetBundle>();

        public AssetLoadMultiAssetBundlesOperation(List<string> assetBundleNames, int maxIntercurrentCount, bool encrypt)
        {
            m_AssetBundleNames = assetBundleNames;
            m_MaxIntercurrentCount = maxIntercurrentCount;
            m_Encrypt = encrypt;
        }

        public Dictionary<string, AssetBundle> LoadedAssetBundles
        {
            get { return m_LoadedAssetBundles; }
        }

        /// <summary>
        /// The share of bundles loaded; it reaches 1 only together with IsDone.
        /// </summary>
        public override float Progress
        {
            // m_OpFinished comes from the QueueOperation base. With 3 of 4 bundles finished this
            // gives 0.75, and an empty list reports 1 instead of dividing by zero.
            get { return m_AssetBundleNames.Count == 0 ? 1.0f : (float)m_OpFinished.Count / m_AssetBundleNames.Count; }
        }

        public override void Start()
        {
            foreach (string assetBundleName in m_AssetBundleNames)
            {
                AssetLoadAssetBundleOperation operation = new AssetLoadAssetBundleOperation(assetBundleName, null, m_Encrypt);
                // Both paths are appended, so the main path is tried first and wins when a bundle
                // exists in both. The null folder makes the sub-operation use these paths.
                operation.AddSearchPath(SettingManager.Instance.mainResourcePath, false);
                operation.AddSearchPath(SettingManager.Instance.moduleResourcePath, false);
                addOperation(operation);
            }
        }

        protected override void OnOperationFinished(Operation operation)
        {
            AssetLoadAssetBundleOperation bundleOperation = (AssetLoadAssetBundleOperation)operation;
            m_LoadedAssetBundles[bundleOperation.AssetBundleName] = bundleOperation.AssetBundle;
        }
    }

    /// <summary>
    /// Loads the bundles that a manifest in the main resource path lists under a folder, e.g.
    /// "lua/lua_ui.unity3d" for folder "lua". The manifest is an asset version list; willLoad, when
    /// set, picks which of its bundles to load.
    /// </summary>
    public class AssetLoadAssetBundlesWithManifestOperation : AssetLoadMultiAssetBundlesOperation
    {
        protected string m_ManifestName;
        protected string m_Folder;

        public System.Func<string, bool> willLoad;

        public AssetLoadAssetBundlesWithManifestOperation(string manifestName, string folder)
            : base(new List<string>(), 10, SettingManager.Instance.luaEncryptMode)
        {
            m_ManifestName = manifestName;
            m_Folder = folder;
        }

        public override void Start()
        {
            AssetVersionList manifest = null;
            try
            {
                manifest = JsonUtility.FromJson<AssetVersionList>(File.ReadAllText(SettingManager.Instance.mainResourcePath + m_ManifestName));
            }
            catch (System.Exception e)
            {
                m_Error = "fail to load manifest " + m_ManifestName + ": " + e.Message;
                // Returning before base.Start queues nothing, and the Update and IsDone overrides
                // below then report the operation finished through m_Error.
                return;
            }

            foreach (AssetVersionItem item in manifest.items)
            {
                // A name is kept only if it lies under the folder, including deeper paths such as
                // "lua/sub/x" for folder "lua", ends with GameSettings.ExtName, and passes
                // willLoad when that is set.
                if (item.name.StartsWith(m_Folder + "/") && item.name.EndsWith(GameSettings.ExtName) && (willLoad == null || willLoad(item.name)))
                {
                    m_AssetBundleNames.Add(item.name);
                }
            }
            base.Start();
        }

        public override bool Update()
        {
            // This short-circuits, so the queue is no longer driven once an error is set.
            return string.IsNullOrEmpty(m_Error) && base.Update();
        }

        public override bool IsDone()
        {
            return !string.IsNullOrEmpty(m_Error) || base.IsDone();
        }
    }
}
