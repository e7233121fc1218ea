/*
 * Startup state that brings local content up to date before Lua runs. LoadProcess clears stale
 * main resources after an app-version change and optionally downloads asset updates, showing
 * progress on the splash bar. It then starts the asset-bundle, resource, database and Lua modules
 * in order, waiting on each flag, starts Lua main and moves to GameState_Ready. OnChange fills the
 * first 80% of the bar during download or unzip, and the splash behaviour continues from there.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameState_Upgrading : GameStateBase
{
    private Slider m_ProgressBar;

    private AssetUpdateOperation m_AssetUpdateOp = null;
    private SplashBehaviour m_SplashBehaviour;

    /// <summary>
    /// Records that a download or unzip was seen, so the bar jumps to 80% on completion only if it
    /// had been shown filling.
    /// </summary>
    private bool m_WasUpgradeOrUnzip;

    public override void Enter()
    {
        // check idfa.
        IDFAPlugin idfa = GameObject.Find("GameMain").GetComponent<IDFAPlugin>();
        // The GameMain object, looked up by name above, must exist, while the IDFA component on it
        // is optional.
        if (idfa)
        {
            //for ios
            idfa.SaveIDFA();
        }

        // The splash and its bar are optional; without them the update still runs, only with no
        // visible progress.
        GameObject splashTransition = GameObject.Find("/SplashTransition");
        if (splashTransition != null)
        {
            m_SplashBehaviour = splashTransition.GetComponent<SplashBehaviour>();
            if (m_SplashBehaviour != null)
            {
                m_ProgressBar = m_SplashBehaviour.m_ProgressBar;
                m_ProgressBar.value = 0;
            }
        }

        StartCoroutine(LoadProcess());
    }

    public override void Exit()
    {
        if (m_AssetUpdateOp != null)
        {
            m_AssetUpdateOp.onChange -= OnChange;
        }

        m_ProgressBar = null;
    }

    private IEnumerator LoadProcess()
    {
        float tStart = Time.realtimeSinceStartup;

        string localVersion = PlayerPrefs.GetString("AppVersion", string.Empty);
        // When the installed app version is newer than the one last recorded, previously
        // downloaded main resources are deleted so the update below fetches them fresh.
        if (MiscUtil.CompareVersion(Settings.Instance.appVersion, localVersion) > 0)
        {
            if (System.IO.Directory.Exists(GameSettings.MainResourcePath))
            {
                System.IO.Directory.Delete(GameSettings.MainResourcePath, true);
            }
            PlayerPrefs.SetString("AppVersion", Settings.Instance.appVersion);
        }

        if (GameSettings.UpdateMode)
        {
            string startSceneName = Settings.Instance.GetInitParam<string>("StartSceneName", "Start");
            Debug.Log("Now update with start scene - " + startSceneName);
            // The start scene picks the version files: "Start" uses "appVersion.json" and
            // "mainVersions.json", while a scene named "Math" would use "v_math.json" and
            // "version/scene_math.json".
            m_AssetUpdateOp = FileHelper.Instance.UpdateAsset(startSceneName == "Start" ? "appVersion.json" : ("v_" + startSceneName).ToLower() + ".json", (startSceneName == "Start" ? "mainVersions.json" : "version/scene_" + startSceneName.ToLower() + ".json"), Settings.Instance.resourceUrl);
            m_AssetUpdateOp.onChange += OnChange;
            yield return m_AssetUpdateOp;
            // Update errors are only logged, and startup goes on with whatever content is on disk.
            if (!string.IsNullOrEmpty(m_AssetUpdateOp.Error))
            {
                Debug.Log("[GameState_Upgrading] LoadProcess: " + m_AssetUpdateOp.Error + " - " + m_AssetUpdateOp.Message);
            } else if (m_AssetUpdateOp.IsDone())
            {
                Debug.Log("[GameState_Upgrading] LoadProcess: finish update asset - " + m_AssetUpdateOp.Message);
            }
        }
        
        AssetBundleManager assetBundleManager = AppFacade.Instance.AddModule<AssetBundleManager>();
        while (assetBundleManager.WaitingForInitialize)
        {
            yield return null;
        }

        AppFacade.Instance.AddModule<ResourceManager>();

        // 开始连接数据库，数据库情况->sqliteManage
        DatabaseUpgradeOperation databaseUpgradeOp = SQLiteManager.Instance.Upgrade();
        // The database upgrade is checked for errors only after the manager reports itself
        // initialised; an error is logged and startup still continues.
        while (SQLiteManager.Instance.WaitingForInitialize)
        {
            yield return null;
        }
        if (!string.IsNullOrEmpty(databaseUpgradeOp.Error))
        {
            Debug.LogError("[GameState_Upgrading] LoadProcess: " + databaseUpgradeOp.Error);
        }

        // 开启进度条 100%
        if (m_SplashBehaviour != null)
        {
            if (!m_ProgressBar.gameObject.activeSelf)
            {
                m_ProgressBar.gameObject.SetActive(true);
            }
            // From here the splash behaviour advances the bar itself, given GameMain's RunTime (8
            // by default).
            m_SplashBehaviour.ContinueProgress(GameMain.Instance.RunTime);
        }
        

        // 开始加载相关的lua文件
        LuaManager luaManager = AppFacade.Instance.AddModule<LuaManager>();
        // Initialize runs as a coroutine on the Lua manager itself, and this loop polls its flag
        // each frame.
        luaManager.StartCoroutine(luaManager.Initialize());
        while (luaManager.WaitingForInitialize)
        {
            yield return null;
        }

        float tCost = Time.realtimeSinceStartup - tStart;
        Debug.Log(string.Format("[GameState_Upgrading] LoadProcess: Update asset cost time: {0}", tCost));

        // Lua main starts only after every module above is ready.
        luaManager.StartMain();

        // Leaving this state runs Exit, which detaches OnChange from the update operation.
        GameStateMachine.Instance.StateTransition<GameState_Ready>();
    }

    private void OnChange(float progress)
    {
        
        // 用来更新进度条
        if ((m_ProgressBar != null) && (m_AssetUpdateOp != null))
        {
            if (m_AssetUpdateOp.IsUpgrade() || m_AssetUpdateOp.IsUnzip())
            {
                m_WasUpgradeOrUnzip = true;
                if (!m_ProgressBar.gameObject.activeSelf)
                {
                    m_ProgressBar.gameObject.SetActive(true);
                }
                // The argument is ignored in favour of the operation's own Progress, scaled to
                // 80%: a progress of 0.5 sets the bar to 0.4.
                m_ProgressBar.value = m_AssetUpdateOp.Progress * 0.8f;
            }
            else if (m_AssetUpdateOp.IsDone() && m_WasUpgradeOrUnzip)
            {
                // When no download or unzip happened, the bar is left as it was.
                m_ProgressBar.value = 0.8f;
            }
        }
        
    }
}
