/*
 * Loads the Lua runtime and its Lua asset bundles, and tracks which bundles are already
 * registered. Initialize must run first as a coroutine. It adds the client component and waits for
 * its init callback. In bundle mode it then loads every bundle the main manifest names and reports
 * progress until InitializeProgress reaches 1. The public Load methods let Lua request more
 * bundles later. Each starts an operation and adds it to m_InProgressOperations, so Update calls
 * it each frame. On success the bundles are registered with LuaFileUtils and their names are
 * recorded in m_LoadedBundles, which later loads check so they can skip work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using Zenlarel.Utilities;

namespace Zenlarel.Modules
{
    public class LuaManager : Module
    {
        public override string Alias
        {
            get
            {
                return "LuaManager";
            }
        }

        /// <summary>
        /// Looks the module up by the same string that Alias returns, so the two must stay equal
        /// for the lookup to find this instance.
        /// </summary>
        public static LuaManager Instance
        {
            get
            {
                return AppFacade.Instance.GetModuleByAlias<LuaManager>("LuaManager");
            }
        }

        /// <summary>
        /// Starts at 0. In bundle mode Initialize copies the manifest request's progress into it,
        /// and it sets it to 1 when done. Without bundle mode it goes straight from 0 to 1.
        /// </summary>
        public float InitializeProgress { get; set; }

        /// <summary>
        /// True until Initialize has finished.
        /// </summary>
        public bool WaitingForInitialize
        {
            get { return InitializeProgress < 1.0f; }
        }

        /// <summary>
        /// Null until Initialize adds the component, so StartMain must not be called before
        /// Initialize has run.
        /// </summary>
        protected SimpleLuaClient m_LuaClient;
        /// <summary>
        /// Set by OnLuaClientInited; Initialize polls it once per frame.
        /// </summary>
        protected bool m_IsLuaClientInited = false;
        /// <summary>
        /// Lowercased bundle names as the load operations report them, e.g. "lua/lua_ui.unity3d".
        /// Only AddSearchBundle fills it, and nothing here empties it.
        /// </summary>
        protected HashSet<string> m_LoadedBundles = new HashSet<string>();
        /// <summary>
        /// Operations started by the Load methods. Update calls each one every frame and drops it
        /// once its Update returns false.
        /// </summary>
        protected List<Operation> m_InProgressOperations = new List<Operation>();

        public IEnumerator Initialize()
        {
            var tStart = Time.realtimeSinceStartup;
            {
                // Cleared before the component is added, so the loop below waits for this client's
                // init callback.
                m_IsLuaClientInited = false;
                m_LuaClient = this.gameObject.AddComponent<SimpleLuaClient>();
                m_LuaClient.onInit += OnLuaClientInited;
                while (!m_IsLuaClientInited) yield return null;
                // The handler is detached once the flag is set, so later init events from the
                // client no longer touch it.
                m_LuaClient.onInit -= OnLuaClientInited;

                if (SettingManager.Instance.debugMode)
                {
                    Debug.LogFormat("[LuaManager] Initialize: init lua client cost time: {0}",
                        Time.realtimeSinceStartup - tStart);
                }
            }

            var loadLuaBundle = SettingManager.Instance.luaBundleMode;
            if (loadLuaBundle)
            {
                // Switches LuaFileUtils to reading scripts from bundles. This is only reached when
                // the setting is true, so a false setting leaves its mode as it was.
                LuaFileUtils.Instance.beZip = loadLuaBundle;
                float tStart2 = Time.realtimeSinceStartup;

                Debug.Log(Constants.manifestFolder + Constants.mainManifestFile);
                var request = LoadLuaBundlesWithManifest(Constants.manifestFolder + Constants.mainManifestFile);
                // Polls the request each frame and mirrors its Progress. The request itself is
                // called by Update through m_InProgressOperations.
                while (!request.IsDone())
                {
                    InitializeProgress = request.Progress;
                    yield return null;
                }

                // An error is only logged. Initialize still finishes and sets progress to 1, with
                // no bundles from this manifest registered.
                if (!string.IsNullOrEmpty(request.Error))
                {
                    Debug.LogError("[LuaManager] Initialize: " + request.Error);
                }
                else if (request.IsDone())
                {
                    AddSearchBundles(request.LoadedAssetBundles);
                    Debugger.Log("[LuaManager] Load lua assetbundle cost time: {0}", Time.realtimeSinceStartup - tStart2);
                }
            }
            InitializeProgress = 1.0f;
        }

        private void OnLuaClientInited()
        {
            m_IsLuaClientInited = true;
        }

        /// <summary>
        /// Tells the client the Lua files are loaded. Call it only after Initialize has completed,
        /// since m_LuaClient is set there and bundle scripts are registered there.
        /// </summary>
        public void StartMain()
        {
            m_LuaClient.OnLuaFilesLoaded();
        }

        /// <summary>
        /// Returns whatever the main Lua state's Collect returns, or 0 when there is no main state.
        /// </summary>
        public int Collect()
        {
            var mainState = LuaClient.GetMainState();
            if (mainState != null)
            {
                return mainState.Collect();
            }
            return 0;
        }

        // Bundle + lua, async
        public void LoadLuaBundle(string abName, LuaFunction luaFunc)
        {
            // The set holds lowercased full names, e.g. "lua/lua_ui.unity3d" for "lua_ui.unity3d".
            // A loaded bundle calls back at once with no argument; otherwise the callback gets an
            // error string or null once loaded.
            if (m_LoadedBundles.Contains(("lua/" + abName).ToLower()))
            {
                luaFunc.Call();
                return;
            }
            StartCoroutine(DoLoadLuaBundle(abName, error => 
            {
                luaFunc.Call(error);
            }));
        }

        /// <summary>
        /// Each name is checked against m_LoadedBundles as passed, lowercased, and names found
        /// there are dropped. When nothing is left, the callback runs at once with no argument.
        /// Otherwise it gets the error string, or null, after the remaining bundles load.
        /// </summary>
        public void LoadMultiLuaBundles(string[] abNames, LuaFunction luaFunc)
        {
            List<string> abNameList = new List<string>();
            for (int i = 0; i < abNames.Length; i++)
            {
                string abName = abNames[i];
                if (m_LoadedBundles.Contains(abName.ToLower())) continue;
                abNameList.Add(abName);
            }
            if (abNameList.Count > 0)
            {
                StartCoroutine(DoLoadMultiLuaBundles(abNameList, error =>
                {
                    luaFunc.Call(error);
                }));
            }
            else
            {
                luaFunc.Call();
            }
        }

        /// <summary>
        /// Always starts a load. Bundles the manifest lists that are already recorded are skipped
        /// by the willLoad filter in the protected overload.
        /// </summary>
        public void LoadLuaBundlesWithManifest(string manifestName, LuaFunction luaFunc)
        {
            StartCoroutine(DoLoadLuaBundlesWithAssetVersions(manifestName, error =>
            {
                luaFunc.Call(error);
            }));
        }

        /// <summary>
        /// The three Do coroutines share one pattern: wait on the operation, report its Error if
        /// one is set, otherwise register what it loaded and report null. onFinish runs only in
        /// those two branches.
        /// </summary>
        protected IEnumerator DoLoadLuaBundlesWithAssetVersions(string manifestName, Action<string> onFinish)
        {
            var request = LoadLuaBundlesWithManifest(manifestName);
            yield return request;
            if (!string.IsNullOrEmpty(request.Error))
            {
                onFinish(request.Error);
            }
            else if (request.IsDone())
            {
                AddSearchBundles(request.LoadedAssetBundles);
                onFinish(null);
            }
        }

        protected IEnumerator DoLoadLuaBundle(string assetBundleName, Action<string> onFinish)
        {
            var request = LoadLuaBundle(assetBundleName);
            yield return request;
            if (!string.IsNullOrEmpty(request.Error))
            {
                onFinish(request.Error);
            }
            else if (request.IsDone())
            {
                AddSearchBundle(request.AssetBundleName, request.AssetBundle);
                onFinish(null);
            }
        }

        protected IEnumerator DoLoadMultiLuaBundles(List<string> abNames, Action<string> onFinish)
        {
            var request = LoadMultiLuaBundles(abNames);
            yield return request;
            if (!string.IsNullOrEmpty(request.Error))
            {
                onFinish(request.Error);
            }
            else if (request.IsDone())
            {
                AddSearchBundles(request.LoadedAssetBundles);
                onFinish(null);
            }
        }

        protected AssetLoadAssetBundlesWithManifestOperation LoadLuaBundlesWithManifest(string manifestName)
        {
            var request = new AssetLoadAssetBundlesWithManifestOperation(manifestName, "lua");
            // The filter gets each bundle name the manifest lists. It loads a bundle only when the
            // lowercased name is not yet in m_LoadedBundles.
            request.willLoad = delegate (string name) { return !m_LoadedBundles.Contains(name.ToLower()); };
            request.Start();
            // Adding the operation to the list lets Update call its Update every frame, while the
            // caller only polls or waits on it.
            m_InProgressOperations.Add(request);
            return request;
        }

        protected AssetLoadMultiAssetBundlesOperation LoadMultiLuaBundles(List<string> abNames)
        {
            var request = new AssetLoadMultiAssetBundlesOperation(abNames, 10, SettingManager.Instance.luaEncryptMode);
            request.Start();
            m_InProgressOperations.Add(request);
            return request;
        }

        protected AssetLoadAssetBundleOperation LoadLuaBundle(string assetBundleName)
        {
            // The "lua/" prefix gives the form stored in m_LoadedBundles: "lua_ui.unity3d" is
            // requested as "lua/lua_ui.unity3d". Both the main and module resource paths are added
            // as search paths before Start.
            var request = new AssetLoadAssetBundleOperation("lua/" + assetBundleName, null, SettingManager.Instance.luaEncryptMode);
            request.AddSearchPath(SettingManager.Instance.mainResourcePath, false);
            request.AddSearchPath(SettingManager.Instance.moduleResourcePath, false);
            request.Start();
            m_InProgressOperations.Add(request);
            return request;
        }

        private void AddSearchBundles(Dictionary<string, AssetBundle> loadedAssetBundles)
        {
            if (loadedAssetBundles != null)
            {
                foreach (var pair in loadedAssetBundles)
                {
                    AddSearchBundle(pair.Key, pair.Value);
                }
            }
        }

        private void AddSearchBundle(string abName, AssetBundle ab)
        {
            // The ".unity3d" check is case-sensitive. Names without that exact ending are neither
            // recorded nor registered.
            if (abName.EndsWith(".unity3d"))
            {
                m_LoadedBundles.Add(abName.ToLower());

                // Example: "lua/lua_ui.unity3d" is recorded as it is and registered with
                // LuaFileUtils as "lua_ui". Replace removes every occurrence of each piece, not
                // just the prefix and suffix.
                abName = abName.Replace("lua/", string.Empty);
                abName = abName.Replace(".unity3d", string.Empty);
                LuaFileUtils.Instance.AddSearchBundle(abName.ToLower(), ab);
            }
        }

        protected virtual void Update()
        {
            // i only advances when the item stays, because RemoveAt shifts the next item into slot
            // i. With [A, B, C] and A finished, B moves to index 0 and is updated in the same
            // pass.
            for (int i = 0; i < m_InProgressOperations.Count;)
            {
                if (!m_InProgressOperations[i].Update())
                {
                    m_InProgressOperations.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
    }
}
