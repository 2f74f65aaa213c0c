using System.Collections.Generic;
using System.Linq;
using GameServer;
using Melvator;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The monthly event quest: opened from its farm object beside the special storage, an item handed in
    // toward the current mission, the mission's reward taken to the gift box; and the server's rule.
    [Collection("Engine")]
    public class MonthlyQuestJobTests
    {
        const string Window = "UI Root/UIManager/EventQuestMonthlyUI/";

        [Fact]
        public void TheStartingWheatFillsTheFirstMissionWhoseRewardGoesToTheGiftBox()
        {
            Game.Start(server =>
            {
                Game.LoginAsNewGuest();
                var user = server.Users.All.Single();
                Game.Click("Farm/MonthlyQuestObject");
                Assert.Equal("0/2", Game.Label(Window + "Slots[0]/MissionSlot/LabelCount"));
                Game.Click(Window + "Slots[0]/BtnSubmit");
                Game.Click("EventQuestSubmitSelectUI/BtnMax");
                Game.Click("EventQuestSubmitSelectUI/BtnOk");
                Game.RunUntilFound(Window + "Slots[0]/BtnReward");
                Assert.Equal("2/2", Game.Label(Window + "Slots[0]/MissionSlot/LabelCount"));
                Assert.Equal(2, user.GetItemCount("20100001"));
                Game.Click("RewardReceiveUI/BtnClose");
                Game.Click(Window + "Slots[0]/BtnReward");

                Assert.Equal("Reward.Title.Reward", Game.Label("CommonUI/labelTitle"));
                Assert.NotNull(Game.Find(Window + "Slots[0]/Clear"));
                Assert.Equal("0/3", Game.Label(Window + "Slots[1]/MissionSlot/LabelCount"));
                Assert.Equal(100, server.Users.Gifts(user.UserId).Values.Single().GiftData.Count);
            }, Game.DataCopy());
        }

        [Fact]
        public void OnlyTheCurrentMissionTakesOwnedItemsAndItsRewardIsTakenOnce()
        {
            StandIn.Reset();
            var server = new Server(0, Game.Data());
            server.Master.Load();
            var runner = new ActionRunner(server);
            var session = server.Users.Login(SocialInfo.Create(SocialType.GUEST, "monthly"));
            var user = LoginRules.NewUser(session);
            server.Users.Add(session, user);
            EventRules.Join(server, user);
            System.Func<RequestType, Dictionary<string, string>, ResultType> send = (type, parameters) =>
                runner.Run(session, new BatchedRequest { RequestType = type, Paramaters = parameters }).Result;
            System.Func<int, string, int, ResultType> submit = (mission, item, count) => send(RequestType.EventQuestMonthly_Submit,
                new Dictionary<string, string> { { "missionIdx", mission.ToString() }, { "itemId", item }, { "count", count.ToString() } });
            var reward = new Dictionary<string, string> { { "missionIdx", "0" }, { "locale", "en" } };

            Assert.Equal(ResultType.Invalid, send(RequestType.EventQuestMonthly_GetReward, reward));
            Assert.Equal(ResultType.Invalid, submit(1, "20400002", 1));
            Assert.Equal(ResultType.Invalid, submit(0, "20400002", 1));
            Assert.Equal(ResultType.Invalid, submit(0, "20100001", 3));
            user.SpendItem("20100001", 3);
            Assert.Equal(ResultType.NotEnoughItem, submit(0, "20100001", 2));
            Assert.Equal(ResultType.OK, submit(0, "20100001", 1));
            Assert.Equal(1, user.EventQuestMonthly.Progress[0]);
            user.EarnItem("20100001", 1);
            Assert.Equal(ResultType.OK, submit(0, "20100001", 1));
            Assert.Equal(ResultType.OK, send(RequestType.EventQuestMonthly_GetReward, reward));
            Assert.Equal(ResultType.AlreadyCompleted, send(RequestType.EventQuestMonthly_GetReward, reward));
            Assert.Single(server.Users.Gifts(user.UserId));
        }
    }
}
