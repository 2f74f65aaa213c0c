// Stand-in for the game server: the gacha draws, which only the server decides. A draw takes the
// gacha's price (its first FirstFree draws free, then cash or a gacha ticket; a many-draw
// CashMany for ManyCount draws), picks a rarity by the gacha's weights (the free ones for a free
// draw, SrareWeightMany/RareWeightMany by position for a many-draw) and then one of that rarity's
// GachaItemData rows by their Weight, and puts Count of that decoration in the user's storage. Each
// draw counts in GachaDecoBuyCount and earns one slot ticket (10600000), as the client shows.
// The whole user goes back with the answer, as the client keeps the stored decorations from it.
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.GameAction.Gacha;
using Melvator.Helper;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace GameServer
{
    public static class GachaRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Gacha_Buy] = Buy;
            rules[RequestType.Gacha_BuyMany] = BuyMany;
        }

        static ResponseBase Buy(Call call)
        {
            var action = (GachaBuyAction)call.Action;
            GachaData data;
            ResultType result = Pay(call, action.GachaId, action.Type, out data);
            if (result != ResultType.OK)
                return result;
            GachaItemData item = Draw(call.User, data, action.Type == GachaBuyType.Free, -1);
            if (item == null)
                return ResultType.NotExistsData;
            call.Context.FullSync = true;
            return new ResponseGachaBuy { Result = ResultType.OK, FacilityId = item.DataId, Count = item.Count };
        }

        static ResponseBase BuyMany(Call call)
        {
            var action = (GachaBuyManyAction)call.Action;
            GachaData data;
            if (action.Type != GachaBuyType.CashMany)
                return ResultType.Invalid;
            ResultType result = Pay(call, action.GachaId, action.Type, out data);
            if (result != ResultType.OK)
                return result;
            var response = new ResponseGachaBuyMany { Result = ResultType.OK, FacilityIds = new List<string>(), Counts = new List<int>() };
            for (int i = 0; i < data.ManyCount; i++)
            {
                GachaItemData item = Draw(call.User, data, false, i);
                if (item == null)
                    return ResultType.NotExistsData;
                response.FacilityIds.Add(item.DataId);
                response.Counts.Add(item.Count);
            }
            call.Context.FullSync = true;
            return response;
        }

        /// <summary>Checks that the gacha is open and takes the price of the draw.</summary>
        static ResultType Pay(Call call, string gachaId, GachaBuyType type, out GachaData data)
        {
            UserSchema user = call.User;
            if (gachaId == null || !ConstData.Instance.Gacha.TryGetValue(gachaId, out data))
            {
                data = null;
                return ResultType.NotExistsData;
            }
            DateTime now = Timer.UtcNow();
            if (!data.IsPermanent && (now < DateTime.Parse(data.OpenDate) || now >= DateTime.Parse(data.CloseDate)))
                return ResultType.InvalidPeriod;

            bool free = data.FirstFree - DrawCount(user, gachaId) > 0;
            switch (type)
            {
                case GachaBuyType.Free:
                    return free ? ResultType.OK : ResultType.Invalid;
                case GachaBuyType.Ticket:
                    if (free) return ResultType.Invalid;
                    if (user.Info.GachaTicket < data.TicketPrice) return ResultType.NotEnoughGachaTicket;
                    user.Info.GachaTicket -= data.TicketPrice;
                    return ResultType.OK;
                case GachaBuyType.Cash:
                case GachaBuyType.CashMany:
                    if (free) return ResultType.Invalid;
                    bool many = type == GachaBuyType.CashMany;
                    if (!CashHelper.GetHelper().SpendCash(call.Context, many ? data.CashMany : data.Cash, many ? CashHelper.CashSpendType.GACHA_BUY_MANY : CashHelper.CashSpendType.GACHA_BUY))
                        return ResultType.NotEnoughCash;
                    return ResultType.OK;
            }
            return ResultType.Invalid;
        }

        static int DrawCount(UserSchema user, string gachaId)
        {
            Dictionary<string, int> bought;
            return user.GachaDecoBuyCount != null && user.GachaDecoBuyCount.TryGetValue(gachaId, out bought) ? bought.Values.Sum() : 0;
        }

        /// <summary>One draw: a rarity by the gacha's weights, then an item of it by the items' weights; the item goes to storage.</summary>
        static GachaItemData Draw(UserSchema user, GachaData data, bool free, int position)
        {
            int srare = free ? data.SrareWeightFree : data.SrareWeight;
            int rare = free ? data.RareWeightFree : data.RareWeight;
            int normal = free ? data.NormalWeightFree : data.NormalWeight;
            if (position >= 0 && data.SrareWeightMany != null && position < data.SrareWeightMany.Count)
                srare = data.SrareWeightMany[position];
            if (position >= 0 && data.RareWeightMany != null && position < data.RareWeightMany.Count)
                rare = data.RareWeightMany[position];

            List<GachaItemData> items = ConstData.Instance.GachaItem.FindAll(x => x.GachaId == data.Id);
            var rarities = new WeightedSelector<RarityType>(user);
            foreach (var weight in new[] { new KeyValuePair<RarityType, int>(RarityType.Srare, srare), new KeyValuePair<RarityType, int>(RarityType.Rare, rare), new KeyValuePair<RarityType, int>(RarityType.Normal, normal) })
                if (weight.Value > 0 && items.Any(x => x.Rarity == weight.Key))
                    rarities.Add(weight.Key, weight.Value);
            if (rarities.GetCount() <= 0)
                return null;
            RarityType rarity = rarities.Select();

            var selector = new WeightedSelector<GachaItemData>(user);
            foreach (GachaItemData item in items.Where(x => x.Rarity == rarity))
                selector.Add(item, item.Weight);
            GachaItemData drawn = selector.Select();

            user.EarnDeco(drawn.DataId, drawn.Count);
            if (user.GachaDecoBuyCount == null)
                user.GachaDecoBuyCount = new Dictionary<string, Dictionary<string, int>>();
            if (!user.GachaDecoBuyCount.ContainsKey(data.Id))
                user.GachaDecoBuyCount[data.Id] = new Dictionary<string, int>();
            Dictionary<string, int> bought = user.GachaDecoBuyCount[data.Id];
            bought[drawn.DataId] = (bought.ContainsKey(drawn.DataId) ? bought[drawn.DataId] : 0) + 1;
            user.EarnCurrency("10600000", 1, "gacha");
            return drawn;
        }
    }
}
