using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>The game as the player starts it, against a server stand-in of its own, one test at a time.</summary>
    public static class Game
    {
        /// <summary>The checkout's data folder, or a copy of it a test may change.</summary>
        public static string Data([CallerFilePath] string path = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..", "data"));
        }

        public static string DataCopy()
        {
            var copy = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(Data(), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, file.Substring(Data().Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }

        /// <summary>A server stand-in on a free port of this machine.</summary>
        public static Server StartServer(string data = null, int port = 0)
        {
            if (port == 0)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            var server = new Server(port, data ?? Data());
            server.Master.Load();
            server.Start();
            return server;
        }

        /// <summary>A new process's start: a new phone, a server stand-in, scene 0; the job runs, then all stops.</summary>
        public static void Start(Action<Server> job, string data = null)
        {
            Reset();
            StandIn.DataPath = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            var server = StartServer(data);
            try
            {
                Boot(server.Url);
                job(server);
            }
            finally
            {
                server.Stop();
                Reset();
            }
        }

        /// <summary>Scene 0 with the game's settings pointed at the server, as the player starts it.</summary>
        public static void Boot(string url)
        {
            ObscuredPrefs.SetString("LoginServerUrl", url);
            ObscuredPrefs.SetInt("LoginInit", 3);
            ObscuredPrefs.SetString("S3Url", url);
            StandIn.SceneNames.Clear();
            StandIn.SceneNames.AddRange(Player.Scenes.Names);
            StandIn.BuildScene = Player.Scenes.Build;
            StandIn.BuildPrefab = Player.Scenes.BuildPrefab;
            SceneManager.LoadScene(0);
        }

        /// <summary>A new guest chooses English, agrees to the policy, reaches the farm with its state shown, and answers the push question.</summary>
        public static void LoginAsNewGuest()
        {
            Click("UI Root/Title/LanguagePopup/Grid/English");
            Click("UI Root/Title/PolicyPopup/LabelBtnOk");
            var level = RunUntilFound("UI Root/FarmUI/userState/labelLevel").GetComponent<UILabel>();
            for (int i = 0; i < 600 && string.IsNullOrEmpty(level.text); i++) StandIn.Run(0.1f);
            var skip = RunUntilFound("StoryUI/BtnSkip", 5f, false);
            if (skip != null) Click(skip);
            var push = RunUntilFound("BtnOk", 5f, false);
            if (push != null) Click(push);
            StandIn.Run(1f);
        }

        /// <summary>The engine's world and the game's statics as a new process has them.</summary>
        public static void Reset()
        {
            StandIn.Reset();
            foreach (var type in Assembly.Load("Assembly-CSharp").GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral))
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                if (type.TypeInitializer != null)
                    type.TypeInitializer.Invoke(null, null);
            }
        }

        public static string PathOf(GameObject go)
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
            return path;
        }

        /// <summary>The active object at the path, or the only one whose path ends so, as the player's commands find it.</summary>
        public static GameObject Find(string path)
        {
            var active = StandIn.AllObjects.Where(g => g.activeInHierarchy).ToList();
            var found = active.Where(g => PathOf(g) == path).ToList();
            if (found.Count == 0) found = active.Where(g => ("/" + PathOf(g)).EndsWith("/" + path)).ToList();
            return found.Count == 1 ? found[0] : null;
        }

        public static GameObject RunUntilFound(string path, float seconds = 60f, bool required = true)
        {
            GameObject found = null;
            for (float t = 0; t < seconds && (found = Find(path)) == null; t += 0.1f) StandIn.Run(0.1f);
            if (required) Assert.True(found != null, "nothing active at " + path);
            return found;
        }

        public static void Run(float seconds)
        {
            StandIn.Run(seconds);
        }

        /// <summary>A tap, as the player's click command sends it; the game then runs a moment.</summary>
        public static void Click(string path)
        {
            Click(RunUntilFound(path));
        }

        public static void Click(GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
            StandIn.Run(0.2f);
        }

        public static string Label(string path)
        {
            return RunUntilFound(path).GetComponent<UILabel>().text;
        }
    }
}
