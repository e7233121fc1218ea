/*
 * Drives the game's screen behaviours through a stepped test engine. Each test builds GameObjects
 * and modules in a TestWorld and feeds in fake input, served HTTP answers or fields set by
 * reflection. It then advances frames with Engine.Step and checks what reached Lua, the UI or the
 * ad plugin. LuaSink is the shared bridge for tests that reach Lua: its script sends every
 * callback into one list, so tests read event names and formatted positions in arrival order.
 * Click and Step are the only input drivers, and the mouse state set before a Step is what
 * components see during that frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenlarel;
using Zenlarel.Modules;

namespace Game.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// A Lua state with a listener table and functions that hand to Received the position that
        /// Lua reads from what they get (a touch's X and Y, or a gesture's position), or nil.
        /// </summary>
        class LuaSink : IDisposable
        {
            /// <summary>
            /// Filled by the sink delegate in call order. Tests clear it between phases so each
            /// assertion sees only that phase's callbacks.
            /// </summary>
            public readonly List<(string name, object value)> Received = new List<(string, object)>();
            public readonly LuaState State = new LuaState();
            public readonly LuaTable Listener;

            public LuaSink()
            {
                // where formats a gesture by its position field, or else a touch by X and Y,
                // giving strings such as "10.0,20.0"; a nil argument stays nil. onEvent reports
                // the key only when it is called with listener as self, so a wrong self shows up
                // as 'another table'.
                State.DoString(@"
                    listener = {}
                    function setSink(s) sink = s end
                    function where(v) return v and (v.position and v.position.x .. ',' .. v.position.y or v.X .. ',' .. v.Y) end
                    function onEvent(self, key, args) sink(self == listener and key or 'another table', where(args)) end
                    function onBegin(g) sink('begin', where(g)) end
                    function onMoved(g) sink('moved', where(g)) end
                    function onEnded(g) sink('ended', where(g)) end");
                // Every handler calls the global sink, so this must run before any event fires;
                // the C# delegate becomes that global.
                State.GetFunction("setSink").Call((Action<string, object>)((name, value) => Received.Add((name, value))));
                Listener = State.GetTable("listener");
            }

            /// <summary>
            /// Looks up a global Lua function by name on every access, as in lua["onEvent"].
            /// </summary>
            public LuaFunction this[string name]
            {
                get { return State.GetFunction(name); }
            }

            public void Dispose()
            {
                State.Dispose();
            }
        }

        /// <summary>
        /// Runs the given number of engine frames; the default of one processes input set just
        /// before exactly once.
        /// </summary>
        static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step();
            }
        }

        /// <summary>
        /// Sets the mouse position and button 0, then runs one frame, so each call is one frame of
        /// touch input. Two downs in a row read as a press and then a move, and an up ends the
        /// touch.
        /// </summary>
        static void Click(float x, float y, bool down)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Input.SetMouseButton(0, down);
            Step();
        }

        /// <summary>
        /// Serves an update from 1.0.0 to 1.0.1 with one Lua file, then samples the splash progress
        /// bar once per wait check until it reads exactly 1, with a limit of 60.
        /// </summary>
        [Fact]
        public void SplashBarOfTheStartReachesOneAfterTheUpdate()
        {
            using (var world = new TestWorld())
            {
                world.Serve("1.0.0/appVersion.json", "1.0.1");
                world.Serve("1.0.0/mainVersions.json", "{\"version\":\"1.0.1\",\"items\":[{\"name\":\"lua/Main.lua\",\"hash\":\"h1\",\"size\":19}]}");
                world.Serve("1.0.0/lua/Main.lua", "function Main() end");
                new GameObject("Main Camera").AddComponent<Camera>();
                var splashTransition = new GameObject("SplashTransition");
                var splash = splashTransition.AddComponent<SplashBehaviour>();
                splash.image = splashTransition.AddComponent<RawImage>();
                splash.camera = new GameObject("SplashCamera").AddComponent<Camera>();
                var logo = new GameObject("Logo");
                var skeleton = logo.AddComponent<Spine.Unity.SkeletonGraphic>();
                splash.logo = logo.AddComponent<SpineUtil>();
                splash.m_ProgressBar = new GameObject("ProgressBar").AddComponent<Slider>();
                var completed = new List<string>();
                skeleton.AnimationState.Complete += entry => completed.Add(entry.animation.name);
                new GameObject("GameMain").AddComponent<GameMain>().RunTime = 0.3f;

                var values = new List<float>();
                // Recording the value on every check keeps the bar's whole path to 1 for the
                // assertions that follow.
                Assert.True(TestWorld.WaitFor(() => { values.Add(splash.m_ProgressBar.value); return values[values.Count - 1] == 1f; }, 60));

                // The bar must pass through the band from 0.8 up to just below 1 and must never
                // decrease between samples; for example, 0.8 followed by 0.79 fails.
                Assert.Contains(values, v => v >= 0.8f && v < 1f);
                for (int i = 1; i < values.Count; i++)
                {
                    Assert.True(values[i] >= values[i - 1], "the bar went back");
                }
                // Exactly one logo animation, show, must complete.
                Assert.True(TestWorld.WaitFor(() => completed.Count > 0));
                Assert.Equal(new[] { "show" }, completed);
                // The mask is centred at X -0.5 and Y 0.5, and its Y scale equals its X scale
                // times 9/16 to three decimals; for example, an X scale of 1.6 gives 0.9.
                Material mask = splash.image.material;
                Assert.Equal(-0.5f, mask.GetFloat("_MaskPivotX"));
                Assert.Equal(0.5f, mask.GetFloat("_MaskPivotY"));
                Assert.Equal(mask.GetFloat("_MaskScaleX") * 9f / 16f, mask.GetFloat("_MaskScaleY"), 3);
                Assert.NotNull(splash.image.texture);
                // The splash camera renders into the same texture that the RawImage shows.
                Assert.Same(splash.image.texture, splash.camera.targetTexture);

                // The destruction takes effect after a frame. The image texture is then checked
                // with Unity's overloaded ==, which also treats destroyed objects as null, so
                // Assert.True is used rather than Assert.Null.
                UnityEngine.Object.Destroy(splashTransition);
                Step();
                Assert.Null(splash.camera.targetTexture);
                Assert.True(splash.image.texture == null);
            }
        }

        /// <summary>
        /// Builds the ProgressBar &gt; Mask &gt; FillArea hierarchy, with a mask 485 wide, so
        /// ProgressBarView can drive the fill width from game.load notifications.
        /// </summary>
        [Fact]
        public void ProgressBarFillFollowsGameLoadWhileEnabled()
        {
            using (new TestWorld(false))
            {
                AppFacade.Instance.Initialize(new GameObject("GameMain"));
                AppFacade.Instance.AddModule<ReceptorManager>();
                var bar = new GameObject("ProgressBar");
                var mask = new GameObject("Mask").AddComponent<RectTransform>();
                mask.sizeDelta = new Vector2(485, 40);
                mask.SetParent(bar.transform);
                var fill = new GameObject("FillArea").AddComponent<RectTransform>();
                fill.SetParent(mask);
                var view = bar.AddComponent<ProgressBarView>();

                // A load of 0.5 gives a fill 250 wide, and a load of 3 is capped at 500.
                ReceptorManager.Instance.Notify("game.load", 0.5f);
                Assert.Equal(250f, fill.sizeDelta.x);
                ReceptorManager.Instance.Notify("game.load", 3f);
                Assert.Equal(500f, fill.sizeDelta.x);

                // A disabled view ignores notifications, so the width stays at 500.
                view.enabled = false;
                ReceptorManager.Instance.Notify("game.load", 0.2f);
                Assert.Equal(500f, fill.sizeDelta.x);

                // After RemoveSelf and one frame, Instance is null and the held reference compares
                // equal to null under Unity's destroyed-object check.
                ReceptorManager manager = ReceptorManager.Instance;
                manager.RemoveSelf();
                Step();
                Assert.Null(ReceptorManager.Instance);
                Assert.True(manager == null);
            }
        }

        /// <summary>
        /// GameMain is disabled, so its own Update does not run and only its tvVersion flag matters
        /// to TvUtil. The same Lua listener is registered under all seven tv keys.
        /// </summary>
        [Fact]
        public void TvRemoteKeysReachLuaListenersOnlyOnATvBuild()
        {
            using (new TestWorld(false))
            using (var lua = new LuaSink())
            {
                var gameMain = new GameObject("GameMain").AddComponent<GameMain>();
                gameMain.enabled = false;
                gameMain.tvVersion = true;
                AppFacade.Instance.Initialize(gameMain.gameObject);
                TvUtil tv = AppFacade.Instance.AddModule<TvUtil>();
                string[] keys = { "tv_menu", "tv_up", "tv_down", "tv_left", "tv_right", "tv_back", "tv_ok" };
                foreach (string key in keys)
                {
                    tv.AddListener(key, lua["onEvent"], lua.Listener);
                }

                // Pressed in one frame, these six keys come back in the order of the keys array
                // (menu, up, down, left, right, back), not in press order. Tv keys pass no
                // arguments, so where gives nil.
                foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.Menu })
                {
                    Input.PressKey(key);
                }
                Step();
                Assert.Equal(keys[..6], lua.Received.ConvertAll(r => r.name));
                Assert.All(lua.Received, r => Assert.Null(r.value));

                // Each of these four keys, pressed on its own, raises tv_ok exactly once.
                foreach (KeyCode key in new[] { KeyCode.JoystickButton0, KeyCode.KeypadEnter, (KeyCode)10, KeyCode.Return })
                {
                    lua.Received.Clear();
                    Input.PressKey(key);
                    Step();
                    Assert.Equal(new[] { "tv_ok" }, lua.Received.ConvertAll(r => r.name));
                }
                // Pressed together, the four keys raise a single tv_ok across two frames.
                lua.Received.Clear();
                Input.PressKey(KeyCode.JoystickButton0);
                Input.PressKey(KeyCode.KeypadEnter);
                Input.PressKey((KeyCode)10);
                Input.PressKey(KeyCode.Return);
                Step(2);
                Assert.Equal(new[] { "tv_ok" }, lua.Received.ConvertAll(r => r.name));

                // With tvVersion cleared, the same keys reach no listener.
                lua.Received.Clear();
                gameMain.tvVersion = false;
                Input.PressKey(KeyCode.Menu);
                Input.PressKey(KeyCode.Return);
                Step();
                Assert.Empty(lua.Received);
            }
        }

        [Fact]
        public void TouchesReachLuaWithTheirPositions()
        {
            using (new TestWorld(false))
            using (var lua = new LuaSink())
            {
                AppFacade.Instance.Initialize(new GameObject("GameMain"));
                AppFacade.Instance.AddModule<LuaManager>();
                var touch = new GameObject("Touch").AddComponent<SimpleTouch>();
                // The first Step lets SimpleTouch start with LuaManager already registered as a
                // module.
                Step();
                // What the Inspector wires.
                touch.touch_down_Event.AddListener(touch.On_KeyDown);
                touch.touch_up_Event.AddListener(touch.On_KeyUp);
                // Both simple events go to onEvent with Listener as self, so names come back as
                // the event keys.
                touch.AddListener(SimpleTouch.KEY_DOWN, lua["onEvent"], lua.Listener);
                touch.AddListener(SimpleTouch.KEY_UP, lua["onEvent"], lua.Listener);
                var screen = new GameObject("Screen").AddComponent<ScreenTouch>();
                // ScreenTouch calls these three functions directly with a gesture object, whose
                // position where formats.
                screen.RegisterTouchEvent(lua["onBegin"], lua["onMoved"], lua["onEnded"]);

                // Down at 10,20, still down at 15,25, then up at 30,40. The simple touch reports
                // only the down and the up, while the gesture reports begin, moved and ended at
                // each point.
                Click(10, 20, true);
                Click(15, 25, true);
                Click(30, 40, false);

                Assert.Equal(new[] { "KEY_SIMPLE_DOWN", "begin", "moved", "KEY_SIMPLE_UP", "ended" }, lua.Received.ConvertAll(r => r.name));
                Assert.Equal(new[] { "10.0,20.0", "10.0,20.0", "15.0,25.0", "30.0,40.0", "30.0,40.0" }, lua.Received.ConvertAll(r => r.value));

                // Once LuaManager is removed, the simple touch events still reach Lua but the
                // ScreenTouch gesture callbacks stop.
                lua.Received.Clear();
                AppFacade.Instance.RemoveModule(typeof(LuaManager).ToString());
                Click(1, 2, true);
                Click(1, 2, false);
                Assert.Equal(new[] { "KEY_SIMPLE_DOWN", "KEY_SIMPLE_UP" }, lua.Received.ConvertAll(r => r.name));
            }
        }

        [Fact]
        public void AdmobShowsAdsOnlyOnAnIPhoneBuild()
        {
            using (new TestWorld(false))
            {
                const string configUrl = "http://www.config-host.example/ad_del_20180929.php";
                // Calls holds each plugin call as text. Counting from before keeps entries that
                // were already there out of the checks.
                var calls = admob.Admob.Instance().Calls;
                int before = calls.Count;
                var offIPhone = new GameObject("Ads").AddComponent<AdmobPlugin>();
                // A separate request to the config url is awaited as a timing point, and then
                // three frames pass. On the default platform, no plugin call is recorded.
                var check = new WWW(configUrl);
                Assert.True(TestWorld.WaitFor(() => check.isDone));
                Step(3);
                UnityEngine.Object.Destroy(offIPhone.gameObject);
                Step();
                Assert.Equal(before, calls.Count);

                // The ad config host does not resolve here: on an iPhone the ads stay off too.
                Application.platform = RuntimePlatform.IPhonePlayer;
                var plugin = new GameObject("Ads").AddComponent<AdmobPlugin>();
                check = new WWW(configUrl);
                Assert.True(TestWorld.WaitFor(() => check.isDone));
                Step(3);
                Assert.Equal(before, calls.Count);

                // What LoadAD does once the config answers.
                typeof(AdmobPlugin).GetMethod("initAdmob", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, null);
                // A failed load followed by a loaded interstitial gives exactly one
                // showInterstitial. Destroying the plugin then removes the default banner.
                admob.Admob.Instance().OnInterstitialEvent("onAdFailedToLoad", "");
                admob.Admob.Instance().OnInterstitialEvent(admob.AdmobEvent.onAdLoaded, "");
                UnityEngine.Object.Destroy(plugin.gameObject);
                Step();
                Assert.Equal(new[] {
                    "initAdmob YOUR_BANNER_AD_UNIT_ID YOUR_INTERSTITIAL_AD_UNIT_ID", "setGender MALE", "setKeywords child,games",
                    "showBannerRelative 320x50 BOTTOM_RIGHT -38 defaultBanner", "showInterstitial", "removeBanner defaultBanner" },
                    new List<string>(calls).GetRange(before, calls.Count - before));
            }
        }

        /// <summary>
        /// After one frame, only the first of two CommonPrefabs survives, and CameraBehaviour gives
        /// the SceneTop canvas the Main Camera.
        /// </summary>
        [Fact]
        public void SceneHelpersKeepOneCommonPrefabsSetTheCanvasCameraLogAndAskTheBattery()
        {
            using (new TestWorld(false))
            {
                var first = new GameObject("CommonPrefabs").AddComponent<CommonPrefabs>().gameObject;
                var second = new GameObject("CommonPrefabs").AddComponent<CommonPrefabs>().gameObject;
                Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
                Canvas canvas = new GameObject("SceneTop").AddComponent<Canvas>();
                new GameObject("Scene").AddComponent<CameraBehaviour>();
                Step();
                Assert.True(first);
                Assert.False(second);
                Assert.Same(camera, canvas.worldCamera);

                // Both console writers are swapped for one StringWriter and restored in finally,
                // so a throwing log call cannot leave them redirected.
                TextWriter output = Console.Out, errors = Console.Error;
                var written = new StringWriter();
                Console.SetOut(written);
                Console.SetError(written);
                try
                {
                    MiaoDebug.Log("one");
                    MiaoDebug.LogWaring("two");
                    MiaoDebug.LogError("three");
                }
                finally
                {
                    Console.SetOut(output);
                    Console.SetError(errors);
                }
                // Carriage returns are stripped so the check holds on any line ending. Warnings
                // and errors carry their prefixes and share one stream.
                Assert.Equal("one\nWarning: two\nError: three\n", written.ToString().Replace("\r", ""));

                // AutoDisconnect is true by default. A GameMain added after
                // Setting_Auto_Disconnect_BLE is set to 0 turns it off at once.
                var gameMain = new GameObject("GameMain").AddComponent<GameMain>();
                Assert.True(IOSToUnity.AutoDisconnect);
                UnityEngine.Object.Destroy(gameMain.gameObject);
                Step();
                PlayerPrefs.SetInt("Setting_Auto_Disconnect_BLE", 0);
                gameMain = new GameObject("GameMain").AddComponent<GameMain>();
                Assert.False(IOSToUnity.AutoDisconnect);

                Step();
                int requests = IOSToUnity.BatteryRequests;
                // Two minutes of frames, but for the last one.
                typeof(GameMain).GetField("totalTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gameMain, 120f);
                // With totalTime pushed to 120, the following frames cross the two-minute mark
                // once, which raises exactly one more battery request.
                Step(3);
                Assert.Equal(requests + 1, IOSToUnity.BatteryRequests);
            }
        }
    }
}
