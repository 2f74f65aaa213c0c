/*
 * Plays the adventure feature through the client's farm and windows, then checks the result on the
 * server's user record and on the client's labels. OneWheatOrder rewrites a data folder before
 * Game.Start, so each quest asks for one item and pays a fixed reward. Tap and OpenFirstQuest
 * bring up the first quest's window, which the tests then act in. Paths are built from the Dock,
 * Windows and Main prefixes.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The adventure, from the airship's dock on the farm against the server stand-in: the first quest comes, an
    // order is filled with the player's own items, the quest is completed for its reward and counts in the
    // ranking; a quest with nothing filled is given up and the next airship called for cash; below the unlock
    // level no quest comes.
    [Collection("Engine")]
    public class AdvJobTests
    {
        const string Dock = "Farm/AdvManager/AdvDock";
        const string Windows = "UI Root/UIManager/";
        /// <summary>
        /// Main sits under Windows, so Main + "Slot0" resolves to the adventure window's first
        /// order slot.
        /// </summary>
        const string Main = Windows + "AdvMainUI/";

        /// <summary>The data with one order of one wheat a quest, the unlock level given, and a new player's wheat.</summary>
        static string OneWheatOrder(int unlockLevel, int wheat = 4)
        {
            var data = Game.DataCopy();
            var tables = Path.Combine(data, "tables");
            // One quest at level 1 with a reward range of 50 to 50, so the reward shown later is
            // exactly 50. Its order holds at most one item of the first category and none of the
            // others.
            File.WriteAllText(Path.Combine(tables, "AdvQuestData.qlt"), "{ \"1\": { \"Id\": \"1\", \"Level\": 1, \"MinReward\": 50, \"MaxReward\": 50, \"Cntprobability\": [ 100 ], "
                + "\"VegetableMaxCount\": 1, \"FoodMaxCount\": 0, \"FruitMaxCount\": 0, \"LivestockProductMaxCount\": 0, \"MelvatorPointWeight\": [ 100 ] } }");
            var items = Path.Combine(tables, "ItemData.qlt");
            // Turns off item 20100002. The greedy match runs to the last IsEnable on that item's
            // line, since . does not cross line breaks.
            File.WriteAllText(items, Regex.Replace(File.ReadAllText(items), "(\"Id\": \"20100002\".*)\"IsEnable\": 1", "${1}\"IsEnable\": 0"));
            var settings = Path.Combine(tables, "SettingData.qlt");
            // Puts the given level in as the adventure unlock level; the last test passes 99 to
            // keep a new player below it.
            File.WriteAllText(settings, Regex.Replace(File.ReadAllText(settings), "\"AdvUnlockLevel\", \"Value\": \"\\d+\"", "\"AdvUnlockLevel\", \"Value\": \"" + unlockLevel + "\""));
            var init = Path.Combine(tables, "UserInitData.qlt");
            // Sets the starting count of item 20100001 from 4 to wheat. If the text does not match
            // exactly, Replace leaves the file unchanged.
            File.WriteAllText(init, File.ReadAllText(init).Replace("\"DataId\": \"20100001\", \"Count\": 4", "\"DataId\": \"20100001\", \"Count\": " + wheat));
            return data;
        }

        /// <summary>A finger's tap on a farm object.</summary>
        static void Tap(string path)
        {
            var target = Game.RunUntilFound(path);
            // A press, a short hold, a release and a click are sent in the order the farm object's
            // handlers expect; the final second lets its response arrive.
            UICamera.Notify(target, "OnPress", true);
            Game.Run(0.1f);
            UICamera.Notify(target, "OnPress", false);
            UICamera.Notify(target, "OnClick", null);
            Game.Run(1f);
        }

        /// <summary>The first quest asked for at the dock, its airship landed, and its window opened.</summary>
        static void OpenFirstQuest()
        {
            Game.LoginAsNewGuest();
            // The first tap asks for a quest, the 3.5 seconds let the airship land, and the second
            // tap opens its window.
            Tap(Dock);
            Game.Run(3.5f);
            Tap(Dock);
            Game.RunUntilFound(Main + "Slot0");
        }

        [Fact]
        public void AnOrderFilledWithThePlayersWheatCompletesTheQuestForItsRewardAndCountsInTheRanking()
        {
            Game.Start(server =>
            {
                OpenFirstQuest();
                var user = server.Users.All.Single();
                // The label reads owned over needed: the player starts with four of the asked item
                // and the order wants one.
                Assert.Equal("4/1", Game.Label(Main + "Slot0/Count"));
                Game.Click(Main + "Slot0");
                Game.Click(Main + "BtnFill");
                Game.Run(2f);
                // Once filled, the slot shows only the needed count, and the server has taken the
                // one item from the four.
                Assert.Equal("1", Game.Label(Main + "Slot0/Count"));
                Assert.Equal(3, user.GetItemCount("20100001"));
                Assert.True(user.AdvQuest.Orders[0].IsCompleted);

                int money = user.Info.GameMoney;
                Game.Click(Main + "BtnComplete");
                Game.Run(2f);
                Assert.Equal("Adv.Complete", Game.Label(Main + "LabelComplete"));
                Assert.Equal("50", Game.Label(Windows + "AdvRewardUI/LabelGameMoney"));
                Game.Click(Windows + "AdvRewardUI/BtnOk");
                // The completed quest moves the record on to quest 2 and counts one completion.
                Assert.Equal(2, user.AdvQuest.AdvId);
                Assert.Equal(1, user.AdvQuest.RewardQPComplete);
                // The order's wheat price was paid at the fill; the quest's 50 now.
                Assert.Equal(money + 50, (int)user.Info.GameMoney);

                Game.Click(Main + "BtnClose");
                Tap("Farm/AdvManager/AdvRankBoard");
                Game.Run(2f);
                // The one completion is the player's score on its own ranking row.
                Assert.Equal("1", Game.Label(Windows + "AdvRankUI/MyRankSlot/LabelScore"));
            }, OneWheatOrder(1));
        }

        [Fact]
        public void AnOrderIsOfferedToTheFollowersForHelp()
        {
            Game.Start(server =>
            {
                OpenFirstQuest();
                var user = server.Users.All.Single();
                Game.Click(Main + "Slot0");
                Game.Click(Main + "BtnHelp");
                Game.Run(2f);
                Assert.NotNull(Game.Find(Main + "Slot0/Help"));
                // The server holds exactly one adventure help request for the user, and its
                // parameter reads 1:0.
                Assert.Equal("1:0", server.Users.HelpRequests(user.UserId).Single(r => r.HelpRequestType == Melvator.Struct.HelpRequestType.Adventure).HelpParamValue);
            }, OneWheatOrder(1));
        }

        [Fact]
        public void AnOrderThePlayerLacksTheItemsForIsFilledForCash()
        {
            Game.Start(server =>
            {
                OpenFirstQuest();
                var user = server.Users.All.Single();
                int cash = user.Info.FreeCash;
                Game.Click(Main + "Slot0");
                Game.Click(Main + "BtnFill");
                // With none of the item owned, the slot reads 0/1 and the fill opens the purchase
                // window instead.
                Assert.Equal("0/1", Game.Label(Main + "Slot0/Count"));
                Game.Click(Game.RunUntilFound(Windows + "BuyResourceUI/btnOk"));
                Game.Run(2f);
                Assert.True(user.AdvQuest.Orders[0].IsCompleted);
                Assert.True(user.Info.FreeCash < cash);
                // The order is completed, yet the stock count stays at zero after the cash
                // purchase.
                Assert.Equal(0, user.GetItemCount("20100001"));
            }, OneWheatOrder(1, 0));
        }

        [Fact]
        public void AQuestWithNothingFilledIsGivenUpAndTheNextAirshipIsCalledForCashButNotBelowTheUnlockLevel()
        {
            Game.Start(server =>
            {
                OpenFirstQuest();
                var user = server.Users.All.Single();
                // Completing with nothing filled asks for confirmation first; up to ten seconds
                // are allowed for that window to appear.
                Game.Click(Main + "BtnComplete");
                Game.Click(Game.RunUntilFound(Windows + "CommonUI/btnOK", 10f));
                Game.Run(2f);
                Assert.Equal("Adv.Rescan.Title", Game.Label(Main + "LabelComplete"));
                // Giving up still moves on to quest 2, but no quest is in progress and no
                // completion is counted.
                Assert.Equal(2, user.AdvQuest.AdvId);
                Assert.False(user.AdvQuest.IsInProgress());
                Assert.Equal(0, user.AdvQuest.RewardQPComplete);

                Game.Click(Main + "BtnClose");
                Tap(Dock);
                // Tapping the dock now opens the wait window, whose dash button leads to a second
                // window whose dash pays cash.
                Game.Click(Windows + "AdvWaitUI/BtnDash");
                int cash = user.Info.FreeCash;
                Game.Click(Windows + "AdvDashUI/BtnDash");
                Game.Run(2f);
                Assert.True(user.AdvQuest.IsInProgress());
                Assert.True(user.Info.FreeCash < cash);
                // The client takes the quest at once, the HUD its gems, and the airship lands with it.
                Assert.Equal(((int)user.Info.Cash).ToString(), Game.Label("UI Root/FarmUI/userState/labelCash"));
                Game.Run(2f);
                Tap(Dock);
                Game.RunUntilFound(Main + "Slot0");
            }, OneWheatOrder(1));

            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Tap(Dock);
                Game.Run(2f);
                // At unlock level 99 the tap asks for nothing: the server makes no adventure
                // record and no slot appears.
                Assert.Null(server.Users.All.Single().AdvQuest);
                Assert.Null(Game.Find(Main + "Slot0"));
            }, OneWheatOrder(99));
        }

        [Fact]
        public void AWorkerOfTheAdventureSkillPickedForTheQuestDoesItsAdventureWorkOnCompletion()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Buys a worker before the quest, so the selection list has an entry at index 0.
                WorkerJobTests.BuyFromShop(3, "30002", 27, 28);
                Tap(Dock);
                Game.Run(3.5f);
                Tap(Dock);
                Game.Click(Main + "Slot0");
                Game.Click(Main + "BtnFill");
                Game.Run(2f);
                // The worker is picked from the selection window before the quest is completed.
                Game.Click(Main + "BtnMelvator");
                Game.Click(Windows + "MelvatorSelectUI/List/scrollView/item index:0");
                Game.Click(Main + "BtnComplete");
                Game.Run(2f);

                // Its work spends its energy, earns its exp and gives its reward, on the server and on the phone alike.
                var user = server.Users.All.Single();
                var worker = user.Qltons.Values.Single();
                var phone = Melvator.Farm.User.Instance;
                // Energy reads 10 minus 4 after the work.
                Assert.Equal(10 - 4, (int)worker.Energy);
                Assert.Equal(worker.Exp.ToString(), Game.Label(Main + "LabelMelvatorExp"));
                Assert.Equal((int)user.Info.GameMoney, (int)phone.Info.GameMoney);
                Assert.Equal(user.GetCurrency("10700000"), phone.GetCurrency("10700000"));
                Assert.Equal(user.GetItemCount("20100001"), phone.GetItemCount("20100001"));
            }, OneWheatOrder(1));
        }

        [Fact]
        public void WhenTheWaitIsOverTheNextAirshipComesByItselfAndTheWaitWindowCloses()
        {
            var data = OneWheatOrder(1);
            var settings = Path.Combine(data, "tables", "SettingData.qlt");
            // Shortens the adventure wait to 8, so the next airship comes within the loop below.
            File.WriteAllText(settings, Regex.Replace(File.ReadAllText(settings), "\"AdvWaitTime\", \"Value\": \"\\d+\"", "\"AdvWaitTime\", \"Value\": \"8\""));
            Game.Start(server =>
            {
                OpenFirstQuest();
                Game.Click(Main + "BtnComplete");
                Game.Click(Game.RunUntilFound(Windows + "CommonUI/btnOK", 10f));
                Game.Run(1f);
                Game.Click(Main + "BtnClose");
                Tap(Dock);
                Game.RunUntilFound(Windows + "AdvWaitUI/LabelRemainTime");
                // Polls in 0.1-second steps, for at most 15 seconds, until the wait window has
                // closed by itself.
                for (int i = 0; i < 150 && Game.Find(Windows + "AdvWaitUI") != null; i++) Game.Run(0.1f);
                Assert.Null(Game.Find(Windows + "AdvWaitUI"));
                Assert.True(Melvator.Farm.Farm.Instance.AdvManager.AdvAirship.IsMoving);
                Game.Run(3.5f);
                Tap(Dock);
                // The new quest's order again reads 4/1, since the given-up quest took none of the
                // player's items.
                Assert.Equal("4/1", Game.Label(Main + "Slot0/Count"));
                Assert.Equal(2, server.Users.All.Single().AdvQuest.AdvId);
            }, data);
        }
    }
}
