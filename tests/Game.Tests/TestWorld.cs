using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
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
        private List<HttpListener> m_Listeners = new List<HttpListener>();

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
        /// Answers requests on a port of its own, each with the next answer (the last repeats):
        /// "whole" sends body with 200 whatever range was asked, "unsized" the same without a
        /// length, "cut" its length and three bytes before dropping the connection, "range" 206
        /// with the bytes from the range's start. Returns the URL.
        /// </summary>
        public string Answer(string body, params string[] answers)
        {
            var listener = new HttpListener();
            string url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            m_Listeners.Add(listener);
            byte[] data = Encoding.UTF8.GetBytes(body);
            Task.Run(() =>
            {
                for (int i = 0; listener.IsListening; i++)
                {
                    HttpListenerContext context = listener.GetContext();
                    string answer = answers[Math.Min(i, answers.Length - 1)];
                    string range = context.Request.Headers["Range"];
                    byte[] sent = answer == "range" && range != null ? data.Skip(int.Parse(range.Substring(6).TrimEnd('-'))).ToArray() : data;
                    context.Response.StatusCode = sent == data ? 200 : 206;
                    context.Response.SendChunked = answer == "unsized";
                    if (answer != "unsized")
                    {
                        context.Response.ContentLength64 = sent.Length;
                    }
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        context.Response.OutputStream.Write(sent, 0, answer == "cut" ? 3 : sent.Length);
                        context.Response.OutputStream.Flush();
                    }
                    if (answer == "cut")
                    {
                        context.Response.Abort();
                    }
                    else
                    {
                        context.Response.Close();
                    }
                }
            });
            return url;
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
            m_Listeners.ForEach(listener => listener.Close());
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
