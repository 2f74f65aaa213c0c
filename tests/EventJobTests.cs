/*
 * Plays the event features through the client's farm buttons and windows, then checks the server's
 * user record, its gifts and the client's labels. Tests that need other settings rewrite a data
 * folder's tables before Game.Start. Login brings a new guest to a farm with no board open.
 * LabelOnceSet waits for a label the client fills late, and Labels reads every active copy of a
 * row label so a list's contents can be compared whole. Some tests run a second guest on another
 * phone to reach events that need a follower.
 */
using System.IO;
using System.Linq;
using Melvator.Types;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The events, from the farm screen's event buttons against the server stand-in: each screen opens while its
    // event is on and its button is hidden while it is off; a harvest submission counts toward the ranking;
    // the newbie and new year rewards are received.
    [Collection("Engine")]
    public class EventJobTests
    {
        const string Farm = "UI Root/FarmUI/";
        const string Windows = "UI Root/UIManager/";

        /// <summary>A new guest on the farm; the harvest and cowork boards, new to this phone, open by themselves and are closed.</summary>
        static void Login()
        {
            Game.LoginAsNewGuest();
            // Each board is closed only if its close button appears within five seconds; otherwise
            // the lookup gives null and the board is skipped. The two seconds after each let a
            // close finish before the next.
            foreach (var board in new[] { "CoworkInfoUI", "HarvestInfoUI" })
            {
                if (Game.RunUntilFound(Windows + board + "/BtnClose", 5f, false) != null)
                    Game.Click(Windows + board + "/BtnClose");
                Game.Run(2f);
            }
        }

        /// <summary>The label's text once it reads as expected, or after some seconds.</summary>
        static string LabelOnceSet(string path, string expected)
        {
            // Takes up to 50 steps of 0.1 seconds, five seconds in all. The label is read again
            // afterwards, so a failing assert shows what it actually held.
            for (int i = 0; i < 50 && Game.Label(path) != expected; i++) Game.Run(0.1f);
            return Game.Label(path);
        }

        [Fact]
        public void AHarvestSubmissionCountsTowardTheRankingAndSendsThePassedPointRewardToTheGiftBox()
        {
            Game.Start(server =>
            {
                Login();
                var user = server.Users.All.Single();
                Game.Click(Farm + "EventModule");
                Game.Click(Windows + "HarvestInfoUI/BtnSubmit");
                // The starting wheat, among the field's crops.
                Game.RunUntilFound(Windows + "HarvestSubmitUI/Grid/Item0/LabelName");
                Game.Run(1f);
                // Looks through slots Item0 to Item7 for the first whose name label exists and
                // reads Wheat; First throws if none does.
                Game.Click(Enumerable.Range(0, 8).Select(i => Windows + "HarvestSubmitUI/Grid/Item" + i).First(slot => Game.Find(slot + "/LabelName") != null && Game.Label(slot + "/LabelName") == "Wheat"));
                // Max submits all of the crop, which here is worth 40 points in total.
                Game.Click(Windows + "HarvestSubmitSelectUI/BtnMax");
                Game.Click(Windows + "HarvestSubmitSelectUI/BtnOk");
                Assert.Equal("40", LabelOnceSet(Windows + "HarvestSubmitUI/LabelEPTotal", "40"));
                Game.Click(Windows + "HarvestSubmitUI/BtnSubmit");

                Assert.Equal("40", LabelOnceSet(Windows + "HarvestSubmitResultUI/LabelEPTotal", "40"));
                // The server counts the 40 points and puts the sole submitter first in the world
                // ranking. It has also taken all of item 20100001.
                Assert.Equal(40, user.CurrentHarvest.EP);
                Assert.Equal(1, user.CurrentHarvest.RankWorld);
                Assert.Equal(0, user.GetItemCount("20100001"));
                // 40 points pass the 20-point reward, not the 100-point one.
                Assert.Equal(100, server.Users.Gifts(user.UserId).Values.Single().GiftData.Count);

                Game.Click(Windows + "HarvestSubmitResultUI/BtnOk");
                Game.Run(1f);
                Game.Click(Farm + "EventModule");
                Game.Click(Windows + "HarvestInfoUI/Ranking");
                // The reopened ranking's first row shows the same 40 points.
                Assert.Equal("40 point", Game.Label(Windows + "HarvestInfoUI/RankingUI/ListUser/scrollView/item index:0/LabelEPTotal"));
            });
        }

        /// <summary>A second guest, on its own phone, follows the first from the recommended users and touches its decoration.</summary>
        static void SecondGuestFollowsTheFirstAndTouchesItsDecoration(GameServer.Server server)
        {
            // The client starts again on a new phone, so Login below creates a second guest.
            FriendJobTests.StartPhone(server, FriendJobTests.NewPhone());
            Login();
            Game.Click(Farm + "WorldBtn");
            // Opens the world window's recommended tab, visits the first recommended user, follows
            // it and confirms.
            Game.Click("tabGrid/Recommend");
            Game.Click("Recommend/scrollView/item index:0/Right/btn");
            Game.Click("friendState/BtnFollowUnfollow");
            Game.Click("ConfirmUI2/btnOk");
            Game.Run(2f);
            // The happy-seconds tests rely on this touch on the followed farm's decoration.
            Game.Click("Farm/90100001");
        }

        /// <summary>The texts of the active labels at the path, one for each row that holds it.</summary>
        static string[] Labels(string path)
        {
            // Matches on the full path, so rows cloned from one template, which share a path, each
            // add their text in the order StandIn.AllObjects keeps them. Every matching object
            // must carry a UILabel.
            return StandIn.AllObjects.Where(g => g.activeInHierarchy && Game.PathOf(g) == path).Select(g => g.GetComponent<UILabel>().text).ToArray();
        }

        [Fact]
        public void TheHarvestsTabsShowTheirPanelAtOneClickEachAndTheRewardTabListsEveryRankRewardRow()
        {
            Game.Start(server =>
            {
                Login();
                Game.Click(Farm + "EventModule");
                Game.RunUntilFound(Windows + "HarvestInfoUI/InformationUI");
                // The harvest window opens on its information tab, and the reward panel does not
                // exist yet.
                Assert.Null(Game.Find(Windows + "HarvestInfoUI/RewardUI"));
                // Each single click switches the panel, so the last click leaves Reward showing
                // and Information gone.
                foreach (var tab in new[] { "Reward", "Information", "Reward" })
                    Game.Click(Windows + "HarvestInfoUI/" + tab);
                Assert.Null(Game.Find(Windows + "HarvestInfoUI/InformationUI"));
                Game.Click(Windows + "HarvestInfoUI/RewardUI/TabWorld");
                Game.Run(1f);
                // The world tab's rank rows hold 30 and then 10 gems, in table order.
                Assert.Equal(new[] { "Gems x 30", "Gems x 10" }, Labels(Windows + "HarvestInfoUI/RewardUI/TableContent/SlotRank(Clone)/LabelCashNumber"));
            });
        }

        [Fact]
        public void EachEventsScreenOpensFromItsButtonWhileTheEventIsOnAndTheFriendInvitesApplyOpensItsPage()
        {
            Game.Start(server =>
            {
                Login();
                // Each pair is a farm button and the window it opens. The window is closed before
                // the next button, so only one is open at a time.
                foreach (var pair in new[] { new[] { "EventModule", "HarvestInfoUI" }, new[] { "EventNewYearModule", "EventNewYearUI" },
                    new[] { "EventFriendInviteModule", "EventFriendInviteUI" }, new[] { "EventNewbie", "EventNewbieUI" } })
                {
                    Game.Click(Farm + pair[0]);
                    Game.RunUntilFound(Windows + pair[1] + "/BtnClose", 10f);
                    Game.Click(Windows + pair[1] + "/BtnClose");
                    Game.Run(2f);
                }
                string opened = null;
                // Catches the log message that starts with OpenURL and a space, and keeps the
                // address after those eight characters.
                Application.LogCallback browser = (message, trace, type) => { if (message.StartsWith("OpenURL ")) opened = message.Substring(8); };
                Application.logMessageReceived += browser;
                Game.Click(Farm + "EventFriendInviteModule");
                Game.Click(Windows + "EventFriendInviteUI/BtnApply");
                // The handler is removed straight after the click, so later log messages cannot
                // overwrite opened.
                Application.logMessageReceived -= browser;
                // The address is the server's invite apply page with the user's id, and more query
                // parameters follow the ampersand.
                Assert.StartsWith(server.Url + "/invite/apply.html?user_id=" + server.Users.All.Single().UserId + "&", opened);
                // The server must serve that page, and its text must name the friend invite.
                Assert.Contains("Friend invite", new System.Net.WebClient().DownloadString(opened));
            });
        }

        [Fact]
        public void WhileTheEventsAreOffTheirButtonsAreHiddenAndTheBoardOpensTheCoworkEvent()
        {
            var data = Game.DataCopy();
            var harvest = Path.Combine(data, "tables", "HarvestSettingData.qlt");
            // Moves the harvest's last two days into the past, so the harvest is over.
            File.WriteAllText(harvest, File.ReadAllText(harvest).Replace("2099-12-30", "2020-01-03").Replace("2099-12-31", "2020-01-04"));
            // An empty event list leaves no events on.
            File.WriteAllText(Path.Combine(data, "events.json"), "[]");
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            // Raises the newbie event's minimum level to 3, so a new guest does not qualify.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"EventNewbieMinLevel\", \"Value\": \"1\"", "\"EventNewbieMinLevel\", \"Value\": \"3\""));
            Game.Start(server =>
            {
                Login();
                // Three more seconds let any late buttons appear before checking that none did.
                Game.Run(3f);
                foreach (var button in new[] { "EventModule", "EventNewYearModule", "EventFriendInviteModule", "EventNewbie" })
                    Assert.Null(Game.Find(Farm + button));
                // With the harvest over, the server gives the user no harvest record.
                Assert.Null(server.Users.All.Single().CurrentHarvest);

                Game.Click(Farm + "EventCowork");
                Game.RunUntilFound(Windows + "CoworkInfoUI/BtnClose", 10f);
                Game.Click(Windows + "CoworkInfoUI/Ranking");
                // No one has points yet: the ranking's list is empty.
                Game.RunUntilFound(Windows + "CoworkInfoUI/RankingUI/LabelLoadError", 10f);
                // The last event's points show as its points.
                Melvator.Farm.User.Instance.EventCoworkLastInfo = new Melvator.Struct.CoworkInfo(1) { EP = 120 };
                // The last-result tab shows the EP of the record set on the client's user just
                // above.
                Game.Click(Windows + "CoworkInfoUI/LastResult");
                Assert.Equal("120", Game.Label(Windows + "CoworkInfoUI/LastResultUI/LabelEP"));
            }, data);
        }

        [Fact]
        public void ABoardQuestsMoneyCountsAsCoworkPointsTowardThePercentAndTheRankingOfTheBoardTheCoworkButtonOpens()
        {
            var data = Game.DataCopy();
            var cowork = Path.Combine(data, "tables", "CoworkSettingData.qlt");
            // With a global goal of 100 points, the percent on the farm button reads the same as
            // the points.
            File.WriteAllText(cowork, File.ReadAllText(cowork).Replace("\"AchieveGlobalEP\": 10000", "\"AchieveGlobalEP\": 100"));
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            // A two-second polling interval lets the client pick up the new points within
            // LabelOnceSet's five seconds.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"PollingInterval\", \"Value\": \"45\"", "\"PollingInterval\", \"Value\": \"2\""));
            Game.Start(server =>
            {
                Login();
                // Both quests done level the farm up, which puts the board's first order up; its items are at hand.
                var user = QuestJobTests.EarnEveryCrop(server, 20);
                for (int i = 0; i < 2; i++)
                {
                    Game.Click("Quest Main2");
                    Game.Click(Windows + "QuestUI/btnOk");
                    Game.Run(1f);
                }
                // The board's first order, under key 0, is the one the level-up put up.
                var order = user.BoardQuest["0"];
                // Grants every ordered item in its ordered count on the server, so the order can
                // be completed at once.
                foreach (var item in order.Orders)
                    QuestJobTests.Earn(user, item.DataId, item.Count);
                FarmJobTests.Tap(Game.RunUntilFound("Farm/Board"));
                Game.Click("BoardQuestUI/btnComplete");
                Game.Click(Windows + "BoardQuestUI/BtnClose");
                // The order's coin reward is what counts as the user's cowork points.
                Assert.Equal(order.RewardGameMoney, user.CurrentCowork.EP);
                Assert.Equal(order.RewardGameMoney + "%", LabelOnceSet(Farm + "LabelEventCowork", order.RewardGameMoney + "%"));

                Game.Click(Farm + "EventCowork");
                Game.Click(Windows + "CoworkInfoUI/Ranking");
                // As the only player with points, the user heads the cowork ranking.
                Assert.Equal(order.RewardGameMoney + " point", Game.Label(Windows + "CoworkInfoUI/RankingUI/ListUser/scrollView/item index:0/LabelEPTotal"));
                Game.Click(Windows + "CoworkInfoUI/Reward");
                Game.Click(Windows + "CoworkInfoUI/RewardUI/TabGlobal");
                Game.Run(1f);
                // Both global reward rows: the goal's gems, then the coins after it.
                Assert.Equal(2, Labels(Windows + "CoworkInfoUI/RewardUI/TableGlobal/SlotGlobal(Clone)/LabelTitle").Length);
                Assert.Contains("Coins x 50", Labels(Windows + "CoworkInfoUI/RewardUI/TableGlobal/SlotGlobal(Clone)/LabelGameMoneyNumber"));
            }, data);
        }

        [Fact]
        public void TheNewbieMissionFilledBySubmittingSendsTheNewbieRewardsToTheGiftBox()
        {
            Game.Start(server =>
            {
                Login();
                var user = server.Users.All.Single();
                Game.Click(Farm + "EventNewbie");
                // The event's week from the server, on the window and the farm's button.
                Assert.Equal("6d 23h", LabelOnceSet(Windows + "EventNewbieUI/LabelTimeLeft", "6d 23h"));
                Assert.Equal("6d 23h", Game.Label(Farm + "NewbieTimeLabel"));
                // The reward waits for the missions.
                Game.Click(Windows + "EventNewbieUI/BtnReward");
                // Clicking reward before the missions are met leaves the server's record not
                // completed.
                Assert.False(user.EventNewbie.IsCompleted);

                // The mission slot's submit opens the amount window; Max and Ok hand over the full
                // amount, and the reward window follows.
                Game.Click(Windows + "EventNewbieUI/MissionGrid/MissionSlotTemplate(Clone)/BtnSubmit");
                Game.Click(Windows + "EventQuestSubmitSelectUI/BtnMax");
                Game.Click(Windows + "EventQuestSubmitSelectUI/BtnOk");
                Game.RunUntilFound(Windows + "RewardReceiveUI/BtnClose", 10f);
                // The mission reads 2/2, the event moves to step 1, and two of item 20100001
                // remain after the submission.
                Assert.Equal("2/2", Game.Label(Windows + "EventNewbieUI/MissionGrid/MissionSlotTemplate(Clone)/MissionSlot/LabelCount"));
                Assert.Equal(1, user.EventNewbie.Step);
                Assert.Equal(2, user.GetItemCount("20100001"));
                Game.Click(Windows + "RewardReceiveUI/BtnClose");

                Game.Click(Windows + "EventNewbieUI/BtnReward");
                Game.RunUntilFound(Windows + "CommonUI/btnOK", 10f);
                Assert.Equal("Received", Game.Label(Windows + "EventNewbieUI/LabelRewardBtn"));
                Assert.True(user.EventNewbie.IsCompleted);
                // Three gifts, in gift box order, with counts 10, 300 and 10.
                Assert.Equal(new[] { 10, 300, 10 }, server.Users.Gifts(user.UserId).Values.Select(g => g.GiftData.Count));
            });
        }

        [Fact]
        public void TheNewYearRewardTakesOneOfEachCharacterAndGivesARewardDrawnFromTheTable()
        {
            Game.Start(server =>
            {
                Login();
                var user = server.Users.All.Single();
                Game.Click(Farm + "EventNewYearModule");
                Game.Click(Windows + "EventNewYearUI/BtnReward");
                // Without the characters the reward is refused, and the alert shows the failure's
                // key as its text.
                Assert.Equal("Event.NewYear.Reward.Failed", Game.Label(Windows + "AlertUI/labelText"));
                Game.Click(Windows + "AlertUI/btnOk");

                // Sets all twelve counts on the server. Index 0 gets two, so one is left after the
                // reward takes one of each.
                for (int i = 0; i < 12; i++) user.EventNewYear[i] = i == 0 ? 2 : 1;
                // The client's user gets the same counts in a new dictionary, so it does not share
                // the server's.
                Melvator.Farm.User.Instance.EventNewYear = user.EventNewYear.ToDictionary(p => p.Key, p => p.Value);
                int money = (int)user.Info.GameMoney, cash = (int)user.Info.FreeCash;
                Game.Click(Windows + "EventNewYearUI/BtnReward");
                Game.RunUntilFound(Windows + "RewardReceiveUI/BtnClose", 10f);
                Assert.Equal(1, user.EventNewYearCompleteCount);
                Assert.Equal(1, user.EventNewYear[0]);
                Assert.Equal(0, user.EventNewYear[11]);
                // The drawn reward is one of two, 1000 game money or 20 free cash, so either rise
                // passes.
                Assert.True((int)user.Info.GameMoney == money + 1000 || (int)user.Info.FreeCash == cash + 20);
                // The first character's label shows its one remaining, followed by the unit key.
                Assert.Equal("1Unit.Count", Game.Label(Windows + "EventNewYearUI/LabelOwnCount0"));
            });
        }

        [Fact]
        public void WhileWhiteDayIsOnAHappySecondsTouchOnAFollowedFriendsDecorationDropsAWhiteDayBoxOpenedFromTheGiftBox()
        {
            var data = Game.DataCopy();
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            // Lowers the happy-seconds unlock to level 1, so new guests qualify, and the polling
            // interval to two seconds.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"HappySecondsUnlockLevel\", \"Value\": \"5\"", "\"HappySecondsUnlockLevel\", \"Value\": \"1\"")
                .Replace("\"PollingInterval\", \"Value\": \"45\"", "\"PollingInterval\", \"Value\": \"2\""));
            Game.Start(server =>
            {
                Login();
                var owner = server.Users.All.Single();
                // A second guest, on its own phone, visits the first from the recommended users and follows it.
                SecondGuestFollowsTheFirstAndTouchesItsDecoration(server);
                var toucher = server.Users.All.Single(u => u != owner);
                // The white day drop appears after the touch; up to five seconds are allowed for
                // it.
                Game.RunUntilFound("UI Root/WhiteDayDropItem(Clone)", 5f);
                Game.Run(2f);
                // The landmark's seconds and the touches left show on the visited farm's bar.
                Assert.Equal("60s", Game.Label("friendState/labelSeconds"));
                Assert.Equal("2", Game.Label("friendState/labelTouchCount"));
                // The toucher's only gift is the box, with data id 19100000.
                Assert.Equal("19100000", server.Users.Gifts(toucher.UserId).Values.Single().GiftData.DataId);

                // Back home, the box waits in the gift box and opens to one of its rewards.
                Game.Click(Farm + "friendContainer/HomeButton");
                Game.Run(6f);
                int money = (int)toucher.Info.GameMoney, cash = (int)toucher.Info.FreeCash;
                Game.Click(Farm + "menu");
                Game.Click("SubMenu/BtnGift");
                Game.Click("GiftBoxUI/scrollList/scrollView/item index:0/BtnContainer/BtnGet");
                Game.RunUntilFound(Windows + "RewardReceiveUI/BtnClose", 10f);
                // The box gives one of two rewards, 100 game money or 5 free cash, so either rise
                // passes.
                Assert.True((int)toucher.Info.GameMoney == money + 100 || (int)toucher.Info.FreeCash == cash + 5);
            }, data);
        }

        [Fact]
        public void ReceiveAllTakesEveryHappySecondsRewardWaitingOnTheFarmWhoseIndicatorsFadeWithTheFarmScreen()
        {
            var data = Game.DataCopy();
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"HappySecondsUnlockLevel\", \"Value\": \"5\"", "\"HappySecondsUnlockLevel\", \"Value\": \"1\"")
                .TrimEnd().TrimEnd('}') + ",\n  \"HappySecondsReceiveAllCount\": {\"Id\": \"HappySecondsReceiveAllCount\", \"Value\": \"1\"}\n}\n");
            Game.Start(server =>
            {
                // Saved before the second guest's phone starts, so the owner's phone can be
                // started again below.
                string ownersPhone = StandIn.DataPath;
                Login();
                var owner = server.Users.All.Single();
                SecondGuestFollowsTheFirstAndTouchesItsDecoration(server);
                Game.Run(2f);

                // Back home, the owner's decoration shows the waiting rewards; the farm screen fades out and in with them.
                FriendJobTests.StartPhone(server, ownersPhone);
                FriendJobTests.WaitForFarm();
                Game.RunUntilFound("UI Root/HappySecondsIndicator(Clone)", 10f);
                // Switches the farm screen off and back on, which the indicators follow, before
                // the receive-all button is used.
                Melvator.UI.Screen.FarmUI.Instance.Activation(false);
                Melvator.UI.Screen.FarmUI.Instance.Activation(true);
                Game.Click(Farm + "HappySecondsReceiveAllButton(Clone)");
                Game.Click(Windows + "AlertUI/btnOk");
                // Waits up to ten seconds for the client's gift coin to leave zero.
                for (int i = 0; i < 100 && Melvator.Farm.User.Instance.Info.GiftCoin == 0; i++) Game.Run(0.1f);
                Game.Run(1f);
                // After receiving, no indicator or receive-all button is left, and both the server
                // and the client hold one gift coin.
                Assert.Null(Game.Find("UI Root/HappySecondsIndicator(Clone)"));
                Assert.Null(Game.Find(Farm + "HappySecondsReceiveAllButton(Clone)"));
                Assert.Equal(1, owner.Info.GiftCoin);
                Assert.Equal(1, Melvator.Farm.User.Instance.Info.GiftCoin);
            }, data);
        }

        [Fact]
        public void ThePamphletShowsANeighboursAdvertisedListingRefreshesForCashAndVisitsItsRoadsideShop()
        {
            Game.Start(server =>
            {
                Login();
                var user = server.Users.All.Single();
                // One timestamp serves as the listing's entry time and its ad id, and the ad runs
                // until 300 after it.
                long now = Melvator.Util.Timer.GetTimestamp();
                // Writes one advertised listing straight into shop npc01: three of item 20100001
                // at 6, in slot 0.
                server.Users.Shop("npc01")[0] = new Melvator.Model.UserShopModel { ItemID = "20100001", Quantity = 3, Price = 6, SlotIndex = 0, EntryAt = now, AdvertiseId = now, AdvertiseExpiredAt = now + 300 };
                // The first look is the roadside shop ads tutorial: it gives a crop and loads no ads.
                FarmJobTests.Tap(Game.RunUntilFound("Farm/Pamphlet"));
                Game.Run(2f);
                // The tutorial's crop is one of item 20100020.
                Assert.Equal(1, user.GetItemCount("20100020"));
                Game.Click(Windows + "PamphletUI/CloseBtn");

                FarmJobTests.Tap(Game.RunUntilFound("Farm/Pamphlet"));
                Assert.Equal("x3", LabelOnceSet(Windows + "PamphletUI/book/0/Slot0/LabelQuantity", "x3"));
                // Only the one advertised listing is shown; no second slot exists.
                Assert.Null(Game.Find(Windows + "PamphletUI/book/0/Slot1"));
                Game.Click(Windows + "PamphletUI/BtnRefresh");
                Game.Click(Windows + "PamphletRefreshUI/BtnOk");
                // The refresh is paid in cash, and both the farm label and the server's cash read
                // 18 after it.
                Assert.Equal("18", LabelOnceSet(Farm + "userState/labelCash", "18"));
                Assert.Equal(18, (int)user.Info.Cash);

                Game.Click(Windows + "PamphletUI/book/0/Slot0");
                // Clicking the listing visits its roadside shop; up to 20 seconds are allowed for
                // the visit's return button.
                Game.RunUntilFound(Windows + "RoadSideShopUI/btnReturnHome", 20f);
            });
        }

        [Fact]
        public void ALockedBuildingAndAHarvestBeforeItsStartShowTheirTeasers()
        {
            var data = Game.DataCopy();
            var facilities = Path.Combine(data, "tables", "FacilityData.qlt");
            File.WriteAllText(facilities, File.ReadAllText(facilities).Replace("\"Id\": \"17000004\", \"Type\": \"BasicObj\", \"ColSize\": 3, \"RowSize\": 3, \"Height\": 1, \"IntParams\": [ 0, 1 ]",
                "\"Id\": \"17000004\", \"Type\": \"BasicObj\", \"ColSize\": 3, \"RowSize\": 3, \"Height\": 1, \"IntParams\": [ 0, 3 ]"));
            var harvest = Path.Combine(data, "tables", "HarvestSettingData.qlt");
            // Moves the harvest's start far into the future, so the harvest has not begun.
            File.WriteAllText(harvest, File.ReadAllText(harvest).Replace("2020-01-02", "2099-12-01"));
            Game.Start(server =>
            {
                Login();
                // Before its start the harvest has no button; its teaser opens once by itself, then from the farm's event board.
                Assert.Null(Game.Find(Farm + "EventModule"));
                Game.Click(Windows + "HarvestTeaserUI/BtnClose");
                Game.Run(1f);
                FarmJobTests.Tap(Game.RunUntilFound("Farm/EventBoard"));
                Game.RunUntilFound(Windows + "HarvestTeaserUI/BtnClose", 10f);
                Game.Click(Windows + "HarvestTeaserUI/BtnClose");

                // The laboratory opens at level 3.
                FarmJobTests.Tap(Game.RunUntilFound("Farm/17000004"));
                // A locked facility opens the popup teaser, titled with its facility key.
                Assert.Equal("Facility.17000004", Game.Label(Windows + "PopupTeaserUI/Title"));
                Game.Click(Windows + "PopupTeaserUI/BtnClose");
            }, data);
        }
    }
}
