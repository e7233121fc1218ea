/*
 * Tests Lua bundle mode, where the Lua scripts come from zip bundles rather than loose files.
 * Bundle writes these zips, Manifest builds version lists for them, and BundleMode switches the
 * config before anything starts. The tests cover a full GameMain start from updated bundles and
 * LuaManager's start-up registration from the main manifest. They also cover bundles loaded from
 * Lua through callbacks made by Callback, the cached resource version, and the way the main
 * resource path takes precedence over the module path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using LuaInterface;
using UnityEngine;
using Xunit;
using Zenlarel;
using Zenlarel.Modules;

namespace Game.Tests
{
    public class LuaBundleTests
    {
        /// <summary>
        /// Writes a bundle: a zip of (asset name, text) pairs.
        /// </summary>
        static void Bundle(string path, params string[] nameAndText)
        {
            // The folder is created first, and any old file is deleted so that the zip holds only
            // the given entries.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // nameAndText must have an even length, since each name at i is followed by its
                // text at i + 1.
                for (int i = 0; i < nameAndText.Length; i += 2)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(nameAndText[i]).Open()))
                    {
                        writer.Write(nameAndText[i + 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Every item gets hash "h", size 1 and version 1.0.1. Names are inserted as they are, so
        /// they must not need JSON escaping.
        /// </summary>
        static string Manifest(params string[] names)
        {
            var items = new List<string>();
            foreach (string name in names)
            {
                items.Add("{\"name\":\"" + name + "\",\"hash\":\"h\",\"size\":1}");
            }
            return "{\"version\":\"1.0.1\",\"items\":[" + string.Join(",", items) + "]}";
        }

        static void BundleMode()
        {
            // The config is edited in place by text replacement, which only takes effect if the
            // file contains exactly "\"luaBundleMode\": false" with one space.
            string config = Application.streamingAssetsPath + "/Configs/config.json";
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"luaBundleMode\": false", "\"luaBundleMode\": true"));
        }

        /// <summary>
        /// A LuaManager initialized as the start does it (in bundle mode: from the main manifest).
        /// </summary>
        static LuaManager StartLuaManager()
        {
            // Initialize runs as a coroutine on the module itself; WaitingForInitialize turning
            // false marks that it has finished.
            var luaManager = AppFacade.Instance.AddModule<LuaManager>();
            luaManager.StartCoroutine(luaManager.Initialize());
            Assert.True(TestWorld.WaitFor(() => !luaManager.WaitingForInitialize));
            return luaManager;
        }

        /// <summary>
        /// A Lua function of the main state that adds body (its argument err, or "ok" for nil) to
        /// results.
        /// </summary>
        static LuaFunction Callback(List<string> results, string body = "err or 'ok'")
        {
            LuaState state = LuaClient.GetMainState();
            // record and cb are globals of the main state. Each call redefines cb, but the
            // function already returned keeps its own body, and every cb reports through the most
            // recently set record.
            state.DoString("function setRecord(r) record = r end function cb(err) record(" + body + ") end");
            using (LuaFunction setRecord = state.GetFunction("setRecord"))
            {
                // The setRecord handle is disposed after the call; the global record keeps the C#
                // delegate.
                setRecord.Call(new Action<string>(results.Add));
            }
            return state.GetFunction("cb");
        }

        [Fact]
        public void BundleModeStartRunsMainFromTheUpdatedLuaBundles()
        {
            using (var world = new TestWorld())
            {
                // The config must be switched before GameMain starts so that the start reads
                // bundle mode.
                BundleMode();
                world.Serve("1.0.0/appVersion.json", "1.0.1");
                world.Serve("1.0.0/mainVersions.json", Manifest("lua/lua.unity3d", "lua/lua_ui.unity3d"));
                // Main requires 'ui.hello', which exists only as ui/hello.lua.bytes in the second
                // bundle, so MainRan is set only if require finds it there.
                Bundle(world.ServerFolder + "/1.0.0/lua/lua.unity3d", "Main.lua", "function Main() MainRan = require('ui.hello').f end");
                Bundle(world.ServerFolder + "/1.0.0/lua/lua_ui.unity3d", "ui/hello.lua.bytes", "return { f = function() end }");
                new GameObject("Main Camera").AddComponent<Camera>();
                GameMain gameMain = new GameObject("GameMain").AddComponent<GameMain>();

                Assert.True(TestWorld.WaitFor(() => gameMain.GetComponent<GameState_Ready>() != null, 60));
                Assert.True(TestWorld.WaitFor(() => LuaClient.GetMainState().GetFunction("MainRan") != null));
                Assert.Equal(1.0f, LuaManager.Instance.InitializeProgress);
            }
        }

        [Fact]
        public void InitializeRegistersEachBundleUnderItsNameAndFinishesOnAMissingOne()
        {
            using (var world = new TestWorld(false))
            {
                BundleMode();
                world.AddSettings();
                string main = Directory.CreateDirectory(world.DataPath + "resource/main/").FullName;
                // Both bundles hold ui/x.lua; the one registered as "lua_ui" is searched first.
                File.WriteAllText(main + "mainVersions.json", Manifest("lua/lua_aaa.unity3d", "lua/Lua_UI.unity3d", "lua/other.txt"));
                Bundle(main + "lua/lua_aaa.unity3d", "ui/x.lua", "return 'aaa'");
                Bundle(main + "lua/Lua_UI.unity3d", "ui/x.lua", "return 'ui'");
                // "Lua_UI.unity3d" is registered as "lua_ui", which shows that names are
                // lowercased and lose their extension. The lua/other.txt entry, which is neither a
                // bundle nor on disk, does not stop initialization.
                StartLuaManager();
                Assert.Equal("return 'ui'", System.Text.Encoding.UTF8.GetString(LuaFileUtils.Instance.ReadFile("ui/x.lua")));
            }
            using (var world = new TestWorld(false))
            {
                BundleMode();
                world.AddSettings();
                string main = Directory.CreateDirectory(world.DataPath + "resource/main/").FullName;
                // lua_gone is listed but never written. Initialization still finishes, but
                // ui/x.lua then reads as null even though lua_ui exists.
                File.WriteAllText(main + "mainVersions.json", Manifest("lua/lua_ui.unity3d", "lua/lua_gone.unity3d"));
                Bundle(main + "lua/lua_ui.unity3d", "ui/x.lua", "return 'ui'");
                StartLuaManager();
                Assert.Null(LuaFileUtils.Instance.ReadFile("ui/x.lua"));
            }
        }

        [Fact]
        public void ScriptsLoadMoreBundlesSkipLoadedOnesAndGetErrors()
        {
            using (var world = new TestWorld(false))
            {
                BundleMode();
                world.AddSettings();
                string main = Directory.CreateDirectory(world.DataPath + "resource/main/").FullName;
                // lua_extra exists only in the module path. lua_more and lua_last are in the main
                // path but not in the main manifest, so they are not loaded at start.
                string module = world.DataPath + "resource/module/";
                File.WriteAllText(main + "mainVersions.json", Manifest("lua/lua.unity3d"));
                Bundle(main + "lua/lua.unity3d", "Main.lua", "function Main() end");
                Bundle(module + "lua/lua_extra.unity3d", "extra/thing.lua", "return { text = 'extra' }");
                Bundle(main + "lua/lua_more.unity3d", "more/a.lua", "return { text = 'more' }");
                Bundle(main + "lua/lua_last.unity3d", "last/a.lua", "return { text = 'last' }");
                // more.json lists the already loaded extra bundle in upper case, together with the
                // not-yet-loaded lua_last.
                File.WriteAllText(main + "more.json", Manifest("lua/LUA_EXTRA.unity3d", "lua/lua_last.unity3d"));
                LuaManager luaManager = StartLuaManager();
                var results = new List<string>();

                // From the module path; the callback's require finds the bundle's file.
                luaManager.LoadLuaBundle("lua_extra.unity3d", Callback(results, "err or require('extra.thing').text"));
                // For a missing bundle the callback receives an error that names the bundle with
                // its "lua/" prefix.
                luaManager.LoadLuaBundle("lua_missing.unity3d", Callback(results));
                Assert.True(TestWorld.WaitFor(() => results.Count == 2));
                Assert.Equal(new[] { "extra", "not found lua/lua_missing.unity3d" }, results);

                // Loaded bundles are not read again: their files are gone now.
                File.Delete(module + "lua/lua_extra.unity3d");
                // The "ok" result is checked without waiting, so for an already loaded bundle the
                // callback runs during the call itself.
                luaManager.LoadLuaBundle("lua_extra.unity3d", Callback(results));
                Assert.Equal("ok", results[2]);
                // "Lua_Extra", whose file was deleted, counts as loaded despite the different
                // case, so only lua_more is read.
                luaManager.LoadMultiLuaBundles(new[] { "lua/Lua_Extra.unity3d", "lua/lua_more.unity3d" }, Callback(results, "err or require('more.a').text"));
                Assert.True(TestWorld.WaitFor(() => results.Count == 4));
                Assert.Equal("more", results[3]);
                // more.json is found in the main resource path.
                luaManager.LoadLuaBundlesWithManifest("more.json", Callback(results, "err or require('last.a').text"));
                Assert.True(TestWorld.WaitFor(() => results.Count == 5));
                Assert.Equal("last", results[4]);
                Assert.True(luaManager.Collect() > 0);
            }
        }

        [Fact]
        public void ResourceVersionIsTheLocalAppVersionOrElseTheConfigOne()
        {
            // Each pass gets a fresh world: once with a local appVersion.json and once without
            // one.
            foreach (bool hasFile in new[] { true, false })
            {
                using (var world = new TestWorld(false))
                {
                    world.AddSettings();
                    AppFacade.Instance.AddModule<FileHelper>();
                    string file = Directory.CreateDirectory(world.DataPath + "resource/main/").FullName + "appVersion.json";
                    if (hasFile)
                    {
                        File.WriteAllText(file, "1.0.7");
                    }
                    var results = new List<string>();
                    // A separate LuaState is used instead of the main one. The second result is
                    // already present after the state is disposed, so the cached answer is given
                    // during the call.
                    using (var state = new LuaState())
                    {
                        state.DoString("function setRecord(r) record = r end function cb(v) record(v) end");
                        state.GetFunction("setRecord").Call(new Action<string>(results.Add));
                        Settings.Instance.AsyncGetResourceVersion(state.GetFunction("cb"));
                        Assert.True(TestWorld.WaitFor(() => results.Count == 1));
                        // Cached: a second call answers at once, even with the file gone.
                        File.Delete(file);
                        Settings.Instance.AsyncGetResourceVersion(state.GetFunction("cb"));
                    }
                    // Without the local file both answers are "1.0.0", the version from the
                    // config.
                    Assert.Equal(hasFile ? new[] { "1.0.7", "1.0.7" } : new[] { "1.0.0", "1.0.0" }, results);
                }
            }
        }

        [Fact]
        public void BundleOperationsPreferTheMainResourcePath()
        {
            using (var world = new TestWorld(false))
            {
                world.AddSettings();
                // lua_a exists in both paths with different text, while lua_b exists only in the
                // module path.
                Bundle(GameSettings.MainResourcePath + "lua/lua_a.unity3d", "a.lua", "main");
                Bundle(GameSettings.ModuleResourcePath + "lua/lua_a.unity3d", "a.lua", "module");
                Bundle(GameSettings.ModuleResourcePath + "lua/lua_b.unity3d", "b.lua", "module");
                var operation = new AssetLoadMultiLuaBundlesOperation(new List<string> { "lua/lua_a.unity3d", "lua/lua_b.unity3d" });
                operation.Start();
                // Update is polled in a tight loop with no frame waits until it returns false.
                while (operation.Update())
                {
                }
                Assert.Null(operation.Error);
                // LoadedAssetBundles is keyed by the path string exactly as it was requested.
                Assert.Equal("main", operation.LoadedAssetBundles["lua/lua_a.unity3d"].LoadAsset<TextAsset>("a.lua").text);
                Assert.Equal("module", operation.LoadedAssetBundles["lua/lua_b.unity3d"].LoadAsset<TextAsset>("b.lua").text);

                operation = new AssetLoadMultiLuaBundlesOperation(new List<string> { "lua/lua_a.unity3d", "lua/lua_none.unity3d" });
                operation.Start();
                while (operation.Update())
                {
                }
                // A single missing bundle fails the whole operation.
                Assert.Equal("Failed loading", operation.Error);

                // Plain asset bundles live in an assetBundle subfolder and are requested by bare
                // name. The main copy wins, and an unknown name returns null.
                Bundle(world.DataPath + "resource/main/assetBundle/x.unity3d", "x.txt", "main");
                Bundle(world.DataPath + "resource/module/assetBundle/x.unity3d", "x.txt", "module");
                Assert.Equal("main", AssetBundleLoadOperationFast.Instance.LoadAssetBundle("x.unity3d").LoadAsset<TextAsset>("x.txt").text);
                Assert.Null(AssetBundleLoadOperationFast.Instance.LoadAssetBundle("none.unity3d"));
            }
        }
    }
}
