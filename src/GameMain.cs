/*
 * Singleton bootstrap that survives scene loads. Awake keeps one instance and sets up randomness,
 * purchases and the BLE auto-disconnect preference. The Start coroutine then sets up crash
 * reporting and fetches four remote flags, two awaited and two left running. It also sets
 * threading, frame rate and sleep, and initialises the Settings and SettingManager modules before
 * handing control to GameStateMachine in GameState_Initializing. Update polls the BLE battery
 * about every two minutes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using U3D.Threading;
using U3D.Threading.Tasks;
using UnityEngine;

public class GameMain : MonoBehaviour
{
    private static GameMain instance = null;


    public int maxFrameRate = 60;

    public float RunTime = 8f;

    public string AppChannel = "App Store";

    public bool tvVersion;
    public bool isDangBei = false;

    public bool showBlueTooth = false;
    public bool unlockedLevel_Conf = false;
    public bool hideRealClass = false;
    public bool hideMiaoGames = false;
    public bool AndroidPlatform = false;
    public bool HuaWeiSDK = false;

    private float totalTime;

    public string AutoBuying = "false";

    public static GameMain Instance
    {
        get
        {
            return instance;
        }
    }

    public void setBuying(string value)
    {
        AutoBuying = value;
    }

    void Awake()
    {
        GL.Clear(false, true, Color.white);

        // Later copies, for example from reloading the scene that holds this object, are destroyed
        // and return before any setup, so the setup below runs only for the kept instance.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }

        UnityEngine.Random.InitState(System.Environment.TickCount);

        IOSIAP.getInstance().Init();

        // A missing key defaults to 1, so auto-disconnect stays on until the setting is stored as
        // something else.
        int flag = PlayerPrefs.GetInt("Setting_Auto_Disconnect_BLE", 1);
        if (flag == 1)
            IOSToUnity.startAutoDisconnect();
        else
            IOSToUnity.stopAutoDisconnect();
    }

    public void Test()
    {
        // Does nothing off Android; on Android it calls HXLogin on the current Unity activity, and
        // the using blocks dispose both Java handles.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("HXLogin");
                }
            }
        }
    }

    IEnumerator Start()
    {
        BuglyAgent.ConfigDebugMode(false);
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
        BuglyAgent.EnableExceptionHandler();

        AndroidPlatform = true;

        OKidsTags.Init();

        // Not awaited, so showBlueTooth may still be false when later steps and the first states
        // read it.
        StartCoroutine(BlueToothParent());

        yield return StartCoroutine(UnlockedLevels());

        // Also not awaited; hideRealClass can change after startup has moved on.
        StartCoroutine(HideRealCourseClass());

        yield return StartCoroutine(HideMiaoMathGame());

        Dispatcher.Initialize();
        Task.defaultThreadPool.maxThreads = 5;
        Application.targetFrameRate = maxFrameRate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        AppFacade.Instance.Initialize(gameObject);

        Settings settings = AppFacade.Instance.AddModule<Settings>();
        // Settings must finish its own initialisation before SettingManager starts, so this polls
        // once per frame.
        while (settings.WaitingForInitialize)
        {
            yield return null;
        }
        yield return StartCoroutine(AppFacade.Instance.AddModule<SettingManager>().Initialize());

        GameStateMachine stateMachine = AppFacade.Instance.AddModule<GameStateMachine>();
        // From here the state machine drives startup, and GameState_Initializing adds the
        // remaining modules.
        stateMachine.StateTransition<GameState_Initializing>();

        GameObject TV_ICON = GameObject.Find("TV_ICON");
        if (TV_ICON != null)
        {
            // TV_ICON is optional; when present it is shown only when isDangBei is set.
            TV_ICON.SetActive(isDangBei);
        }
    }

    IEnumerator BlueToothParent()
    {
        WWW www = new WWW("http://www.config-host.example/bluetooth_parent_20180929.php"); 
        yield return www;
        // Each flag becomes true only when the request had no transport error and the app runs on
        // iPhone; any other platform gets false whatever the server returns.
        if (string.IsNullOrEmpty(www.error) && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            showBlueTooth = true;
        }else
        {
            showBlueTooth = false;
        }
    }

    IEnumerator UnlockedLevels()
    {
        WWW www = new WWW("http://www.config-host.example/unlockLevel_20180804D.php");
        yield return www;
        if (string.IsNullOrEmpty(www.error) && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            unlockedLevel_Conf = true;
        }
        else
        {
            unlockedLevel_Conf = false;
        }
    }

    IEnumerator HideRealCourseClass()
    {
        WWW www = new WWW("http://www.config-host.example/hiderealclass_20180929.php");
        yield return www;
        if (string.IsNullOrEmpty(www.error) && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            hideRealClass = true;
        }
        else
        {
            hideRealClass = false;
        }
    }

    IEnumerator HideMiaoMathGame()
    {
        WWW www = new WWW("http://www.config-host.example/hidemiaogame_20180804D.php");
        yield return www;
        if (string.IsNullOrEmpty(www.error) && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            hideMiaoGames = true;
        }
        else
        {
            hideMiaoGames = false;
        }
    }

    void Update()
    {
        totalTime += UnityEngine.Time.deltaTime;
        // Resets to zero instead of subtracting 120, so the last frame's overshoot is dropped and
        // each interval runs slightly over two minutes.
        if (totalTime > 120)
        {
            totalTime = 0;
            IOSToUnity.bleBattery();
        }
    }

    void OnApplicationFocus(bool isFocus)
    {
    }

    private void OnApplicationPause(bool isPause)
    {
    }
}
