/*
 * Checks start-up: a full GameMain run against served update files, the dotted version comparer,
 * and module registration in AppFacade. The first test serves a 1.0.1 update and waits for the
 * ready state, then for Main to have run. It then checks that the Lua file and both databases were
 * written under the data path.
 */
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;
using Zenlarel;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void GameMainUpdatesResourcesUpgradesDatabasesAndRunsMain()
        {
            using (var world = new TestWorld())
            {
                world.Serve("1.0.0/appVersion.json", "1.0.1");
                world.Serve("1.0.0/mainVersions.json", "{\"version\":\"1.0.1\",\"items\":[{\"name\":\"lua/Main.lua\",\"hash\":\"h1\",\"size\":44}]}");
                world.Serve("1.0.0/lua/Main.lua", "function Main() function MainRan() end end");
                new GameObject("Main Camera").AddComponent<Camera>();
                GameMain gameMain = new GameObject("GameMain").AddComponent<GameMain>();

                Assert.True(TestWorld.WaitFor(() => gameMain.GetComponent<GameState_Ready>() != null, 60));
                // MainRan exists only after the downloaded Main has run, because Main defines it.
                Assert.True(TestWorld.WaitFor(() => LuaClient.GetMainState().GetFunction("MainRan") != null));
                Assert.True(File.Exists(world.DataPath + "resource/main/lua/Main.lua"));
                Assert.True(File.Exists(world.DataPath + "database/zenlarel.db"));
                Assert.True(File.Exists(world.DataPath + "database/zenlarel-download.db"));
            }
        }

        [Fact]
        public void CompareVersionOrdersDottedVersions()
        {
            // Parts compare as numbers, so 10 beats 9 and 2 is below 10, and a missing part counts
            // as 0. The empty string sorts below 0.1, a trailing newline still lets 1.0.1 beat the
            // empty string, and non-numeric parts such as b and a still order.
            Assert.True(MiscUtil.CompareVersion("1.0.10", "1.0.9") > 0);
            Assert.True(MiscUtil.CompareVersion("1.2", "1.10") < 0);
            Assert.Equal(0, MiscUtil.CompareVersion("1.2", "1.2.0"));
            Assert.True(MiscUtil.CompareVersion("", "0.1") < 0);
            Assert.True(MiscUtil.CompareVersion("1.0.1\n", "") > 0);
            Assert.True(MiscUtil.CompareVersion("1.0.b", "1.0.a") > 0);
        }

        /// <summary>
        /// Counts Initialize calls so the test can see that a module added twice is initialised
        /// only once.
        /// </summary>
        class CountingModule : Module
        {
            public int Initialized;

            public override string Alias
            {
                get { return "Counting"; }
            }

            public override void Initialize()
            {
                Initialized++;
            }
        }

        [Fact]
        public void FacadeRegistersInitializesOnceAndFindsByAlias()
        {
            using (new TestWorld(false))
            {
                AppFacade.Instance.Initialize(new GameObject("GameMain"));
                CountingModule module = AppFacade.Instance.AddModule<CountingModule>();

                // A second AddModule returns the registered instance without initialising it
                // again. Lookups by type and by alias find it until RemoveModule, keyed by the
                // type's full name, removes both.
                Assert.Same(module, AppFacade.Instance.AddModule<CountingModule>());
                Assert.Equal(1, module.Initialized);
                Assert.Same(module, AppFacade.Instance.GetModule<CountingModule>());
                Assert.Same(module, AppFacade.Instance.GetModuleByAlias<CountingModule>("Counting"));

                AppFacade.Instance.RemoveModule(typeof(CountingModule).ToString());
                Assert.Null(AppFacade.Instance.GetModule<CountingModule>());
                Assert.Null(AppFacade.Instance.GetModuleByAlias<CountingModule>("Counting"));
            }
        }
    }
}
