using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The start as the player runs it: the first scenes, the title, the guest login against the server stand-in.
    [Collection("Engine")]
    public class LoginTests
    {
        [Fact]
        public void ANewGuestAgreesToThePolicyAndTheFarmShowsTheLevelMoneyAndCashFromTheServer()
        {
            StandIn.Reset();
            StandIn.DataPath = Path.Combine(Path.GetTempPath(), "login-test-" + Guid.NewGuid().ToString("N"));
            var data = Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "data");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new Server(port, data);
            server.Master.Load();
            server.Start();
            try
            {
                ObscuredPrefs.SetString("LoginServerUrl", server.Url);
                ObscuredPrefs.SetInt("LoginInit", 3);
                ObscuredPrefs.SetString("S3Url", server.Url);
                StandIn.SceneNames.Clear();
                StandIn.SceneNames.AddRange(Player.Scenes.Names);
                StandIn.BuildScene = Player.Scenes.Build;
                StandIn.BuildPrefab = Player.Scenes.BuildPrefab;
                SceneManager.LoadScene(0);

                var agree = RunUntilFound("UI Root/Title/PolicyPopup/LabelBtnOk");
                UICamera.Notify(agree, "OnClick", null);
                var level = RunUntilFound("UI Root/FarmUI/userState/labelLevel");
                for (int i = 0; i < 600 && string.IsNullOrEmpty(level.GetComponent<UILabel>().text); i++) StandIn.Run(0.1f);

                var init = JObject.Parse(File.ReadAllText(Path.Combine(data, "tables", "UserInitData.qlt")))["0"];
                Assert.Equal((string)init["Level"], level.GetComponent<UILabel>().text);
                Assert.Equal((string)init["GameMoney"], Label("UI Root/FarmUI/userState/labelGameMoney"));
                Assert.Equal((string)init["Cash"], Label("UI Root/FarmUI/userState/labelCash"));
            }
            finally
            {
                server.Stop();
                StandIn.Reset();
            }
        }

        static string PathOf(GameObject go)
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
            return path;
        }

        static GameObject Find(string path)
        {
            return StandIn.AllObjects.FirstOrDefault(g => g.activeInHierarchy && PathOf(g) == path);
        }

        static GameObject RunUntilFound(string path)
        {
            GameObject found = null;
            for (int i = 0; i < 600 && (found = Find(path)) == null; i++) StandIn.Run(0.1f);
            Assert.NotNull(found);
            return found;
        }

        static string Label(string path)
        {
            return Find(path).GetComponent<UILabel>().text;
        }

        static string SourceFile([CallerFilePath] string path = null)
        {
            return path;
        }
    }
}
