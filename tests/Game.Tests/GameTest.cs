using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh player for each test: its own prefs file and data folder, the server
    /// stand-in on a free port, and the start program's host.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly Host host;
        protected readonly string folder;

        protected GameTest()
        {
            Engine.Reset();
            folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Application.persistentDataPath = folder;
            PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
            Application.OpenedUrls.Clear();
            Application.IsQuitRequested = false;
            SingletonScriptableObject<GameConfig>.Instance.apiUrl = "http://127.0.0.1:" + FreePort() + "/";
            host = new Host();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected GameServer.Server Server { get { return host.Server; } }

        /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
        protected void WaitUntil(Func<bool> condition, float seconds = 30f)
        {
            for (float t = 0; t < seconds && !condition(); t += Host.FrameTime)
                host.Frame();
            Assert.True(condition(), "condition not met in " + seconds + " s");
        }

        protected static string ActiveScene
        {
            get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().path; }
        }

        protected string Do(string line)
        {
            var output = new StringWriter();
            host.Execute(line, output);
            return output.ToString();
        }

        protected static T Live<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        protected static string Screen()
        {
            return Host.Screen();
        }

        public void Dispose()
        {
            host.Dispose();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
