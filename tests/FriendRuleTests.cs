using System.Collections.Generic;
using System.Linq;
using GameServer;
using Melvator.Context;
using Melvator.GameAction;
using Melvator.GameAction.Friend;
using Melvator.GameAction.GiftBox;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator;
using Melvator.Struct;
using Melvator.Types;
using Xunit;

namespace Tests
{
    // The server stand-in's rules for gifts and friends, each answered as the server answers a request.
    [Collection("Engine")]
    public class FriendRuleTests
    {
        const string Wheat = "20100001";
        readonly Server server = new Server(6699, Game.Data());
        readonly Dictionary<RequestType, Rule> rules = new Dictionary<RequestType, Rule>();

        public FriendRuleTests()
        {
            server.Master.Load();
            GiftRules.Register(rules);
            FriendRules.Register(rules);
        }

        UserSchema NewUser(string uid)
        {
            var session = server.Users.Login(new SocialInfo { SocialType = SocialType.GUEST, Uid = uid });
            var user = LoginRules.NewUser(session);
            server.Users.Add(session, user);
            return user;
        }

        ResponseBase Answer(RequestType type, UserSchema user, System.Func<BaseSessionContext, ActionBase> action)
        {
            var context = new BaseSessionContext(user);
            return rules[type](new Call { Server = server, Context = context, Action = action(context) });
        }

        ResponseBase Send(UserSchema from, UserSchema to, int count)
        {
            var gift = new GiftInfo { Message = "hi", GiftData = new GiftDataInfo { ObjectType = ObjectType.Item, DataId = Wheat, Count = count } };
            return Answer(RequestType.GiftBox_Send, from, c => new GiftBoxSendAction(c, gift, to.UserId));
        }

        [Fact]
        public void AGiftLeavesTheSendersStorageOnlyForAnotherUserWithinWhatItHoldsAndTheDaysLimit()
        {
            var a = NewUser("a");
            var b = NewUser("b");
            int held = a.GetItemCount(Wheat);

            Assert.Equal(ResultType.NotExistsUser, Send(a, a, 1).Result);
            Assert.Equal(ResultType.NotEnoughItem, Send(a, b, held + 1).Result);
            Assert.Empty(server.Users.Gifts(b.UserId));

            var sent = (ResponseGiftSend)Send(a, b, 1);
            Assert.Equal(ResultType.OK, sent.Result);
            Assert.Equal(1, sent.GiftSendCountOnToday);
            Assert.Equal(held - 1, a.GetItemCount(Wheat));
            var gift = server.Users.Gifts(b.UserId).Single().Value;
            Assert.Equal(a.UserId, gift.Uid);
            Assert.False(gift.IsReceived);

            a.GiftSendCountOnToday = 3;
            Assert.Equal(ResultType.ExceedCountLimit, Send(a, b, 1).Result);
        }

        [Fact]
        public void AGiftIsReceivedOnceAndReachesTheReceiverOnceByPolling()
        {
            var a = NewUser("a");
            var b = NewUser("b");
            Send(a, b, 1);
            Assert.Single(GiftRules.New(server.Users, b));
            Assert.Empty(GiftRules.New(server.Users, b));

            long id = server.Users.Gifts(b.UserId).Single().Key;
            int held = b.GetItemCount(Wheat);
            var accepted = (ResponseGiftBoxList)Answer(RequestType.GiftBox_Accept, b, c => new GiftBoxAcceptAction(c, id));
            Assert.Equal(ResultType.OK, accepted.Result);
            Assert.Equal(1, accepted.EarnItem[Wheat]);
            Assert.Equal(held + 1, b.GetItemCount(Wheat));
            Assert.Equal(ResultType.AlreadyCompleted, Answer(RequestType.GiftBox_Accept, b, c => new GiftBoxAcceptAction(c, id)).Result);
            Assert.Equal(ResultType.NotExistsData, Answer(RequestType.GiftBox_Accept, b, c => new GiftBoxAcceptAction(c, id + 1)).Result);
            Assert.Equal(ResultType.NotEnoughItem, Answer(RequestType.GiftBox_AcceptAll, b, c => new GiftBoxAcceptAllAction(c)).Result);
        }

        [Fact]
        public void GiftCoinsBuyABoxOfTheTableWithinTheDaysLimitAndHelpedOwnersSendLetters()
        {
            var a = NewUser("a");
            var b = NewUser("b");
            Assert.Equal(ResultType.NotEnoughCoin, Answer(RequestType.GiftBoxBuy, a, c => new GiftBoxBuyAction(c)).Result);
            a.Info.GiftCoin = 2500;
            var bought = (ResponseGiftContent)Answer(RequestType.GiftBoxBuy, a, c => new GiftBoxBuyAction(c));
            Assert.Equal(ResultType.OK, bought.Result);
            Assert.Equal(500, bought.GiftCoin);
            Assert.Contains(bought.GiftBoxContent.Single().DataId, new[] { "20100001", "10100000" });
            Assert.Same(bought.GiftBoxContent, a.GiftBoxItem);
            a.GiftBoxExchangeMaxCountPerDay = 3;
            a.Info.GiftCoin = 2500;
            Assert.Equal(ResultType.ExceedCountLimit, Answer(RequestType.GiftBoxBuy, a, c => new GiftBoxBuyAction(c)).Result);

            server.Users.HelpRequests(b.UserId).Add(new UserHelpRequestInfo { HelpRequestType = HelpRequestType.NpcQuest, HelpParamValue = "1:0:0", UserId = a.UserId });
            var letters = (ResponseGiftCoinLetterList)Answer(RequestType.GiftLetter_Fetch, a, c => new GiftCoinLetterFetchAction(c));
            Assert.Equal(new[] { b.UserId }, letters.UserInfoList.Keys);
        }

        [Fact]
        public void FollowingStopsAtTheMaximumAndVisitorsAndHelpersAreListedAsVisitedUsers()
        {
            var a = NewUser("a");
            var b = NewUser("b");
            Assert.Equal(ResultType.NotExistsUser, Answer(RequestType.Friend_Follow, a, c => new FriendFollowAction(c, a.UserId)).Result);
            Assert.Equal(ResultType.OK, Answer(RequestType.Friend_Follow, a, c => new FriendFollowAction(c, b.UserId)).Result);
            Assert.Equal(1, b.FollowerCount);
            for (int i = 0; i < 9; i++)
                server.Users.Follows(a.UserId).Add("other" + i);
            Assert.Equal(ResultType.FollowCountMax, Answer(RequestType.Friend_Follow, a, c => new FriendFollowAction(c, NewUser("c").UserId)).Result);

            Answer(RequestType.FetchFriend, a, c => new FetchFriendAction(c, b.UserId));
            server.Users.HelpRequests(b.UserId).Add(new UserHelpRequestInfo { HelpRequestType = HelpRequestType.NpcQuest, HelpParamValue = "1:0:0", UserId = a.UserId });
            var visited = (ResponseVisitedUserList)Answer(RequestType.Friend_FetchVisitedUser, b, c => new FriendFetchVisitedUserAction(c));
            Assert.Equal(a.UserId, visited.HappySecondsList.Single().UserId);
            Assert.Equal(a.UserId, visited.HelpList.Single().UserId);
        }
    }
}
