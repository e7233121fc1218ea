/*
 * Loads app configuration from Configs/config.json under the app content path and exposes its keys
 * as typed properties. It also keeps a separate set of init parameters parsed from
 * IOSToUnity.GetInitParams. Initialize starts the Init coroutine, which parses the init params,
 * loads the config with WWW and parses it inside Task.Run, then clears WaitingForInitialize. The
 * config getters read jsonObject directly, so callers should wait until WaitingForInitialize is
 * false. AsyncGetResourceVersion caches a version read from appVersion.json and falls back to
 * appVersion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenlarel;
using Zenlarel.Modules;
using LuaInterface;
using U3D.Threading.Tasks;

public class Settings : Zenlarel.Module
{
	public static Settings Instance
	{
		get
		{
			return AppFacade.Instance.GetModule<Settings>();
		}
	}

	private JObject jsonObject;
	/// <summary>
	/// Stays true if the config file fails to load. It becomes false after the parse even when the
	/// parse threw, and jsonObject is then null.
	/// </summary>
	private bool m_WaitingForInitialize = true;
	public bool WaitingForInitialize
	{
		get
		{
			return m_WaitingForInitialize;
		}
	}

	private string m_ResourceVersion;

	public override void Initialize()
	{
		StartCoroutine(Init());
	}

	private JObject m_InitParamsJsonObject;

	IEnumerator Init()
	{
		string initParamsText = IOSToUnity.GetInitParams();
		try
		{
			// A parse failure is only logged: m_InitParamsJsonObject stays null and every
			// GetInitParam call returns its default.
			m_InitParamsJsonObject = JsonConvert.DeserializeObject<JObject>(initParamsText);
		}
		catch (Exception ex)
		{
			Debug.LogError("[Settings] Initialize: decode init params " + ex);
		}

		string protocol = null;
		if (Application.platform == RuntimePlatform.Android)
		{
			protocol = string.Empty;
		}
		else
		{
			protocol = "file://";
		}

		string configPath = protocol + GameSettings.AppContentPath + "Configs/config.json";
		WWW www = new WWW(configPath);
		yield return www; // 加载配置文件

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("[Settings] Initialize: fail to load config file");
			www.Dispose();
			yield break;
		}

		if (www.isDone)
		{
			string configText = www.text;
			www.Dispose();
			Task.Run(() => {
				try
				{
					jsonObject = JsonConvert.DeserializeObject<JObject>(configText);
				}
				catch (Exception ex)
				{
					Debug.LogError("[Settings] Initialize: " + ex);
				}
				m_WaitingForInitialize = false;
			});
		}
	}

	//------------------------- Config Value ---------------

	public string appVersion
	{
		get
		{
			return Get("appVersion", "0");
		}
	}

	public string resourceUrl
	{
		get
		{
			string platformKey;
			// TV builds look up the "Tv" entry instead of the OS key.
			if (GameMain.Instance.tvVersion)
			{
				platformKey = "Tv";
			}
			else
			{
				platformKey = GameSettings.GetOS(Application.platform);
			}
            JObject resourceTable = jsonObject.Value<JObject>("resourceUrl");
            JToken valueToken = resourceTable.GetValue(platformKey);
			string baseUrl = valueToken.Value<string>();
			// The per-platform base gets appVersion and a trailing slash appended; for example, a
			// base of "res/" with appVersion "1.2" gives "res/1.2/".
			return string.Format("{0}{1}/", baseUrl, appVersion);
		}
	}

	public string versionUrl
	{
		get
		{
			JObject versionUrlTable = jsonObject.Value<JObject>("versionUrl");
			JToken valueToken = versionUrlTable.GetValue(GameSettings.GetOS2());
			return valueToken.Value<string>();
		}
	}

	public string apiUrl
	{
		get
		{
			return Get("apiUrl", string.Empty);
		}
	}

	public string i_apiUrl
	{
		get
		{
			return Get("i_apiUrl", string.Empty);
		}
	}

	public string logUrl
	{
		get
		{
			return Get("logUrl", string.Empty);
		}
	}

	public string appleId
	{
		get
		{
			return Get("appleId", string.Empty);
		}
	}

	public bool luaBundleMode
	{
		get
		{
			return Get("luaBundleMode", false);
		}
	}

	public bool inputSimulationMode
	{
		get
		{
			return Get("inputSimulationMode", false);
		}
	}

	public bool USE_BLUETOOTH
	{
		get
		{
			return Get("USE_BLUETOOTH", false);
		}
	}

	public bool USE_ASSET_BUNDLE
	{
		get
		{
			return Get("USE_ASSET_BUNDLE", false);
		}
	}

	public string CHANNEL_VERSION
	{
		get
		{
			return Get("CHANNEL_VERSION", "unkonw");
		}
	}

	public string[] activeVariants
	{
		get
		{
			List<string> list = new List<string>();
			JToken valueToken = jsonObject.GetValue("activeVariants");
			// A missing or non-array activeVariants entry yields an empty array, not null.
			if (valueToken != null && valueToken.Type == JTokenType.Array)
			{
				JArray activeVariants = valueToken.Value<JArray>();
				for (int i = 0; i < activeVariants.Count; i++)
				{
					list.Add(activeVariants.GetItem(i).Value<string>());
				}
			}
			return list.ToArray();
		}
	}

    public T Get<T>(string key, T defaultValue)
	{
		// The default is used only when the key is absent. A present key is always converted with
		// Value<T>, even if its JSON type differs from T.
		JToken valueToken = jsonObject.GetValue(key);
		if (valueToken != null)
		{
			return valueToken.Value<T>();
		}
		return defaultValue;
	}

    public T GetInitParam<T>(string key, T defaultValue )
	{
		if (m_InitParamsJsonObject == null)
		{
			return defaultValue;
		}
		JToken valueToken = m_InitParamsJsonObject.GetValue(key);
		if (valueToken != null)
		{
			return valueToken.Value<T>();
		}
		return defaultValue;
	}

	/// <summary>
	/// Non-generic form for callers that hold a Type instead of a type parameter. Both the found
	/// value and the default go through Convert.ChangeType to t.
	/// </summary>
	public object GetInitParam(Type t, string key, object defaultValue)
	{
		if (m_InitParamsJsonObject == null)
		{
			return Convert.ChangeType(defaultValue, t);
		}
		JToken valueToken = m_InitParamsJsonObject.GetValue(key);
		if (valueToken != null)
		{
			return Convert.ChangeType(valueToken.Value<object>(), t);
		}
		return Convert.ChangeType(defaultValue, t);
	}

	public void AsyncGetResourceVersion(LuaFunction luaFunc)
	{
		// Once a version is cached, the callback runs at once; otherwise it runs when the
		// coroutine finishes. Each call made before the first load completes starts its own load.
		if (!string.IsNullOrEmpty(m_ResourceVersion))
		{
			luaFunc.Call(m_ResourceVersion);
		}
		else
		{
			StartCoroutine(DoGetResourceVersion(()=> {
			    luaFunc.Call(m_ResourceVersion);
			}));
		}
	}

	IEnumerator DoGetResourceVersion(Action onFinish)
	{
		AssetLoadFileOperation loadAppVersionOp = FileHelper.Instance.LoadFile("appVersion.json", string.Empty);
		yield return loadAppVersionOp;

		// If appVersion.json cannot be loaded, the config's appVersion (default "0") becomes the
		// resource version.
		if (!string.IsNullOrEmpty(loadAppVersionOp.Error))
		{
			m_ResourceVersion = appVersion;
		}
		else
		{
			m_ResourceVersion = loadAppVersionOp.WWW.text;
		}
		onFinish();
	}
}
