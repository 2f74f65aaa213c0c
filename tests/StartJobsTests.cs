using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using GameServer;
using Melvator.Social;
using Melvator.Types;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    // The start's other jobs, run from the player's first scene against the server stand-in: quit and the tester server choice.
    [Collection("Engine")]
    public class StartJobsTests
    {
        [Fact]
        public void TheBackButtonOnAGuestsFarmOpensTheLinkWarningWhoseQuitButtonQuitsTheGame()
        {
            Game.Start(server =>
            {
                Game.Click("UI Root/Title/LanguagePopup/Grid/English");
                Game.Click(Game.RunUntilFound("UI Root/Title/PolicyPopup/LabelBtnOk"));
                var level = Game.RunUntilFound("UI Root/FarmUI/userState/labelLevel").GetComponent<UILabel>();
                for (int i = 0; i < 600 && string.IsNullOrEmpty(level.text); i++) StandIn.Run(0.1f);
                // The back button first closes what the farm has opened over itself, such as the push notice question.
                const string quit = "UI Root/UIManager/WarningPlatformLinkUI/ContainerQuit/BtnQuit";
                for (int i = 0; i < 5 && Game.Find(quit) == null; i++)
                {
                    // The tutorial's story takes no back button: its skip closes it.
                    if (Game.Find("StoryUI/BtnSkip") != null) Game.Click("StoryUI/BtnSkip");
                    StandIn.PressKey(KeyCode.Escape);
                    StandIn.Run(1f);
                }
                Game.Click(Game.RunUntilFound(quit));
                StandIn.Run(1f);
                Assert.True(StandIn.HasQuit);
            });
        }

        [Fact]
        public void WhenTheLoginCannotReachTheServerTheTitleSaysSoAndTheTesterPanelSavesTheChosenServerForTheNextLogin()
        {
            Game.Start(server =>
            {
                Game.Click("UI Root/Title/LanguagePopup/Grid/English");
                var agree = Game.RunUntilFound("UI Root/Title/PolicyPopup/LabelBtnOk");
                server.Stop();
                Game.Click(agree);
                StandIn.Run(1f);
                // The refused guest login shows the title's own popup, and no farm screen or its popup over the title.
                Assert.NotNull(Game.RunUntilFound("UI Root/Title/PrefabPopup/btnFirst"));
                Assert.Null(Game.Find("UI Root/UIManager/CommonUI"));
                Assert.Null(Game.Find("UI Root/FarmUI"));
                Game.Click(Game.RunUntilFound("UI Root/Title/settingBtn"));
                StandIn.Frame();
                Game.Click(Game.RunUntilFound("UI Root/Title/OptionUI/ServerAutoBtn"));

                // Auto takes the server that the server info names, and the next start asks the server info again.
                Assert.Equal(server.Url, ObscuredPrefs.GetString("LoginServerUrl"));
                Assert.Equal(0, ObscuredPrefs.GetInt("LoginInit"));

                // The server comes back, and the guest login that waited for it ends.
                var again = new Server(new Uri(server.Url).Port, Game.Data());
                again.Master.Load();
                again.Start();
                try
                {
                    for (int i = 0; i < 300 && string.IsNullOrEmpty(SocialPlugin.GetSocialUidFromPrefs(SocialType.GUEST)); i++) StandIn.Run(0.1f);
                }
                finally
                {
                    again.Stop();
                }
            });
        }
    }
}
