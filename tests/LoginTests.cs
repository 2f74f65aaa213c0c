using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Melvator.Farm;
using Newtonsoft.Json.Linq;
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
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Expected values come from row "0" of the checkout's UserInitData table, so the
                // test follows edits to that table instead of fixed numbers.
                var init = JObject.Parse(File.ReadAllText(Path.Combine(Game.Data(), "tables", "UserInitData.qlt")))["0"];
                Assert.Equal((string)init["Level"], Game.Label("UI Root/FarmUI/userState/labelLevel"));
                Assert.Equal((string)init["GameMoney"], Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
                Assert.Equal((string)init["Cash"], Game.Label("UI Root/FarmUI/userState/labelCash"));
            });
        }

        [Fact]
        public void ANewPhoneChoosesItsLanguageFromTheAppInfosListBeforeThePolicy()
        {
            Game.Start(server =>
            {
                // No click is sent yet: the language popup must be showing before the policy popup
                // exists.
                Game.RunUntilFound("UI Root/Title/LanguagePopup/Grid/Japanese");
                Assert.Null(Game.Find("UI Root/Title/PolicyPopup"));
                Game.Click("UI Root/Title/LanguagePopup/Grid/Japanese");
                Game.RunUntilFound("UI Root/Title/PolicyPopup/LabelBtnOk");
                // Choosing a language sets GameSettings.Locale to the chosen name.
                Assert.Equal("Japanese", Melvator.UnityUtils.GameSettings.Locale);
            });
        }

        [Fact]
        public void ASecondStartLogsTheSameGuestBackInWithoutAskingThePolicyAgain()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();

                // The phone keeps its storage; the game starts again as a new process.
                Game.Reset();
                // Boots again against the same server; no login clicks follow, so reaching the
                // farm shows the stored guest was used.
                Game.Boot(server.Url);
                var level = Game.RunUntilFound("UI Root/FarmUI/userState/labelLevel").GetComponent<UILabel>();
                // The level label can be found before the server's data fills it, so its text is
                // polled for up to 600 steps of 0.1 seconds.
                for (int i = 0; i < 600 && string.IsNullOrEmpty(level.text); i++) Game.Run(0.1f);
                Assert.Equal("1", level.text);
                // The server still has one user, the very same object, with its login count raised
                // to 2.
                Assert.Same(user, server.Users.All.Single());
                Assert.Equal(2, user.LoginCount);
                Assert.Equal(user.UserId, User.Instance.UserId);
            });
        }

        [Fact]
        public void WithTheServerStoppedTheTitleShowsTheNetworkError()
        {
            Game.Start(server =>
            {
                // The server stops before any frame has run, so the game's first requests already
                // find nothing listening.
                server.Stop();
                // The app info can't be had: the title says so (the guest login that goes on fails too, in the same popup, before or after).
                string shown = null;
                // Frames are stepped against the wall clock for up to 60 seconds, so real time
                // passes for the failed requests; the loop stops once the popup title shows the
                // expected key.
                for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 60 && shown != "ResultType.NetworkDisabled"; Thread.Sleep(10))
                {
                    UnityEngine.StandIn.Frame();
                    var title = Game.Find("UI Root/Title/PrefabPopup/labelTitle");
                    // A null title means the popup is not active yet.
                    shown = title != null ? title.GetComponent<UILabel>().text : null;
                }
                Assert.Equal("ResultType.NetworkDisabled", shown);
            });
        }
    }
}
