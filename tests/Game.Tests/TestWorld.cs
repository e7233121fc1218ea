using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Zenlarel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Clears the facade's static registry between tests.
    /// </summary>
    class TestFacade : Facade
    {
        public static void Clear()
        {
            m_Modules.Clear();
            m_Aliases.Clear();
        }
    }

    /// <summary>
    /// A fresh world for each test: an empty engine and facade, the shipped Configs in a
    /// temporary app folder pointed at the stand-in server, which serves Server/.
    /// </summary>
    public class TestWorld : IDisposable
    {
        public readonly string Folder;
        public readonly string ServerFolder;
        public readonly string Url;
        public readonly string DataPath;
        private Process m_Server;

        public TestWorld(bool startServer = true)
        {
            Engine.Reset();
            TestFacade.Clear();
            Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")).Replace('\\', '/');
            ServerFolder = Folder + "/Server";
            DataPath = Folder + "/zenlarel/";
            Directory.CreateDirectory(ServerFolder);
            Application.platform = RuntimePlatform.WindowsEditor;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.dataPath = Folder + "/Assets";
            Application.streamingAssetsPath = Application.dataPath + "/StreamingAssets";
            Application.persistentDataPath = Folder + "/persistent";

            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            string configs = Path.Combine(RepositoryFolder(), "Assets/StreamingAssets/Configs");
            Directory.CreateDirectory(Application.streamingAssetsPath + "/Configs");
            File.Copy(configs + "/database.json", Application.streamingAssetsPath + "/Configs/database.json");
            string config = File.ReadAllText(configs + "/config.json");
            File.WriteAllText(Application.streamingAssetsPath + "/Configs/config.json", Regex.Replace(config, "http://127.0.0.1:\\d+", Url.TrimEnd('/')));

            if (startServer)
            {
                string server = Path.Combine(AppContext.BaseDirectory, "Server.dll");
                m_Server = Process.Start(new ProcessStartInfo("dotnet", "\"" + server + "\" \"" + ServerFolder + "\" " + port) { RedirectStandardOutput = true });
                // The server prints its first line once it listens; a connection made before that
                // can bring it down.
                Assert.StartsWith("Serving", m_Server.StandardOutput.ReadLine());
                m_Server.StandardOutput.ReadToEndAsync();
            }
        }

        /// <summary>
        /// Writes a file into the served folder, e.g. Serve("1.0.0/appVersion.json", "1.0.1").
        /// </summary>
        public void Serve(string name, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ServerFolder + "/" + name));
            File.WriteAllText(ServerFolder + "/" + name, text);
        }

        /// <summary>
        /// Runs frames until done or the timeout in seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> done, float timeout = 20)
        {
            return Engine.RunUntil(done, timeout);
        }

        /// <summary>
        /// Makes the root object and the modules a start registers before its states run.
        /// </summary>
        public void AddSettings()
        {
            AppFacade.Instance.Initialize(new GameObject("GameMain"));
            var settings = AppFacade.Instance.AddModule<Settings>();
            Assert.True(WaitFor(() => !settings.WaitingForInitialize));
            var settingManager = AppFacade.Instance.AddModule<Zenlarel.Modules.SettingManager>();
            settingManager.StartCoroutine(settingManager.Initialize());
            Assert.True(WaitFor(() => settingManager.JsonObject != null));
        }

        /// <summary>
        /// A world with the modules the file operations use, registered as the start does.
        /// </summary>
        public static TestWorld WithFileModules()
        {
            var world = new TestWorld();
            world.AddSettings();
            AppFacade.Instance.AddModule<FileHelper>();
            AppFacade.Instance.AddModule<Zenlarel.Old.NetworkManager>();
            return world;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string RepositoryFolder()
        {
            string folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "Game.sln")))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return folder;
        }

        public void Dispose()
        {
            Engine.Reset();
            TestFacade.Clear();
            if (m_Server != null)
            {
                m_Server.Kill();
                m_Server.WaitForExit();
            }
            Directory.Delete(Folder, true);
        }
    }
}
