/*
 * These tests play the quest area through the client: quests, login rewards, boards, achievements,
 * NPC and board orders, and stories. Each result is checked both on the UI and on the server's
 * stored user, found with server.Users.FindUser(User.Instance.UserId). Some tests first edit a
 * data copy with Change, a plain text replacement in a table file. Earn puts items on the client's
 * and the server's copies alike, so both agree without any request being sent. HarvestWheat,
 * RepairFirstOrder and Fill script the taps that several tests share.
 */
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using Xunit;

namespace Tests
{
    // Area F from the player's start: quests, NPC orders, board quests, the farm's board, achievements, login rewards, stories.
    [Collection("Engine")]
    public class QuestJobTests
    {
        [Fact]
        public void TheFirstQuestCompletedFromTheQuestListGivesItsRewardsAndTheNextQuestTakesItsPlace()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("Quest Main2");
                // A new guest's first Main2 quest already has its mission filled at 2/2, so it can
                // be completed at once.
                Assert.Equal("2/2", Game.Label("UI Root/UIManager/QuestUI/missionSlots[0]/LabelCount"));
                Assert.Equal("20", Game.Label("UI Root/UIManager/QuestUI/labelRewardGameMoney"));
                Game.Click("UI Root/UIManager/QuestUI/btnOk");
                Game.Run(2f);
                Assert.Equal("Quest.2002.Title", Game.Label("Quest Main2/Title"));
                // The server's record of the same user, looked up by the client's UserId.
                var stored = server.Users.FindUser(User.Instance.UserId);
                Assert.Equal("2002", stored.Quests["Main2"].Id);
                // The quest's 20 coins come on top of the new user's starting 500, which makes
                // 520.
                Assert.Equal(520, (int)stored.Info.GameMoney);
                Assert.Equal(1, (int)stored.Info.Exp);
            });
        }

        [Fact]
        public void TheQuestListMarksAQuestItsHarvestFillsAndShowsTheQuestANewLevelTakesOn()
        {
            // Quick crops, a second quest that three wheat fill, and a quest of level 2.
            var data = FarmJobTests.QuickData();
            // This one replacement lowers quest 2002's mission from 10 to 3 and drops its item
            // reward. It also appends quest 3001, a Sub quest unlocked at level 2. Replace changes
            // nothing if the text is not found exactly.
            Change(data, "QuestData", "\"Count\": 10 } ], \"RewardGameMoney\": 50, \"RewardExp\": 10, \"RewardItemId\": \"\", \"RewardItemCount\": 0, \"Portrait\": \"npc01\" }", "\"Count\": 3 } ], \"RewardGameMoney\": 50, \"RewardExp\": 10, \"Portrait\": \"npc01\" },"
                + "\"3001\": { \"Id\": \"3001\", \"Type\": \"Sub\", \"UnlockLevel\": 2, \"Missions\": [ { \"Type\": \"ItemRequest\", \"ParamId\": \"20100001\", \"Count\": 1 } ], \"Portrait\": \"npc01\" }");
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("Quest Main2");
                Game.Click("UI Root/UIManager/QuestUI/btnOk");
                Game.Run(1f);
                // Before the harvest, the quest shows no completion mark.
                Assert.Null(Game.Find("Quest Main2/Complete"));
                HarvestWheat();
                Assert.NotNull(Game.Find("Quest Main2/Complete"));
                // Its experience is a level up: once the level up's window closes, the level's quest is listed.
                FarmJobTests.CloseWindows();
                Game.Click("Quest Main2");
                Game.Click("UI Root/UIManager/QuestUI/btnOk");
                // The level up window must be closed before the new level's quest is listed.
                Game.Click("LevelUpUI/labelBtn");
                Game.Run(2f);
                Assert.Equal("Quest.3001.Title", Game.Label("Quest Sub/Title"));
            }, data);
        }

        [Fact]
        public void TheLoginRewardButtonGivesTodaysMonthlyAndNewUserRewardsOnceAndShowsTheMonth()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/LoginRewardUIBtn");
                Game.Run(2f);
                var days = Game.RunUntilFound("UI Root/UIManager/LoginMonthlyRewardUI/Grid").transform;
                // The month grid shows seven day slots. Only the first day is marked as received.
                Assert.Equal(7, days.childCount);
                Assert.True(days.GetChild(0).Find("IconGet").gameObject.activeSelf);
                // Once the reward is taken, the farm's reward button is removed.
                Assert.Null(Game.Find("UI Root/FarmUI/LoginRewardUIBtn"));
                var stored = server.Users.FindUser(User.Instance.UserId);
                // 100 coins of the month's first day, 200 of a new user's first day, shown on the HUD at once.
                Assert.Equal(800, (int)stored.Info.GameMoney);
                Assert.Equal("800", Game.Label("UI Root/FarmUI/userState/labelGameMoney"));
                // Both counters stand at 1 after the first reward.
                Assert.Equal(1, stored.LoginMonthlyRewardCount);
                Assert.Equal(1, stored.LoginRewardDay);
            });
        }

        [Fact]
        public void TheProfilesLoginRewardButtonsReopenTheMonthsAndTheWeeksRewards()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("userState/BtnProfile");
                Game.Click("ProfileUI/BtnLoginMonthlyReward");
                Game.Run(1f);
                Assert.Equal(7, Game.RunUntilFound("UI Root/UIManager/LoginMonthlyRewardUI/Grid").transform.childCount);
                // Opening the month's window closes the profile.
                Assert.Null(Game.Find("UI Root/UIManager/ProfileUI"));
                // The month's window stays until its button closes it.
                Game.Run(5f);
                Game.Click("LoginMonthlyRewardUI/Btn");
                Assert.Null(Game.Find("UI Root/UIManager/LoginMonthlyRewardUI"));
                FarmJobTests.CloseWindows();
                Game.Click("userState/BtnProfile");
                Game.Click("ProfileUI/BtnLoginWeeklyReward");
                Assert.NotNull(Game.RunUntilFound("UI Root/UIManager/LoginRewardForNewReturnedUserUI"));
            });
        }

        [Fact]
        public void AReturningUsersLoginGivesItsWeeksFirstDayAndTheFarmShowsIt()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var stored = server.Users.FindUser(User.Instance.UserId);
                // LastLoginTime is moved back ReturnedAfterDays whole days of 86400 s each. The L
                // suffix keeps the product in long arithmetic, like the timestamp it is subtracted
                // from.
                stored.LastLoginTime -= 86400L * GameServer.LoginRewardRules.ReturnedAfterDays;
                // Coins are read before the returning login, so that only the reward's 200 are
                // compared.
                int money = stored.Info.GameMoney;
                // The phone keeps its storage; the game starts again as a new process.
                Game.Reset();
                Game.Boot(server.Url);
                // A full boot and login are given up to 90 s.
                Game.RunUntilFound("UI Root/UIManager/LoginRewardForNewReturnedUserUI", 90f);
                // Today's icon plays, then the close button comes back.
                Game.Run(3f);
                Assert.Equal("LoginReward.ReturnedUser.Title", Game.Label("LoginRewardForNewReturnedUserUI/LabelTitle"));
                Assert.True(Game.Find("LoginRewardForNewReturnedUserUI/Slot[0]/IconGet").activeSelf);
                Assert.Equal(LoginRewardType.ReturnedUser, stored.LoginRewardType);
                Assert.Equal(1, stored.LoginRewardDay);
                // The returning user's first day gives 200 coins.
                Assert.Equal(money + 200, (int)stored.Info.GameMoney);
                Game.Click("LoginRewardForNewReturnedUserUI/Btn");
                Assert.Null(Game.Find("UI Root/UIManager/LoginRewardForNewReturnedUserUI"));
            });
        }

        [Fact]
        public void AnArticleWrittenOnTheOwnBoardIsStoredAndListed()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/menu");
                Game.Click("BtnBoard");
                Game.Click("UI Root/UIManager/BoardUI/BtnWrite");
                var input = Game.RunUntilFound("BoardWriteUI/InputChat").GetComponent<UIInput>();
                // The text is set directly on the NGUI input rather than typed.
                input.value = "Hello farm";
                Game.Click("BoardWriteUI/LabelBtnWrite");
                Game.Run(2f);
                Assert.Equal("Hello farm", Game.Label("BoardUI/list/scrollView/item index:0/labelText"));
                // Writing closes the write window.
                Assert.Null(Game.Find("UI Root/UIManager/BoardWriteUI"));
            });
        }

        [Fact]
        public void AnArticleWrittenSecretOnAVisitedFarmsBoardComesBackMarkedSecret()
        {
            Game.Start(server =>
            {
                // A second user is created directly on the server so that the recommended list has
                // a farm to visit.
                var owner = server.Users.Login(Melvator.SocialInfo.Create(SocialType.GUEST, "owner"));
                server.Users.Add(owner, GameServer.LoginRules.NewUser(owner));
                Game.LoginAsNewGuest();
                Game.Click("UI Root/FarmUI/WorldBtn");
                Game.Click("tabGrid/Recommend");
                // This visits the first recommended farm, which is the owner's.
                Game.Click("Recommend/scrollView/item index:0/Right/btn");
                Game.Click("friendContainer/BtnBoard");
                Game.Click("UI Root/UIManager/BoardUI/BtnWrite");
                Game.RunUntilFound("BoardWriteUI/InputChat").GetComponent<UIInput>().value = "For you";
                // The secret check box is ticked before writing.
                Game.Click("BoardWriteUI/CheckSecret");
                Game.Click("BoardWriteUI/LabelBtnWrite");
                Game.Run(2f);
                Assert.Equal("For you", Game.Label("BoardUI/list/scrollView/item index:0/labelText"));
                // The secret mark comes back in the list the server returns.
                Assert.NotNull(Game.Find("BoardUI/list/scrollView/item index:0/SecretIcon"));
            });
        }

        [Fact]
        public void TheCoinsOfACompletedQuestCountTowardsTheAchievementTheHouseShows()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("Quest Main2");
                Game.Click("UI Root/UIManager/QuestUI/btnOk");
                Game.Run(1f);
                // A tap on the house: pressed, released, clicked, as NGUI sends it.
                var house = Game.Find("Farm/01000001");
                UICamera.Notify(house, "OnPress", true);
                Game.Run(0.3f);
                UICamera.Notify(house, "OnPress", false);
                Game.Click(house);
                Game.Click("AchievementUI/tabs[1]");
                Game.Run(0.5f);
                // Only the quest's 20 coins count towards the coins achievement. The new user's
                // starting coins do not, so it reads 20 of 100.
                Assert.Equal("20/100", Game.Label("AchievementUI/ScrollList/scrollView/item index:0/labelCount"));
                Assert.Equal(20, server.Users.FindUser(User.Instance.UserId).Achievement["1"].Count);
            });
        }

        [Fact]
        public void AReachedAchievementLevelIsCollectedFromItsSlotOnce()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // The login rewards' coins reach the first level of the coins achievement.
                Game.Click("UI Root/FarmUI/LoginRewardUIBtn");
                Game.Run(2f);
                var stored = server.Users.FindUser(User.Instance.UserId);
                // Coins are taken after the login rewards and before collecting, so the difference
                // is the achievement level's reward alone.
                int money = stored.Info.GameMoney;
                var house = Game.Find("Farm/01000001");
                UICamera.Notify(house, "OnPress", true);
                Game.Run(0.3f);
                UICamera.Notify(house, "OnPress", false);
                Game.Click(house);
                Game.Click("AchievementUI/tabs[1]");
                Game.Click("AchievementUI/ScrollList/scrollView/item index:0/btnCollect");
                Game.Run(1f);
                // The first level of achievement "1", whose GameMoney is the reward expected
                // below.
                var level = ConstData.Instance.Achievement["1"].Levels[0];
                // One level has been collected, and it is marked true.
                Assert.Equal(new[] { true }, stored.Achievement["1"].Collected);
                Assert.Equal(money + level.GameMoney, (int)stored.Info.GameMoney);
                // A collected level leaves no collect button in its slot.
                Assert.Null(Game.Find("AchievementUI/ScrollList/scrollView/item index:0/btnCollect"));
            });
        }

        [Fact]
        public void CollectingTheDailiesCompletesTheAllDailiesAchievementAndEachCompletionsPopupOpensItOrGoesByItself()
        {
            // Quick crops, and a daily that one harvest completes.
            var data = FarmJobTests.QuickData();
            // String.Replace changes every "Count": 5 in the daily table to 1, so each daily with
            // that count is done by one harvest.
            Change(data, "AchievementDailyData", "\"Count\": 5", "\"Count\": 1");
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                HarvestWheat();
                // The first daily reaches level 1 on the client as soon as the harvest ends.
                Assert.Equal(1, User.Instance.AchievementDaily["1"].Level);
                // The completion's popup, tapped, opens the daily achievements.
                Assert.Equal("AchievementDaily.Title.1", Game.Label("UI Root/UIManager/AchievementCompleteUI/labelTitle"));
                Game.Click("UI Root/UIManager/AchievementCompleteUI");
                Game.Click("AchievementUI/ScrollList/scrollView/item index:0/btnCollect");
                Game.Run(1f);
                var stored = server.Users.FindUser(User.Instance.UserId);
                // Collecting the daily completes daily "2", the all dailies achievement, on the
                // server.
                Assert.Equal(1, stored.AchievementDaily["2"].Level);
                // The list puts what can be collected first.
                Assert.Equal("AchievementDaily.Title.2", Game.Label("AchievementUI/ScrollList/scrollView/item index:0/labelTitle"));
                Assert.NotNull(Game.Find("AchievementUI/ScrollList/scrollView/item index:0/btnCollect"));
                // The next completion's popup, left alone, goes by itself after its time.
                Assert.NotNull(Game.Find("UI Root/UIManager/AchievementCompleteUI"));
                // The popup is left untouched here. 4.5 s is enough for it to close itself.
                Game.Run(4.5f);
                Assert.Null(Game.Find("UI Root/UIManager/AchievementCompleteUI"));
            }, data);
        }

        [Fact]
        public void AnNpcOrderIsRepairedFilledCalledAtOnceAndItsRewardsTaken()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Ten of each vegetable are added on both copies, so every box of the orders below
                // can be filled.
                var stored = EarnEveryCrop(server, 10);
                var place = Game.Find("Farm/NpcQuestManager");
                // The place is pressed first, then clicked, as in a real tap.
                UICamera.Notify(place, "OnPress", true);
                Game.Click(place);
                // The first slot's repair costs nothing.
                Assert.Equal("0", Game.Label("Slot[0]/ContainerLocked/LabelRepairPrice"));
                Game.Click("Slot[0]/ContainerLocked/BtnRepair");
                Game.Click("ConfirmUI/btnOk");
                // The first order has no reward: filled, it is completed and the next order comes a minute later.
                Fill(0);
                Fill(1);
                // Calling the next order at once costs 1 cash.
                Assert.Equal("1", Game.Label("Slot[0]/ContainerWait/LabelInstantCash"));
                Game.Click("Slot[0]/ContainerWait/BtnInstantCall");
                Game.Click("ConfirmUI/btnOk");
                Fill(0);
                Fill(1);
                // The second order's rewards, read before they are collected.
                var rewards = stored.NpcQuest[0].Reward;
                Assert.Equal(2, rewards.Count);
                // Item counts are taken before collecting, one entry per reward id. Distinct keeps
                // ToDictionary from throwing when two rewards share an id.
                var items = rewards.Select(r => r.DataId).Distinct().ToDictionary(id => id, id => stored.GetItemCount(id));
                int money = stored.Info.GameMoney;
                Game.Click("Slot[0]/ContainerReward/Reward[0]");
                Game.Run(1f);
                Game.Click("Slot[0]/ContainerReward/Reward[1]");
                Game.Run(1f);
                // With both rewards taken, the slot waits for its next order.
                Assert.NotNull(Game.RunUntilFound("Slot[0]/ContainerWait/BtnInstantCall"));
                // The next order's Id is 3.
                Assert.Equal(3, stored.NpcQuest[0].Id);
                // Rewards are grouped by item, so two rewards of the same item add up against one
                // count.
                foreach (var item in rewards.Where(r => r.ObjectType == ObjectType.Item).GroupBy(r => r.DataId))
                    Assert.Equal(items[item.Key] + item.Sum(r => r.Count), stored.GetItemCount(item.Key));
                // Coin rewards are those with DataId 10100000, the currency the rule tests spend
                // as game money.
                Assert.Equal(money + rewards.Where(r => r.DataId == "10100000").Sum(r => r.Count), (int)stored.Info.GameMoney);
                // 19 is the starting 20 free cash less the 1 spent on the instant call.
                Assert.Equal(19, (int)stored.Info.FreeCash);
            });
        }

        [Fact]
        public void TheCashThatBuysAnOrderBoxsItemsLeavesTheHudAtOnce()
        {
            // No starting crops: whatever the box asks is bought with cash.
            var data = Game.DataCopy();
            // The new user's starting four wheat are removed from the table, so the box's items
            // must be bought.
            Change(data, "UserInitData", "{ \"DataId\": \"20100001\", \"Count\": 4 }", "");
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                RepairFirstOrder();
                Game.Click("Slot[0]/ContainerBox/Box[0]");
                Game.Click("BtnPartlyComplete");
                // Confirming the purchase buys what is missing and completes the box.
                Game.Click("BuyResourceUI/btnOk");
                Game.Run(1f);
                var stored = server.Users.FindUser(User.Instance.UserId);
                Assert.True(stored.NpcQuest[0].Box[0].Completed);
                // The starting cash was 20, so less than 20 means cash was spent.
                Assert.True(stored.Info.Cash < 20);
                // The HUD already shows the server's cash, with no further request.
                Assert.Equal(stored.Info.Cash.ToString(), Game.Label("UI Root/FarmUI/userState/labelCash"));
            }, data);
        }

        [Fact]
        public void ALevelUpPutsABoardQuestUpWhoseItemsCompleteItForItsReward()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                // Twenty of each crop, enough for both quests and for the board order.
                var stored = EarnEveryCrop(server, 20);
                // Both quests done: the second one's experience is a level up, which puts the board's first order up.
                for (int i = 0; i < 2; i++)
                {
                    Game.Click("Quest Main2");
                    Game.Click("UI Root/UIManager/QuestUI/btnOk");
                    Game.Run(1f);
                }
                Assert.True(stored.Info.Level > 1);
                var order = stored.BoardQuest["0"];
                // The order may also ask for a product of the farm's other facilities.
                foreach (var item in order.Orders)
                    Earn(stored, item.DataId, item.Count);
                var board = Game.Find("Farm/Board");
                UICamera.Notify(board, "OnPress", true);
                Game.Click(board);
                // The label shows held count over asked count for the first item.
                Assert.Equal(string.Format("{0}/{1}", stored.GetItemCount(order.Orders[0].DataId), order.Orders[0].Count), Game.Label("BoardQuestUI/items[0]/labelCount"));
                int money = stored.Info.GameMoney;
                Game.Click("BoardQuestUI/btnComplete");
                Game.Run(1f);
                // The order is delivered, a new one takes its place, and the helper brings the reward back after its flight.
                Assert.Same(order, stored.BoardQuestAuxiliary.Reward);
                Assert.NotSame(order, stored.BoardQuest["0"]);
                Game.Click("UI Root/UIManager/BoardQuestUI/BtnClose");
                // Twenty seconds cover the helper's flight. Tapping aimit then hands over the
                // reward.
                Game.Run(20f);
                Game.Click("Farm/aimit");
                Game.Run(1f);
                Assert.Equal(money + order.RewardGameMoney, (int)stored.Info.GameMoney);
                // Once the reward is taken, no reward is pending.
                Assert.Null(stored.BoardQuestAuxiliary.Reward);
            });
        }

        [Fact]
        public void AQuestsStoryReplaysBalloonByBalloonAndClosesAfterTheLast()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                Game.Click("Quest Main2");
                Game.Click("QuestUI/BtnReplay");
                Game.Run(3f);
                // Said strips colour marks, so the balloon's key text compares exactly.
                Assert.Equal("Story.Quest.2001", Said(Game.Find("StoryUI/View/BalloonPrefab(Clone)")));
                Game.Click("UI Root/UIManager/StoryUI");
                Game.Run(3f);
                var balloons = Game.Find("StoryUI/View").transform;
                // After a tap, a second balloon is added below the first.
                Assert.Equal(2, balloons.childCount);
                Assert.Equal("Story.Quest.2001.2", Said(balloons.GetChild(1).gameObject));
                Game.Click("UI Root/UIManager/StoryUI");
                // A tap after the last balloon closes the story.
                Assert.Null(Game.Find("UI Root/UIManager/StoryUI"));
            });
        }

        [Fact]
        public void AFriendFillsTheBoxAnNpcOrderAskedHelpWithAndTheOwnerTakesTheHelpIn()
        {
            var data = Game.DataCopy();
            // Every setting whose Value text is "45" becomes "2". The owner's later wait for
            // polling is only 5 s.
            Change(data, "SettingData", "\"Value\": \"45\"", "\"Value\": \"2\"");
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var place = RepairFirstOrder();
                Game.Click("Slot[0]/ContainerBox/Box[0]");
                // Help is asked for the first box. The server then keeps one help request for the
                // owner.
                Game.Click("BtnHelpEnabled");
                Game.Run(1f);
                var owner = server.Users.FindUser(User.Instance.UserId);
                var request = server.Users.HelpRequests(owner.UserId).Single();
                // The request's parameter text as the server stored it.
                Assert.Equal("1:0:0", request.HelpParamValue);
                Assert.NotNull(Game.Find("Slot[0]/ContainerBox/Box[0]/HelpObj"));
                Game.Click("UI Root/UIManager/NpcQuestUI/BtnClose");

                // A friend fills the box on the owner's farm.
                var friend = server.Users.Login(Melvator.SocialInfo.Create(SocialType.GUEST, "friend"));
                server.Users.Add(friend, GameServer.LoginRules.NewUser(friend));
                var box = owner.NpcQuest[0].Box[0];
                // The items go only to the friend's server copy, since the friend has no client in
                // this test.
                friend.User.EarnItem(box.DataId, box.Count, true);
                // The friend's request runs directly on the server through ActionRunner. friendUid
                // names the owner's farm, and material is an empty JSON object.
                var filled = new GameServer.ActionRunner(server).Run(friend, new Melvator.Network.BatchedRequest
                {
                    RequestType = Melvator.Network.RequestType.NpcQuest_PartlyComplete,
                    Paramaters = new System.Collections.Generic.Dictionary<string, string> { { "questId", "1" }, { "index", "0" }, { "boxIndex", "0" }, { "friendUid", owner.UserId }, { "material", "{}" } },
                });
                Assert.Equal(ResultType.OK, filled.Result);
                // The owner's help request now carries the friend's UserId, which shows who filled
                // it.
                Assert.Equal(friend.UserId, request.UserId);

                // The owner's polling brings the help in; a tap on the box takes it.
                Game.Run(5f);
                UICamera.Notify(place, "OnPress", true);
                Game.Click(place);
                // The help to receive is marked on the box before it is tapped.
                Assert.NotNull(Game.RunUntilFound("Slot[0]/ContainerBox/Box[0]/HelpReceiveObj"));
                Game.Click("Slot[0]/ContainerBox/Box[0]");
                Game.Run(1f);
                // The tap takes the help in on the server, and the box shows the helper's profile.
                Assert.True(owner.NpcQuest[0].Box[0].IsHelpReceived);
                Assert.NotNull(Game.Find("Slot[0]/ContainerBox/Box[0]/ProfileObj"));
            }, data);
        }

        /// <summary>The text a story balloon has typed out, without its colour marks.</summary>
        static string Said(UnityEngine.GameObject balloon)
        {
            // Every span in square brackets is removed, which is how NGUI's colour marks are
            // written. The rest of the typed text stays.
            return System.Text.RegularExpressions.Regex.Replace(balloon.transform.Find("progressLabel").GetComponent<UILabel>().text, @"\[[^\]]*\]", "");
        }

        /// <summary>Enough of every crop an order may ask, on the phone's copy and the server's alike; the server's copy is returned.</summary>
        internal static Melvator.Schema.UserSchema EarnEveryCrop(GameServer.Server server, int count)
        {
            var stored = server.Users.FindUser(User.Instance.UserId);
            foreach (var crop in ConstData.Instance.Item.Values.Where(i => i.Type == ItemType.Vegetable))
                Earn(stored, crop.Id, count);
            return stored;
        }

        internal static void Earn(Melvator.Schema.UserSchema stored, string item, int count)
        {
            // The client's copy is changed locally, so its own checks pass without a request. The
            // server's copy is changed in the same way.
            User.Instance.EarnItem(item, count, true);
            stored.EarnItem(item, count, true);
        }

        /// <summary>Wheat sown on a field and, grown in the quick data's seconds, harvested.</summary>
        static void HarvestWheat()
        {
            // The first field object with data 03000001.
            var field = FarmJobTests.FarmObjects("03000001").First();
            FarmJobTests.Tap(field);
            // Dragging seed 20100001 onto the field sows wheat. The 3 s wait lets it grow with the
            // quick data.
            FarmJobTests.Drag(FarmJobTests.MenuItem("20100001"), field);
            Game.Run(3f);
            FarmJobTests.Tap(field);
            // The menu item carrying the field's own id is dragged onto it, which harvests.
            FarmJobTests.Drag(FarmJobTests.MenuItem("03000001"), field);
        }

        /// <summary>The NPC orders' window opened from their place, which is returned, and the first order repaired.</summary>
        static UnityEngine.GameObject RepairFirstOrder()
        {
            var place = Game.Find("Farm/NpcQuestManager");
            // A press followed by a click opens the orders' window.
            UICamera.Notify(place, "OnPress", true);
            Game.Click(place);
            Game.Click("Slot[0]/ContainerLocked/BtnRepair");
            // Repairing asks for confirmation, so ConfirmUI's OK finishes it.
            Game.Click("ConfirmUI/btnOk");
            return place;
        }

        /// <summary>The data copy's table with the text changed.</summary>
        static void Change(string data, string table, string text, string by)
        {
            var file = System.IO.Path.Combine(data, "tables", table + ".qlt");
            // This replaces every occurrence of the text in the whole file. If the text is
            // missing, the file is written back unchanged.
            System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace(text, by));
        }

        /// <summary>
        /// Fills a box of the first order from the player's items. The one second wait lets the
        /// request come back.
        /// </summary>
        static void Fill(int box)
        {
            Game.Click(string.Format("Slot[0]/ContainerBox/Box[{0}]", box));
            Game.Click("BtnPartlyComplete");
            Game.Run(1f);
        }
    }
}
