using System.Collections.Generic;
using System.Linq;
using GameServer;
using Melvator;
using Melvator.Data;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The server stand-in's rules for login rewards and farm boards, as its runner answers their requests.
    [Collection("Engine")]
    public class QuestServerRuleTests
    {
        readonly Server server;
        readonly ActionRunner runner;

        public QuestServerRuleTests()
        {
            StandIn.Reset();
            server = new Server(0, Game.Data());
            server.Master.Load();
            runner = new ActionRunner(server);
        }

        Session SignIn(string uid)
        {
            var session = server.Users.Login(SocialInfo.Create(SocialType.GUEST, uid));
            server.Users.Add(session, LoginRules.NewUser(session));
            return session;
        }

        ResponseBase Send(Session session, RequestType type, Dictionary<string, string> parameters = null)
        {
            return runner.Run(session, new BatchedRequest { RequestType = type, Paramaters = parameters });
        }

        [Fact]
        public void LoginRewardsComeOnceADayMonthByMonthAndANewUsersWeekEndsAfterSevenDays()
        {
            var session = SignIn("rewards");
            var user = session.User;
            Send(session, RequestType.LoginReward_Get);
            int money = user.Info.GameMoney;
            Send(session, RequestType.LoginReward_Get);
            Assert.Equal(money, (int)user.Info.GameMoney);
            Assert.Equal(1, user.LoginMonthlyRewardCount);

            // The next day: the month's second day and the week's second day.
            user.LastRefreshedDay--;
            Send(session, RequestType.LoginReward_Get);
            Assert.Equal(2, user.LoginMonthlyRewardCount);
            Assert.Equal(2, user.LoginRewardDay);

            // The whole month received, or its days run out: it starts again from the first day.
            int month = ConstData.Instance.LoginMonthlyReward.FindAll(x => x.GroupNumber == 0).Count;
            user.LoginMonthlyRewardCount = month;
            user.LastRefreshedDay--;
            Send(session, RequestType.LoginReward_Get);
            Assert.Equal(1, user.LoginMonthlyRewardCount);
            user.LoginMonthlyRewardStartDay -= SettingData.GetSettingValueAsInteger("MonthlyLoginResetDay", 30);
            user.LastRefreshedDay--;
            Send(session, RequestType.LoginReward_Get);
            Assert.Equal(1, user.LoginMonthlyRewardCount);
            Assert.Equal(Timer.GetDayCount(Timer.GetTimestamp()), user.LoginMonthlyRewardStartDay);

            user.LoginRewardDay = 7;
            user.LastRefreshedDay--;
            Send(session, RequestType.LoginReward_Get);
            Assert.Equal(LoginRewardType.Normal, user.LoginRewardType);
            Assert.False(user.HasLoginReward);
        }

        [Fact]
        public void AStoredUsersLoginGivesTheDayOfItsWeekOnceAndALongAbsenceStartsAReturningUsersWeek()
        {
            var session = SignIn("week");
            var user = session.User;
            // The sync that makes the user, and another the same day, give nothing: a new user's first day comes when asked.
            Send(session, RequestType.FirstSync);
            Send(session, RequestType.FirstSync);
            Assert.Equal(0, user.LoginRewardDay);

            long day = 86400L;
            user.LastLoginTime -= day;
            int money = user.Info.GameMoney;
            Send(session, RequestType.FirstSync);
            Send(session, RequestType.FirstSync);
            Assert.Equal(1, user.LoginRewardDay);
            Assert.True(user.HasLoginReward);
            Assert.Equal(money + 200, (int)user.Info.GameMoney);

            // A normal user away a day less than the absence that makes a returning user stays normal.
            user.LoginRewardType = LoginRewardType.Normal;
            user.LastLoginTime -= (LoginRewardRules.ReturnedAfterDays - 1) * day;
            Send(session, RequestType.FirstSync);
            Assert.Equal(LoginRewardType.Normal, user.LoginRewardType);

            user.LastLoginTime -= LoginRewardRules.ReturnedAfterDays * day;
            Send(session, RequestType.FirstSync);
            Assert.Equal(LoginRewardType.ReturnedUser, user.LoginRewardType);
            Assert.Equal(1, user.LoginRewardDay);
            Assert.Equal(money + 400, (int)user.Info.GameMoney);
        }

        [Fact]
        public void ASecretArticleShowsToTheOwnerAndItsWriterAloneAndOnlyTheyRemoveIt()
        {
            var owner = SignIn("owner");
            var writer = SignIn("writer");
            var other = SignIn("other");
            var secret = new Dictionary<string, string> { { "receiverUserId", owner.UserId }, { "text", " psst " }, { "lastId", "-1" }, { "type", "1" } };
            var written = (ResponseBoardList)Send(writer, RequestType.PrivateBoard_Write, secret);
            Assert.Equal("psst", written.BoardLists.Single().Text);
            Assert.True(written.UserInfo.ContainsKey(writer.UserId));

            var fetch = new Dictionary<string, string> { { "receiverUserId", owner.UserId }, { "lastId", "-1" } };
            Assert.Single(((ResponseBoardList)Send(owner, RequestType.PrivateBoard_Fetch, fetch)).BoardLists);
            Assert.Empty(((ResponseBoardList)Send(other, RequestType.PrivateBoard_Fetch, fetch)).BoardLists);

            var remove = new Dictionary<string, string> { { "receiverUserId", owner.UserId }, { "id", written.BoardLists[0].Id.ToString() } };
            Assert.Equal(ResultType.Invalid, Send(other, RequestType.PrivateBoard_Remove, remove).Result);
            Assert.Equal(ResultType.OK, Send(owner, RequestType.PrivateBoard_Remove, remove).Result);
            Assert.Equal(ResultType.NotExistsModel, Send(writer, RequestType.PrivateBoard_Remove, remove).Result);

            secret["text"] = "  ";
            Assert.Equal(ResultType.Invalid, Send(writer, RequestType.PrivateBoard_Write, secret).Result);
            secret["text"] = "hi";
            secret["receiverUserId"] = "nobody";
            Assert.Equal(ResultType.NotExistsUser, Send(writer, RequestType.PrivateBoard_Write, secret).Result);
        }
    }
}
