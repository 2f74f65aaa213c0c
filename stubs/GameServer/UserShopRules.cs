// Stand-in for the game server: the roadside shop (UserShop_* actions), which only the server
// keeps. A user lists items from storage for game money; another user buys them from the shop on
// a visit, or a neighbour (an NpcRoadsideShopData buyer of that item type) buys a slot listed for
// NpcBuySeconds, as polling reports; the seller then gathers the money. An advertised slot shows
// in the other users' pamphlets (Advertisement_Refresh). The server answers what
// it changed on its copy (items and money spent or earned) so that the client mirrors it.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction.Login;
using Melvator.GameAction.UserShop;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class UserShopRules
    {
        /// <summary>How long a listed slot waits before a neighbour buys it.</summary>
        public const int NpcBuySeconds = 60;
        static readonly Random random = new Random();

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.UserShop_List] = List;
            rules[RequestType.UserShop_Sell] = Sell;
            rules[RequestType.UserShop_Gather] = Gather;
            rules[RequestType.UserShop_Empty] = Empty;
            rules[RequestType.UserShop_Extend] = Extend;
            rules[RequestType.UserShop_Buy] = Buy;
            rules[RequestType.UserShop_ShortenTime] = ShortenTime;
            rules[RequestType.Advertisement_Refresh] = Advertisements;
        }

        static ResponseBase List(Call call)
        {
            var action = (UserShopListAction)call.Action;
            var owner = string.IsNullOrEmpty(action.VisitingUserId) || action.VisitingUserId == call.User.UserId ? call.User : call.Server.Users.FindUser(action.VisitingUserId);
            if (owner == null)
                return ResultType.NotExistsUser;
            return Answer(call, owner, null);
        }

        static ResponseBase Sell(Call call)
        {
            var action = (UserShopSellAction)call.Action;
            var user = call.User;
            var shop = call.Server.Users.Shop(user.UserId);
            ItemData item;
            if (action.Index < 0 || action.Index >= Helper.TotalUserShopSlot(user) || !ConstData.Instance.Item.TryGetValue(action.ItemID ?? string.Empty, out item))
                return ResultType.Invalid;
            if (shop.ContainsKey(action.Index) && !shop[action.Index].IsEmpty)
                return ResultType.NotEmpty;
            if (action.Quantity < 1 || action.Price < action.Quantity * item.GameMoneyMin || action.Price > action.Quantity * item.GameMoneyMax)
                return ResultType.Invalid;
            if (!user.SpendItem(action.ItemID, action.Quantity))
                return ResultType.NotEnoughItem;

            long now = Timer.GetTimestamp();
            var slot = new UserShopModel { ItemID = action.ItemID, Quantity = action.Quantity, Price = action.Price, SlotIndex = action.Index, EntryAt = now };
            int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 300);
            if (action.IsAdvertise && (user.Info.LastAdvertiseAt <= 0 || now - user.Info.LastAdvertiseAt >= adTimeLimit))
            {
                slot.AdvertiseId = now;
                slot.AdvertiseExpiredAt = now + adTimeLimit;
                user.Info.LastAdvertiseAt = now;
            }
            shop[action.Index] = slot;

            var response = Answer(call, user, slot);
            response.SetSpendItem(action.ItemID, action.Quantity);
            return response;
        }

        static ResponseBase Gather(Call call)
        {
            int index = ((UserShopGatherAction)call.Action).Index;
            var user = call.User;
            UserShopModel slot;
            if (!call.Server.Users.Shop(user.UserId).TryGetValue(index, out slot) || !slot.IsSold)
                return ResultType.Invalid;
            int price = slot.Price;
            user.EarnCurrency("10100000", price, "usershop_gather");
            slot.MakeEmpty();

            var response = Answer(call, user, slot);
            response.SetEarnCurrency("10100000", price);
            response.SetEventEarnCurrency("10100000", price);
            return response;
        }

        /// <summary>Takes an unsold listing down; its items do not come back.</summary>
        static ResponseBase Empty(Call call)
        {
            int index = ((UserShopEmptyAction)call.Action).SlotIndex;
            UserShopModel slot;
            if (!call.Server.Users.Shop(call.User.UserId).TryGetValue(index, out slot) || slot.IsEmpty || slot.IsSold)
                return ResultType.Invalid;
            slot.MakeEmpty();
            return Answer(call, call.User, slot);
        }

        /// <summary>One more slot, at the cash price of the next RoadsideShopData row that sells one.</summary>
        static ResponseBase Extend(Call call)
        {
            var user = call.User;
            var prices = ConstData.Instance.RoadsideShop.Values.Where(r => r.Cash > 0).OrderBy(r => int.Parse(r.Id)).Select(r => r.Cash).ToList();
            if (user.UserShopExpand >= prices.Count)
                return ResultType.NotEnoughSlotCapacity;
            int cash = prices[user.UserShopExpand];
            if (!CashHelper.GetHelper().SpendCash(call.Context, cash, CashHelper.CashSpendType.SHOP_EXTEND))
                return ResultType.NotEnoughCash;
            user.UserShopExpand++;

            var response = Answer(call, user, null);
            response.SetSpendCurrency("10200000", cash);
            response.SetEventSpendCurrency("10200000", cash);
            return response;
        }

        static ResponseBase Buy(Call call)
        {
            var action = (UserShopBuyAction)call.Action;
            var user = call.User;
            var owner = call.Server.Users.FindUser(action.FriendUserId ?? string.Empty);
            UserShopModel slot;
            if (owner == null || owner == user)
                return ResultType.NotExistsUser;
            if (!call.Server.Users.Shop(owner.UserId).TryGetValue(action.Index, out slot) || slot.IsEmpty)
                return ResultType.NotExistsModel;
            if (slot.IsSold)
                return ResultType.AlreadyCompleted;
            if (action.SelectedSlot != null && slot.IsChanged(action.SelectedSlot))
                return ResultType.NeedSync;
            string warehouseId;
            if (!user.CheckEarnItem(slot.ItemID, slot.Quantity, out warehouseId))
                return new ResponseUserShopList { Result = ResultType.FullStorage, CapacityFullWarehouseId = warehouseId };
            if (!user.SpendCurrency("10100000", slot.Price, "usershop_buy"))
                return ResultType.NotEnoughGameMoney;
            user.EarnItem(slot.ItemID, slot.Quantity);
            slot.BuyerUserId = user.UserId;
            SeveralRankRules.Count(owner, SeveralRankType.UserShopSell, 1);

            var response = Answer(call, owner, slot);
            response.SetSpendCurrency("10100000", slot.Price);
            response.SetEventSpendCurrency("10100000", slot.Price);
            response.SetEarnItem(slot.ItemID, slot.Quantity);
            return response;
        }

        /// <summary>Buys the wait for the next free advertisement with cash.</summary>
        static ResponseBase ShortenTime(Call call)
        {
            var user = call.User;
            long now = Timer.GetTimestamp();
            int adTimeLimit = SettingData.GetSettingValueAsInteger("RoadSideShopAdvertiseTimeLimit", 300);
            long remains = user.Info.LastAdvertiseAt <= 0 ? 0 : adTimeLimit - (now - user.Info.LastAdvertiseAt);
            int cash = remains > 0 ? Calculator.TimeToCashValue((int)remains) : 0;
            if (!CashHelper.GetHelper().SpendCash(call.Context, cash, CashHelper.CashSpendType.ROADSIDESHOP_ADV_INST_COMP))
                return ResultType.NotEnoughCash;
            user.Info.LastAdvertiseAt = now - adTimeLimit;

            var response = Answer(call, user, null);
            if (cash > 0)
                response.SetSpendCurrency("10200000", cash);
                response.SetEventSpendCurrency("10200000", cash);
            return response;
        }

        /// <summary>
        /// The pamphlet: the other users' advertised slots still for sale, newest first. Refreshing
        /// before its time costs the PamphletRefreshCost setting in cash.
        /// </summary>
        static ResponseBase Advertisements(Call call)
        {
            var response = new ResponseRefreshAdvertisement();
            if (((RefreshAdvertisement)call.Action).IsInstantRefresh)
            {
                int cash = SettingData.GetSettingValueAsInteger("PamphletRefreshCost", 2);
                if (!CashHelper.GetHelper().SpendCash(call.Context, cash, CashHelper.CashSpendType.AD_REFRESH))
                    return ResultType.NotEnoughCash;
                response.SpendCash = cash;
            }

            long now = Timer.GetTimestamp();
            var users = call.Server.Users;
            response.advertisements = users.Shops
                .Where(shop => shop.Key != call.User.UserId)
                .SelectMany(shop => shop.Value.Values.Select(slot => new { Owner = users.FindUser(shop.Key), Slot = slot }))
                .Where(ad => ad.Owner != null && !ad.Slot.IsEmpty && !ad.Slot.IsSold && ad.Slot.AdvertiseId != 0 && ad.Slot.AdvertiseExpiredAt > now)
                .OrderByDescending(ad => ad.Slot.EntryAt)
                .Take(Melvator.Define.DefaultAdvertiseCount)
                .Select(ad => new AdvertiseInfo { UserId = ad.Owner.UserId, Name = ad.Owner.Info.Name, Level = ad.Owner.Info.Level, ProfileUrl = ad.Owner.Info.ProfileUrl, IsProvideUserInfo = true, Slot = ad.Slot.SlotIndex, UserShop = ad.Slot })
                .ToList();
            response.servertime = now;
            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// What polling reports of the user's shop: neighbours buy the slots listed for
        /// NpcBuySeconds whose item type one of them (NpcRoadsideShopData) takes, chosen by weight.
        /// </summary>
        public static Dictionary<int, UserShopModel> Due(Call call)
        {
            var shop = call.Server.Users.Shop(call.User.UserId);
            long now = Timer.GetTimestamp();
            foreach (var slot in shop.Values.Where(s => !s.IsEmpty && !s.IsSold && now - s.EntryAt >= NpcBuySeconds))
            {
                ItemData item;
                if (!ConstData.Instance.Item.TryGetValue(slot.ItemID, out item))
                    continue;
                var buyers = ConstData.Instance.NpcRoadsideShop.Values.Where(n => n.ItemTypes != null && n.ItemTypes.Contains(item.Type) && n.Weight > 0).ToList();
                int pick = random.Next(buyers.Sum(n => n.Weight));
                foreach (var buyer in buyers)
                {
                    pick -= buyer.Weight;
                    if (pick < 0)
                    {
                        slot.BuyerUserId = buyer.Id;
                        SeveralRankRules.Count(call.User, SeveralRankType.UserShopSell, 1);
                        break;
                    }
                }
            }
            return shop;
        }

        /// <summary>The owner's shop as the client draws it: every slot it has, the unlisted ones empty.</summary>
        static ResponseUserShopList Answer(Call call, UserSchema owner, UserShopModel updated)
        {
            var shop = call.Server.Users.Shop(owner.UserId);
            for (int i = 0; i < Helper.TotalUserShopSlot(owner); i++)
                if (!shop.ContainsKey(i))
                    shop[i] = new UserShopModel { SlotIndex = i };
            var buyers = new Dictionary<string, UserPartInfo>();
            foreach (var slot in shop.Values.Where(s => s.IsSold))
            {
                string id = slot.BuyerUserId;
                var buyer = call.Server.Users.FindUser(id);
                FarmNpcData npc;
                // A neighbour goes by the name the texts give its id, as the client names its neighbours.
                if (ConstData.Instance.FarmNpc.TryGetValue(id, out npc))
                    buyers[id] = new UserPartInfo { UserId = id, Name = L.Get(id + ".Name", true), Level = npc.Level, ProfileUrl = npc.ProfileUrl };
                else if (buyer != null)
                    buyers[id] = new UserPartInfo(buyer, false);
            }
            return new ResponseUserShopList
            {
                Result = ResultType.OK,
                UserShopSlotCount = Helper.TotalUserShopSlot(owner),
                UserShop = shop,
                UpdateShopSlot = updated,
                buyingUserInfo = buyers,
                UserShopExpand = owner.UserShopExpand,
                UserShopExpandByFollow = owner.UserShopExpandByFollow,
                UserLastAdvertiseAt = owner.Info.LastAdvertiseAt,
            };
        }
    }
}
