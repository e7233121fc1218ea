/*
 * Loads config.json from StreamingAssets and serves typed settings and derived paths from it.
 * Initialize is a coroutine: it reads the file with WWW, parses it and the Android launch
 * parameters on a worker task, and yields each frame until that task ends. Before a config is
 * parsed, GetValue returns its defaults, but versionUrl, resourceUrl and activeVariants read
 * m_JsonObject directly and need it loaded. Other code finds this module through AppFacade by its
 * "SettingManager" alias. Most paths are built from the platform and the lowercased appName.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using Zenlarel.Utilities;

namespace Zenlarel.Modules
{
    public class SettingManager : Module
    {
        /// <summary>
        /// Not read from the config; callers change it through firstSceneName.
        /// </summary>
        private string m_FirstSceneName = "SplashScene";

        private JObject m_InitParamsJsonObject;

        public SettingManager()
            : base()
        {
        }

        /// <summary>
        /// AddModule registers this string as the type's alias, which Instance relies on.
        /// </summary>
        public override string Alias
        {
            get
            {
                return "SettingManager";
            }
        }

        /// <summary>
        /// Null until AddModule&lt;SettingManager&gt; has run.
        /// </summary>
        public static SettingManager Instance
        {
            get { return AppFacade.Instance.GetModuleByAlias<SettingManager>("SettingManager"); }
        }


        /// <summary>
        /// The parsed config. It is null until Initialize's task parses it, and stays null if
        /// parsing fails.
        /// </summary>
        protected JObject m_JsonObject;
        public JObject JsonObject
        {
            get { return m_JsonObject; }
            set { m_JsonObject = value; }
        }

        /// <summary>
        /// Launch parameters parsed in Initialize. Null when none were given or they did not parse.
        /// </summary>
        private JObject m_InitParams;

        public IEnumerator Initialize()
        {
            // Once a config is parsed, repeat calls end at once. A failed load leaves m_JsonObject
            // null, so calling again retries.
            if (IsInitialized())
            {
                yield break;
            }

            string path = PathUtil.WrapWWWPath(Application.streamingAssetsPath + "/Configs/config.json");
            WWW www = new WWW(path);
            // Yielding the WWW resumes the coroutine once the request has finished.
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("[SettingManager] Initialize: fail to load config file.");
                www.Dispose();
                yield break;
            }

            if (www.isDone)
            {
                string jsonText = www.text;
                www.Dispose();
                bool isDone = false;
                // Read on the main thread before the task starts; only the parsing runs on the
                // worker.
                string initParamsText = GetInitParamsText();
                U3D.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // A failed parse is logged and leaves m_JsonObject null, so GetValue falls
                        // back to defaults and a later Initialize tries again.
                        m_JsonObject = JsonConvert.DeserializeObject<JObject>(jsonText);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("[SettingManager] Initialize: " + ex);
                    }

                    // Blank or null launch text, always blank off Android, leaves m_InitParams
                    // null, so GetInitParam returns its defaults.
                    if (initParamsText != null && initParamsText.Trim() != string.Empty)
                    {
                        try
                        {
                            m_InitParams = JsonConvert.DeserializeObject<JObject>(initParamsText);
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError("[SettingManager] Initialize: deserialize init params failed " + ex);
                        }
                    }

                    // Set after both parse attempts, whether they succeeded or not, so the wait
                    // below ends.
                    isDone = true;
                });

                // Checks once per frame. The coroutine ends only after the worker has written both
                // fields.
                while (!isDone)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// A missing config or key gives defaultValue. A present value is converted with
        /// JToken.Value&lt;T&gt;, which throws when it cannot convert, e.g. the string "yes" read
        /// as bool.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            if (m_JsonObject == null)
            {
                return defaultValue;
            }

            JToken result = m_JsonObject.GetValue(key);
            if (result != null)
            {
                return result.Value<T>();
            }

            return defaultValue;
        }

        /// <summary>
        /// Runtime-type lookup: the found value or the default goes through Convert.ChangeType,
        /// e.g. a JSON integer 5 read as typeof(string) gives "5". A null default for a value type
        /// throws.
        /// </summary>
        public object GetValue(System.Type t, string key, object defaultValue)
        {
            if (m_JsonObject == null)
            {
                return System.Convert.ChangeType(defaultValue, t);
            }

            JToken result = m_JsonObject.GetValue(key);
            if (result != null)
            {
                return System.Convert.ChangeType(result.Value<object>(), t);
            }

            return System.Convert.ChangeType(defaultValue, t);
        }

        private bool IsInitialized()
        {
            return m_JsonObject != null;
        }

        #region config 
        public string appName
        {
            get
            {
                // dataPath and the relative module paths build on this name, so a different
                // appName moves them.
                return GetValue<string>("appName", "Zenlarel");
            }

            
        }

        public string appVersion
        {
            get
            {
                // Appended to resourceUrl, so each app version downloads from its own folder.
                return GetValue<string>("appVersion", "0");
            }
        }

        public bool tv
        {
            get
            {
                return GetValue<bool>("tv", false);
            }
        }

        public string channel
        {
            get
            {
                return GetValue<string>("channel", string.Empty);
            }
        }

        public bool debugMode
        {
            get
            {
                return GetValue<bool>("debugMode", false);
            }
        }

        public bool inputSimulationMode
        {
            get
            {
                return GetValue<bool>("inputSimulationMode", false);
            }
        }

        public bool luaBundleMode
        {
            get
            {
                return GetValue<bool>("luaBundleMode", false);
            }
        }

        public bool luaDebugMode
        {
            get
            {
                return GetValue<bool>("luaDebugMode", false);
            }
        }

        public bool luaEncryptMode
        {
            get
            {
                return GetValue<bool>("luaEncryptMode", false);
            }
        }

        public string luaSecret
        {
            get
            {
                return GetValue<string>("luaSecret", "LUA_SECRET_PLACEHOLDER");
            }
        }

        public bool assetBundleEncryptMode
        {
            get
            {
                return GetValue<bool>("assetBundleEncryptMode", false);
            }
        }

        public string assetBundleEncryptSecret
        {
            get
            {
                return GetValue<string>("assetBundleEncryptSecret", string.Empty);
            }
        }

        /// <summary>
        /// Defaults to true, unlike the other mode flags.
        /// </summary>
        public bool updateMode
        {
            get
            {
                return GetValue<bool>("updateMode", true);
            }
        }

        public string moduleResourceRelativePath
        {
            get
            {
                // Lowercased app name, e.g. "Zenlarel" gives "zenlarel/resource/module/". The
                // video path below becomes "zenlarel/resource/module/video/".
                return string.Format("{0}/{1}/{2}/", appName.ToLower(), "resource", "module");
            }
        }

        public string moduleVideoRelativePath
        {
            get
            {
                return string.Format("{0}{1}/", moduleResourceRelativePath, "video");
            }
        }

        public string i_apiUrl
        {
            get
            {
                return GetValue<string>("i_apiUrl", string.Empty);
            }
        }

        public string i3_apiUrl
        {
            get
            {
                return GetValue<string>("i3_apiUrl", string.Empty);
            }
        }

        public string videoUrl
        {
            get
            {
                return GetValue<string>("videoUrl", string.Empty);
            }
        }

        /// <summary>
        /// Expects a "versionUrl" object whose keys are the names from GameSettings.GetOS2(). It
        /// throws instead of returning a default when the config or that object is missing.
        /// </summary>
        public string versionUrl
        {
            get
            {
                JObject result = m_JsonObject.Value<JObject>("versionUrl");

                JToken valueResult = result.GetValue(GameSettings.GetOS2());
                return valueResult.Value<string>();
            }
        }

        /// <summary>
        /// A non-empty channel with its own entry takes priority. Otherwise the platform's OS name
        /// is the key, with "Android" changed to "AndroidTV" when tv is set. The version and a
        /// slash are appended, e.g. base B with appVersion "1.2" gives B + "1.2/". With no match
        /// the result is empty; the "resourceUrl" object itself must exist.
        /// </summary>
        public string resourceUrl
        {
            get
            {
                string targetChannel = this.channel;
                JToken channelResult = null;
                JObject result = m_JsonObject.Value<JObject>("resourceUrl");
                if (!string.IsNullOrEmpty(targetChannel) && result.TryGetValue(targetChannel, out channelResult))
                {
                    string baseUrl = channelResult.Value<string>();
                    return string.Format("{0}{1}/", baseUrl, appVersion);
                }
                else
                {
                    string os = GameSettings.GetOS(Application.platform);

                    if (os == "Android" && tv == true)
                    {
                        os = "AndroidTV";
                    }
                    if (result.TryGetValue(os, out channelResult))
                    {
                        string baseUrl = channelResult.Value<string>();
                        return string.Format("{0}{1}/", baseUrl, appVersion);
                    }
                }
                return string.Empty;
            }
        }

        public string logUrl
        {
            get
            {
                return GetValue<string>("logUrl", string.Empty);
            }
        }

        public string apiUrl
        {
            get
            {
                return GetValue<string>("apiUrl", string.Empty);
            }
        }

        /// <summary>
        /// Devices with less than 2048 MB of system memory use the "lowMemory" list, others use
        /// "default". A missing "activeVariants" key or list gives an empty array.
        /// </summary>
        public string[] activeVariants
        {
            get
            {
                List<string> result = new List<string>();
                string key = "default";
                if (lowMemoryDevice)
                {
                    key = "lowMemory";
                }

                JToken t = m_JsonObject.GetValue("activeVariants");
                if (t != null)
                {
                    JArray array = t.Value<JArray>(key);
                    if (array != null)
                    {
                        for (int i = 0; i < array.Count; ++i)
                        {
                            result.Add(array.GetItem(i).Value<string>());
                        }
                    }
                }

                return result.ToArray();
            }
        }

        public bool lowMemoryDevice
        {
            get
            {
                return SystemInfo.systemMemorySize < 2048;
            }
        }

        public string appleId
        {
            get
            {
                return GetValue<string>("appleId", string.Empty);
            }
        }



        /// <summary>
        /// Platform-specific content folder: inside the APK as a jar URL on Android, the Raw folder
        /// under dataPath on iOS, and StreamingAssets elsewhere.
        /// </summary>
        public string appContentPath
        {
            get
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    return "jar:file://" + Application.dataPath + "!/assets/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    return Application.dataPath + "/Raw/";
                }
                else
                {
                    return Application.streamingAssetsPath + "/";
                }
            }
        }

        public string osAppContentPath
        {
            get
            {
                return appContentPath + GameSettings.GetOS(Application.platform) + "/";
            }
        }

        /// <summary>
        /// Root for the tmp, install, database and resource folders below. It is persistentDataPath
        /// plus the lowercased app name on mobile, a folder beside Assets in the editor, and an
        /// OS-named folder under StreamingAssets on other platforms. For example, a root ending in
        /// "zenlarel/" gives "zenlarel/tmp/" for tmpPath.
        /// </summary>
        public string dataPath
        {
            get
            {
                if (Application.isMobilePlatform)
                {
                    return Application.persistentDataPath + "/" + appName.ToLower() + "/";
                }
                else if (Application.platform == RuntimePlatform.OSXEditor
                      || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    // Cuts at the last '/', so an editor dataPath of "/proj/Assets" gives
                    // "/proj/zenlarel/", beside the Assets folder.
                    int index = Application.dataPath.LastIndexOf('/');
                    return Application.dataPath.Substring(0, index + 1) + appName.ToLower() + "/";
                }

                return Application.streamingAssetsPath + "/" + GameSettings.GetOS() + "/";
            }
        }

        public string resourcePath
        {
            get
            {
                return dataPath + "resource/";
            }
        }

        public string moduleResourcePath
        {
            get
            {
                return resourcePath + "module/";
            }
        }

        public string mainResourcePath
        {
            get
            {
                return resourcePath + "main/";
            }
        }

        public string tmpPath
        {
            get
            {
                return dataPath + "tmp/";
            }
        }

        public string installPath
        {
            get
            {
                return dataPath + "install/";
            }
        }

        public string databasePath
        {
            get
            {
                return dataPath + "database/";
            }
        }

        public string firstSceneName
        {
            get
            {
                return m_FirstSceneName;
            }

            set
            {
                m_FirstSceneName = value;
            }
        }

        /// <summary>
        /// Reads the launch parameters the way GetValue reads the config; a present value that
        /// cannot convert to T throws.
        /// </summary>
        public T GetInitParam<T>(string key, T defaultValue)
        {
            if (m_InitParams == null)
            {
                return defaultValue;
            }

            JToken result = m_InitParams.GetValue(key);
            if (result != null)
            {
                return result.Value<T>();
            }

            return defaultValue;
        }

        /// <summary>
        /// Runtime-type counterpart over the launch parameters, with the same Convert.ChangeType
        /// rules as GetValue.
        /// </summary>
        public object GetInitParam(System.Type t, string key, object defaultValue)
        {
            if (m_InitParams == null)
            {
                return System.Convert.ChangeType(defaultValue, t);
            }

            JToken result = m_InitParams.GetValue(key);
            if (result != null)
            {
                return System.Convert.ChangeType(result.Value<object>(), t);
            }

            return System.Convert.ChangeType(defaultValue, t);
        }


        #endregion

        #region parse init params

        /// <summary>
        /// Returns an empty string on platforms other than Android. On Android it calls
        /// GetStartSceneName on the current Unity activity, which must provide that Java method,
        /// and Initialize parses the returned text as JSON.
        /// </summary>
        public static string GetInitParamsText()
        {
            string result = string.Empty;
            if (Application.platform == RuntimePlatform.Android)
            {
                    using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (var actObj = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            result = actObj.Call<string>("GetStartSceneName");
                        }
                    }
            }

            return result;
        }

        #endregion
    }


}
