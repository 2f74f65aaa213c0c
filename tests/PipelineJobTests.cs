using System;
using System.IO;
using System.Linq;
using GameServer;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Util;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    // An action started from the farm screen on its way to the server stand-in and back: the answer, and the
    // error popups with their retry, restart and quit when the server cannot be reached or refuses.
    [Collection("Engine")]
    public class PipelineJobTests
    {
        /// <summary>
        /// The login reward button, used as the action that fails. Clicking it asks the server for
        /// the monthly reward, which the retry test later finds stored.
        /// </summary>
        const string Reward = "UI Root/FarmUI/LoginRewardUIBtn";
        /// <summary>
        /// The common popup's path. It ends in a slash so that child names such as btnOK can be
        /// appended directly.
        /// </summary>
        const string Popup = "UI Root/UIManager/CommonUI/";

        [Fact]
        public void PollingRunsAndAGiftThatCameMeanwhileShowsOnTheMenusGiftBadge()
        {
            // A private copy of the game data. It is edited here and then handed to Game.Start, so
            // only this test runs with the short polling interval.
            var data = Game.DataCopy();
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            var table = JObject.Parse(File.ReadAllText(settings));
            // The interval is set to "1" so that a poll comes well inside the waiting loop below.
            table["PollingInterval"]["Value"] = "1";
            File.WriteAllText(settings, table.ToString());
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                Assert.False(Game.Find("UI Root/FarmUI/newMenu") != null);
                // A gift keyed one above the user's GiftBoxListMaxId is written straight into the
                // server's store. The client makes no request for it, so only polling can bring it
                // to the badge.
                server.Users.Gifts(user.UserId)[user.GiftBoxListMaxId + 1] = new GiftInfo { Uid = "npc01", CreatedAt = Timer.GetTimestamp() };

                // This loop waits at most 100 steps of 0.1 s, ten seconds in all. It stops as soon
                // as newMenu appears.
                for (int i = 0; i < 100 && Game.Find("UI Root/FarmUI/newMenu") == null; i++) Game.Run(0.1f);
                Assert.Equal("1", Game.Label("UI Root/FarmUI/LabelNewGift"));
                Game.Click("UI Root/FarmUI/menu");
                Assert.NotNull(Game.Find("UI Root/FarmUI/menu/SubMenu/BtnGift/newGift"));
            }, data);
        }

        [Fact]
        public void WhenTheServerCannotBeReachedTheActionsPopupOffersRetryWhichResendsItOnceTheServerIsBack()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                // The server is stopped after login, so the next click cannot reach it.
                server.Stop();
                Game.Click(Reward);

                // Up to 30 s are allowed for the client to give up and show the network popup.
                Game.RunUntilFound(Popup + "btnOK", 30f);
                Assert.Equal("ResultType.NetworkException", Game.Label(Popup + "labelTitle"));
                Assert.Equal("Btn.Retry", Game.Label(Popup + "labelBtnOk"));
                Assert.Equal("Btn.Restart", Game.Label(Popup + "labelBtnNo"));
                // The request never reached the server, so nothing was stored.
                Assert.False(user.HasLoginMonthlyReward);

                // The server must be running again before Retry, or the resent request would fail
                // once more.
                server.Start();
                Game.Click(Popup + "btnOK");
                Game.RunUntilFound("UI Root/UIManager/LoginMonthlyRewardUI", 10f);
                Assert.True(user.HasLoginMonthlyReward);
            });
        }

        [Fact]
        public void AProduceResentByRetryLeavesTheFactorysInstantCompleteWorking()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                FarmJobTests.CloseWindows();
                var factory = FarmJobTests.BuyFeedMill();
                // The server's model of the feed mill just bought. It is kept so that its
                // Producing list can be checked after the retry.
                var model = server.Users.All.Single().Facility.Values.Single(f => f.DataId == "04000001");
                server.Stop();
                FarmJobTests.Tap(factory);
                FarmJobTests.Drag(FarmJobTests.MenuItem("20400002"), factory);
                server.Start();
                Game.Click(Game.RunUntilFound(Popup + "btnOK", 30f));
                Game.Run(1f);
                // Exactly one production: the resent request was stored once.
                Assert.Single(model.Producing);

                // The first tap asks to confirm the cash, the second completes the feed at once.
                Game.Click("UI Root/FloatingUI/slot/btnComplete");
                Game.Click("UI Root/FloatingUI/slot/btnComplete");
                Game.Run(1f);
                // Producing empty after the instant complete shows that the server's factory still
                // matches the client's after the retry.
                Assert.Empty(model.Producing);
            }, FarmJobTests.FactoriesBuiltAtOnce());
        }

        [Fact]
        public void TheNetworkPopupsRestartGoesBackToSceneZeroAndTheTitle()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                server.Stop();
                Game.Click(Reward);
                // In the network popup, btnNO is the button labelled Btn.Restart.
                Game.Click(Popup + "btnNO");
                server.Start();

                Game.Run(0.5f);
                // Half a second later the farm UI is already gone. The title scene is then awaited
                // separately.
                Assert.Null(Game.Find("UI Root/FarmUI"));
                Game.RunUntilFound("UI Root/Title", 10f);
            });
        }

        [Fact]
        public void WhenTheServerNoLongerKnowsTheSessionItRefusesTheActionAndThePopupsQuitEndsTheGame()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                server.Stop();
                // A second server on the same port, started after the first is stopped. Its user
                // store is empty, so it does not know the client's session and refuses the action.
                var again = new Server(new Uri(server.Url).Port, Game.Data());
                again.Start();
                try
                {
                    Game.Click(Reward);
                    Assert.Equal("ResultType.ChangedToken", Game.Label(Popup + "labelTitle"));
                    Assert.Equal("Btn.Quit", Game.Label(Popup + "labelBtnNo"));
                    // The refusal creates no user on the new server.
                    Assert.Empty(again.Users.All);

                    // Here btnNO carries Btn.Quit.
                    Game.Click(Popup + "btnNO");
                    Game.Run(0.5f);
                    Assert.True(StandIn.HasQuit);
                }
                finally
                {
                    // This runs even when an assertion fails, so the second server never outlives
                    // the test.
                    again.Stop();
                }
            });
        }
    }
}
