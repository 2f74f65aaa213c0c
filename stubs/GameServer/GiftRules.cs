// Stand-in for the game server: gifts between users. A gift sent from a visited farm leaves the
// sender's storage (an item) or stored decorations (a deco) and lands in the receiver's gift box,
// which the server keeps (UserStore.Gifts); the receiver gets it with its login (FirstSync) or a
// later polling, and accepting it puts it in the receiver's storage. Gift coins buy a box of the
// GiftBoxData table, and the owners a user helped send it letters with their coins.
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction.GiftBox;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class GiftRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.GiftBox_Send] = Send;
            rules[RequestType.GiftBox_Accept] = Accept;
            rules[RequestType.GiftBox_AcceptAll] = AcceptAll;
            rules[RequestType.GiftBoxBuy] = Buy;
            rules[RequestType.GiftLetter_Fetch] = Letters;
        }

        static ResponseBase Send(Call call)
        {
            var action = (GiftBoxSendAction)call.Action;
            var user = call.User;
            var target = call.Server.Users.FindUser(action.TargetUserId ?? string.Empty);
            if (target == null || target == user)
                return ResultType.NotExistsUser;
            var data = action.GiftInfo == null ? null : action.GiftInfo.GiftData;
            if (data == null || data.Count <= 0)
                return ResultType.Invalid;
            if (user.GiftSendCountOnToday >= SettingData.GetSettingValueAsInteger("GiftSendMaxCountPerDay", 0))
                return ResultType.ExceedCountLimit;

            var response = new ResponseGiftSend();
            if (data.ObjectType == ObjectType.Item)
            {
                if (!user.SpendItem(data.DataId, data.Count))
                    return ResultType.NotEnoughItem;
                response.SetSpendItem(data.DataId, data.Count);
            }
            else if (data.ObjectType == ObjectType.Facility)
            {
                if (!user.CheckSpendDeco(data.DataId, data.Count))
                    return ResultType.NotEnoughItem;
                user.SpendDeco(data.DataId, data.Count);
            }
            else
            {
                return ResultType.Invalid;
            }

            var box = call.Server.Users.Gifts(target.UserId);
            box[box.Count == 0 ? 1 : box.Keys.Max() + 1] = new GiftInfo
            {
                Uid = user.UserId,
                Name = user.Info.Name,
                Message = action.GiftInfo.Message,
                CreatedAt = Timer.GetTimestamp(),
                GiftType = GiftType.User,
                GiftData = data,
                UserInfo = new UserPartInfo(user, true),
            };
            user.GiftSendCountOnToday++;
            response.GiftSendCountOnToday = user.GiftSendCountOnToday;
            response.Result = ResultType.OK;
            return response;
        }

        static ResponseBase Accept(Call call)
        {
            long id = ((GiftBoxAcceptAction)call.Action).GiftId;
            GiftInfo gift;
            if (!call.Server.Users.Gifts(call.User.UserId).TryGetValue(id, out gift))
                return ResultType.NotExistsData;
            if (gift.IsReceived)
                return ResultType.AlreadyCompleted;
            var response = new ResponseGiftBoxList { UpdateGiftBox = new Dictionary<long, GiftInfo>() };
            Receive(call, id, gift, response);
            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>Every gift not yet received; none left is NotEnoughItem, as GiftBoxUI reads it.</summary>
        static ResponseBase AcceptAll(Call call)
        {
            var open = call.Server.Users.Gifts(call.User.UserId).Where(g => !g.Value.IsReceived).ToList();
            if (open.Count == 0)
                return ResultType.NotEnoughItem;
            var response = new ResponseGiftBoxList { UpdateGiftBox = new Dictionary<long, GiftInfo>() };
            foreach (var gift in open)
                Receive(call, gift.Key, gift.Value, response);
            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// A box bought with gift coins, its content drawn from GiftBoxData by weight; the pelican
        /// brings it (GiftBoxItem), and GiftBoxGetItemAction takes it in.
        /// </summary>
        static ResponseBase Buy(Call call)
        {
            var user = call.User;
            if (user.GiftBoxExchangeMaxCountPerDay >= SettingData.GetSettingValueAsInteger("GiftBoxExchangeMaxCountPerDay", 0))
                return ResultType.ExceedCountLimit;
            int price = SettingData.GetSettingValueAsInteger("GiftBoxExchangeRequiredCoin", 2000);
            if (user.Info.GiftCoin < price)
                return ResultType.NotEnoughCoin;
            var boxes = ConstData.Instance.GiftBox.Values.ToList();
            int roll = new System.Random().Next(boxes.Sum(b => b.Weight));
            var drawn = boxes.First(b => (roll -= b.Weight) < 0);
            user.Info.GiftCoin -= price;
            user.GiftBoxExchangeMaxCountPerDay++;
            user.GiftBoxItem = new List<DataInfo> { new DataInfo { ObjectType = drawn.RewardType, DataId = drawn.RewardId, Count = drawn.RewardCount } };
            return new ResponseGiftContent { Result = ResultType.OK, GiftCoin = user.Info.GiftCoin, GiftBoxExchangeMaxCountPerDay = user.GiftBoxExchangeMaxCountPerDay, GiftBoxContent = user.GiftBoxItem };
        }

        /// <summary>The letters that came with gift coins: the users whose requests this user helped.</summary>
        static ResponseBase Letters(Call call)
        {
            var users = call.Server.Users;
            return new ResponseGiftCoinLetterList
            {
                Result = ResultType.OK,
                UserInfoList = users.All.Where(u => users.HelpRequests(u.UserId).Any(r => r.UserId == call.User.UserId))
                    .ToDictionary(u => u.UserId, u => new UserPartInfo(u, true)),
            };
        }

        /// <summary>What the gift holds goes to the user as a reward does (a deco is stored here, the client stores its own copy).</summary>
        static void Receive(Call call, long id, GiftInfo gift, ResponseGiftBoxList response)
        {
            var given = EventRules.Give(call, response, gift.GiftData);
            if (gift.GiftData.ObjectType == ObjectType.Various)
                (response.RandomBoxData = response.RandomBoxData ?? new Dictionary<long, DataInfo>())[id] = given;
            gift.IsReceived = true;
            response.UpdateGiftBox[id] = gift;
        }

        /// <summary>The gifts that came since the user last heard of its gift box; that is now all of them.</summary>
        public static Dictionary<long, GiftInfo> New(UserStore users, UserSchema user)
        {
            var box = users.Gifts(user.UserId);
            var news = box.Where(g => g.Key > user.GiftBoxListMaxId).ToDictionary(g => g.Key, g => g.Value);
            if (box.Count > 0)
                user.GiftBoxListMaxId = box.Keys.Max();
            return news;
        }

        /// <summary>The whole gift box, as login hands it over; what it holds counts as heard of.</summary>
        public static Dictionary<long, GiftInfo> All(UserStore users, UserSchema user)
        {
            New(users, user);
            return users.Gifts(user.UserId);
        }
    }
}
