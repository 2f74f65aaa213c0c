using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Melvator;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The server stand-in's event rules, as its runner answers their requests: harvest submissions and ranks, happy seconds.
    [Collection("Engine")]
    public class EventServerRuleTests
    {
        Server server;
        ActionRunner runner;

        void Start(string data = null)
        {
            StandIn.Reset();
            server = new Server(0, data ?? Game.Data());
            server.Master.Load();
            runner = new ActionRunner(server);
        }

        Session SignIn(string uid)
        {
            var session = server.Users.Login(SocialInfo.Create(SocialType.GUEST, uid));
            var user = LoginRules.NewUser(session);
            server.Users.Add(session, user);
            EventRules.Join(server, user);
            return session;
        }

        ResponseBase Send(Session session, RequestType type, Dictionary<string, string> parameters)
        {
            return runner.Run(session, new BatchedRequest { RequestType = type, Paramaters = parameters });
        }

        ResponseBase Submit(Session session, string itemId, int count)
        {
            return Send(session, RequestType.EventHarvest_Submit, new Dictionary<string, string>
            {
                { "eventInfo", JsonConvert.SerializeObject(new EventInfo { Number = 1, State = EventState.Main }) },
                { "items", JsonConvert.SerializeObject(new List<DataInfo> { new DataInfo { DataId = itemId, Count = count } }) },
                { "locale", "en" },
            });
        }

        [Fact]
        public void HarvestSubmissionsTakeOnlyOwnedItemsOfTheEventsFacilitiesAndRankTheUsersByTheirPoints()
        {
            Start();
            var first = SignIn("first");
            var second = SignIn("second");
            Assert.Equal(ResultType.NotEnoughItem, Submit(first, "20100001", 5).Result);
            Assert.Equal(ResultType.Invalid, Submit(first, "20100001", 0).Result);
            Assert.Equal(ResultType.Invalid, Submit(first, "no such item", 1).Result);

            Assert.Equal(ResultType.OK, Submit(first, "20100001", 1).Result);
            var answer = (ResponseEventHarvestSubmit)Submit(second, "20100001", 3);
            Assert.Equal(30, answer.EP);
            Assert.Equal(1, answer.WorldRank);
            Assert.Equal(1, second.User.CurrentHarvest.RankGroup);
            Assert.Single(answer.EPInfo.Rewards);

            var ranking = (ResponseEventHarvestRanking)Send(first, RequestType.EventHarvest_FetchRanking, new Dictionary<string, string>
            {
                { "eventInfo", JsonConvert.SerializeObject(new EventInfo { Number = 1, State = EventState.Main }) }, { "locale", "en" },
            });
            Assert.Equal(2, ranking.MyWorldRank);
            Assert.Equal(new[] { 30, 10 }, ranking.WorldUserInfo.ConvertAll(u => u.EPTotal));
        }

        [Fact]
        public void AfterItsMainPeriodTheHarvestTakesNoSubmission()
        {
            var data = Game.DataCopy();
            var harvest = Path.Combine(data, "tables", "HarvestSettingData.qlt");
            File.WriteAllText(harvest, File.ReadAllText(harvest).Replace("2099-12-30", "2020-01-03"));
            Start(data);
            var session = SignIn("late");
            Assert.Equal(ResultType.ExceedTimeLimit, Submit(session, "20100001", 1).Result);
            Assert.Equal(0, session.User.CurrentHarvest.EP);
        }

        ResponseBase Touch(Session session, string friend)
        {
            return Send(session, RequestType.HappySeconds_Touch, new Dictionary<string, string>
            {
                { "friendUserId", friend }, { "objectId", "1" }, { "dataId", "01000001" }, { "locale", "en" },
            });
        }

        [Fact]
        public void HappySecondsTouchAFollowedFriendsFarmUpToItsLimitsAndGiveSecondsToApplyOnceAndCoinsToReceiveOnce()
        {
            Start();
            var toucher = SignIn("toucher");
            var owner = SignIn("owner");
            toucher.User.Info.Level = 5;
            Assert.Equal(ResultType.Invalid, Touch(toucher, owner.UserId).Result);

            server.Users.Follows(toucher.UserId).Add(owner.UserId);
            var touched = (ResponseHappySeconds)Touch(toucher, owner.UserId);
            Assert.Equal(ResultType.OK, touched.Result);
            Assert.Equal(4, touched.HappySecondsRemainCountOnToday);
            Assert.Equal(1, toucher.User.EventNewYear[touched.EventNewYearCharacter]);
            // White day is on: the day's first touch alone sends a box, which opens in the gift box to one of its rewards.
            Assert.True(touched.IsGetWhiteDayRandomBox);
            Assert.False(((ResponseHappySeconds)Touch(toucher, owner.UserId)).IsGetWhiteDayRandomBox);
            var box = server.Users.Gifts(toucher.UserId).Single();
            var opened = (ResponseGiftBoxList)Send(toucher, RequestType.GiftBox_Accept, new Dictionary<string, string> { { "giftId", box.Key.ToString() } });
            Assert.Contains(opened.RandomBoxData[box.Key].DataId, new[] { "10100000", "10200000" });
            Assert.Equal(ResultType.OK, Touch(toucher, owner.UserId).Result);
            Assert.Equal(ResultType.ExceedCountLimit, Touch(toucher, owner.UserId).Result);

            var applied = (ResponseHappySeconds)Send(toucher, RequestType.HappySeconds_Apply, null);
            Assert.Equal(90, applied.ReduceTime);
            Assert.Equal(0, ((ResponseHappySeconds)Send(toucher, RequestType.HappySeconds_Apply, null)).ReduceTime);

            int coins = owner.User.Info.GiftCoin;
            Assert.Equal(3, ((ResponseHappySeconds)Send(owner, RequestType.HappySeconds_ReceiveAll, null)).UpdateHappySeconds.Count);
            Assert.Equal(coins + 3, owner.User.Info.GiftCoin);
            Assert.Empty(((ResponseHappySeconds)Send(owner, RequestType.HappySeconds_ReceiveAll, null)).UpdateHappySeconds);
        }

        [Fact]
        public void WhileWhiteDayIsOffATouchDropsNoBoxAndWhileHappySecondsAreOffThereAreNoVisitsAndNoTouches()
        {
            var data = Game.DataCopy();
            File.WriteAllText(Path.Combine(data, "events.json"), "[]");
            Start(data);
            var toucher = SignIn("toucher");
            var owner = SignIn("owner");
            toucher.User.Info.Level = 5;
            server.Users.Follows(toucher.UserId).Add(owner.UserId);
            var touched = (ResponseHappySeconds)Touch(toucher, owner.UserId);
            Assert.False(touched.IsGetWhiteDayRandomBox);
            Assert.Equal(-1, touched.EventNewYearCharacter);
            Assert.Empty(server.Users.Gifts(toucher.UserId));

            var happy = Path.Combine(data, "tables", "HappySecondsData.qlt");
            File.WriteAllText(happy, File.ReadAllText(happy).Replace("2099-12-31", "2020-01-02"));
            Start(data);
            toucher = SignIn("toucher");
            Assert.Equal(0, toucher.User.HappySecondsRemainCountOnToday);
            Assert.Equal(ResultType.ExceedTimeLimit, Touch(toucher, SignIn("owner").UserId).Result);
        }

        [Fact]
        public void TheScheduleOpensAnEventFromItsStartUntilItsEndAndTheClientKeepsItOpenUntilItsEndByTypeAndParam()
        {
            var data = Game.DataCopy();
            long now = Timer.GetTimestamp();
            System.Func<long, string> date = t => System.DateTimeOffset.FromUnixTimeSeconds(t).ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(Path.Combine(data, "events.json"), JsonConvert.SerializeObject(new[]
            {
                new { EventType = "NewYear", EventParam = 2, StartDate = date(now - 60), EndDate = date(now + 60) },
                new { EventType = "WhiteDay", EventParam = 0, StartDate = date(now + 60), EndDate = date(now + 120) },
                new { EventType = "FriendInvite", EventParam = 0, StartDate = date(now - 120), EndDate = date(now - 60) },
            }));
            Start(data);
            var open = EventRules.OpenEvents(server);
            Assert.Equal(EventType.NewYear, Assert.Single(open).EventType);

            var state = new EventStateManager();
            Assert.False(state.IsOpenEvent(EventType.NewYear));
            state.Init(open);
            Assert.True(state.IsOpenEvent(EventType.NewYear));
            Assert.True(state.IsOpenEvent(EventType.NewYear, 2));
            Assert.False(state.IsOpenEvent(EventType.NewYear, 0));
            Assert.False(state.IsOpenEvent(EventType.WhiteDay));
            open[0].EndAt = now - 1;
            Assert.False(state.IsOpenEvent(EventType.NewYear));
            Assert.Null(state.GetOpenEvent(EventType.NewYear));
        }
    }
}
