// Stand-in for the game server: its answers to the market actions that only the server decides.
// A market slot offers a random item the user has unlocked and can store, for game money at the
// item's own price; a refresh before its time costs the cash the client's MarketUI shows for the
// time left, and extra slots cost cash from the MarketSlotPriceList setting.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class MarketRules
    {
        /// <summary>Slots every market has, before the paid ones.</summary>
        const int BaseSlotCount = 6;
        static readonly Random random = new Random();

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Market_Refresh] = Refresh;
            rules[RequestType.Market_BuySlot] = BuySlot;
        }

        static ResponseBase Refresh(Call call)
        {
            var user = call.User;
            var response = new ResponseMarketList();
            long now = Timer.GetTimestamp();
            long remains = user.MarketRefreshedTime + SettingData.GetSettingValueAsInteger("MarketRefreshTime", 14400) - now;
            if (remains > 0)
            {
                int cash = Calculator.TimeToCashValue((int)remains, true, SettingData.GetSettingValueAsFloat("MarketRefreshFactor", 1));
                if (!CashHelper.GetHelper().SpendCash(call.Context, cash, CashHelper.CashSpendType.MARKET_REFRESH))
                    return ResultType.NotEnoughCash;
                response.SetSpendCurrency("10200000", cash);
                response.SetEventSpendCurrency("10200000", cash);
            }

            int paid = user.Market.Count(m => m.IsPaid);
            user.Market = Enumerable.Range(0, BaseSlotCount + paid).Select(i => NewSlot(user, i >= BaseSlotCount)).ToList();
            user.MarketRefreshedTime = now;
            response.Result = ResultType.OK;
            response.MarketList = user.Market;
            response.MarketRefreshedTime = now;
            return response;
        }

        static ResponseBase BuySlot(Call call)
        {
            var user = call.User;
            string[] prices = (SettingData.GetSettingValue("MarketSlotPriceList", null) ?? string.Empty).Replace(" ", string.Empty).Split(',');
            int paid = user.Market.Count(m => m.IsPaid);
            int price;
            if (paid >= prices.Length || !int.TryParse(prices[paid], out price))
                return ResultType.NotEnoughSlotCapacity;
            if (!CashHelper.GetHelper().SpendCash(call.Context, price, CashHelper.CashSpendType.MARKET_BUY_SLOT))
                return ResultType.NotEnoughCash;

            var slot = NewSlot(user, true);
            user.Market.Add(slot);
            var response = new ResponseMarket { Result = ResultType.OK, MarketSlot = slot };
            response.SetSpendCurrency("10200000", price);
            response.SetEventSpendCurrency("10200000", price);
            return response;
        }

        static MarketModel NewSlot(UserSchema user, bool paid)
        {
            var items = ConstData.Instance.Item.Values
                .Where(i => i.IsEnable != 0 && i.UnlockLevel <= (int)user.Info.Level && user.FindWarehouse(i.Id) != null)
                .ToList();
            var slot = new MarketModel { IsPaid = paid };
            if (items.Count == 0)
                return slot;
            var item = items[random.Next(items.Count)];
            int count = random.Next(1, 4);
            slot.Data = new DataInfo { ObjectType = ObjectType.Item, DataId = item.Id, Count = count };
            slot.Price = item.GameMoneyDefault * count;
            return slot;
        }
    }
}
