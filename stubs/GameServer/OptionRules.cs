// Stand-in for the game server: its answers to the options' and test menu's requests that only the
// server decides; as a test server, it applies the test menu's cheats. The coupons it knows are data/coupons/coupons.json (code: the rewards it puts in the gift box);
// each user may redeem a code once.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Melvator;
using Melvator.Data;
using Melvator.GameAction.Coupon;
using Melvator.GameAction.Debug;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Newtonsoft.Json;

namespace GameServer
{
    public static class OptionRules
    {
        static readonly ConditionalWeakTable<UserStore, HashSet<string>> redeemed = new ConditionalWeakTable<UserStore, HashSet<string>>();

        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Coupon_Redeem] = CouponRedeem;
            rules[RequestType.Cheat] = Cheat;
        }

        static ResponseBase CouponRedeem(Call call)
        {
            var code = ((CouponRedeemAction)call.Action).Code ?? string.Empty;
            var file = Path.Combine(call.Server.Master.Folder, "coupons", "coupons.json");
            var coupons = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, List<DataInfo>>>(File.ReadAllText(file)) : new Dictionary<string, List<DataInfo>>();
            List<DataInfo> rewards;
            if (!coupons.TryGetValue(code, out rewards))
                return ResultType.CouponInvalid;
            if (!redeemed.GetOrCreateValue(call.Server.Users).Add(call.User.UserId + "/" + code))
                return ResultType.CouponAlreadyUsedByYou;

            var response = new ResponseGiftBoxList { Result = ResultType.OK, UpdateGiftBox = new Dictionary<long, GiftInfo>() };
            foreach (var reward in rewards)
                EventRules.Gift(call, call.User, reward, response.UpdateGiftBox, GiftType.Coupon);
            return response;
        }

        /// <summary>
        /// A test server applies the test menu's cheats to the stored user. The client only plays the earning
        /// afterwards (CheatUI.ProcessCheatCommand), so the answer carries what changed, or the whole user.
        /// Purchases stay unpaid. A cheat whose effect the code doesn't tell is refused.
        /// </summary>
        static ResponseBase Cheat(Call call)
        {
            var user = call.User;
            var response = new ResponseBase(ResultType.OK);
            switch (((CheatAction)call.Action).Type)
            {
                case CheatAction.CheatType.LEVELUP: LevelUp(call, response, 1); break;
                case CheatAction.CheatType.LEVELUP_10: LevelUp(call, response, 10); break;
                case CheatAction.CheatType.RESET_QLTONHOUSE: user.Warehouse[Define.MelvatorHouseId].Storage.Clear(); break;
                case CheatAction.CheatType.RESET_WAREHOUSE: user.Warehouse[Define.StorageId].Storage.Clear(); break;
                case CheatAction.CheatType.Cash_1000:
                    CashHelper.GetHelper().EarnCash(call.Context, 1000, CashHelper.FreeCashEarnType.CHEAT_CASH);
                    response.SetEarnCurrency("10200000", 1000);
                    break;
                case CheatAction.CheatType.GameMoney_10000: Currency(call, response, "10100000", 10000); break;
                case CheatAction.CheatType.MelvatorPoint_100: Currency(call, response, "10700000", 100); break;
                case CheatAction.CheatType.MelvatorPoint2_100: Currency(call, response, "10700010", 100); break;
                case CheatAction.CheatType.MelvatorPoint3_100: Currency(call, response, "10700020", 100); break;
                case CheatAction.CheatType.MelvatorPoint4_100: Currency(call, response, "10700030", 100); break;
                case CheatAction.CheatType.SlotTicket_10: Currency(call, response, "10600000", 10); break;
                case CheatAction.CheatType.GachaTicket_10: Currency(call, response, "10400000", 10); break;
                case CheatAction.CheatType.GiftCoin_1000: Currency(call, response, "10500000", 1000); break;
                case CheatAction.CheatType.AllItem10:
                    foreach (var item in ConstData.Instance.Item.FindAll(x => (int)user.Info.Level >= x.UnlockLevel))
                        EventRules.Give(call, response, new DataInfo { ObjectType = ObjectType.Item, DataId = item.Id, Count = 10 });
                    break;
                case CheatAction.CheatType.ReduceTime_10Min: ReduceTime(call, 10 * 60); break;
                case CheatAction.CheatType.ReduceTime_60Min: ReduceTime(call, 60 * 60); break;
                case CheatAction.CheatType.ReduceTime_24Hour: ReduceTime(call, 24 * 60 * 60); break;
                case CheatAction.CheatType.ClearMainQuest: ClearQuest(call, "Main"); break;
                case CheatAction.CheatType.ClearMain2Quest: ClearQuest(call, "Main2"); break;
                case CheatAction.CheatType.ClearSocialQuest: ClearQuest(call, "Social"); break;
                // The decoration test menu's: each chosen decoration, stored.
                case CheatAction.CheatType.EarnDeco:
                    foreach (var dataId in ((CheatAction)call.Action).DataIds ?? new string[0])
                        user.EarnDeco(dataId, 1);
                    call.Context.FullSync = true;
                    break;
                default: return ResultType.Invalid;
            }
            return response;
        }

        static void Currency(Call call, ResponseBase response, string dataId, int count)
        {
            EventRules.Give(call, response, new DataInfo { ObjectType = ObjectType.Currency, DataId = dataId, Count = count });
        }

        /// <summary>The exp that the next levels need (up to the top one), earned as play earns it; the client earns it too and shows the level up.</summary>
        static void LevelUp(Call call, ResponseBase response, int levels)
        {
            var user = call.User;
            int exp = -(int)user.Info.Exp;
            PlayerData player;
            for (int level = (int)user.Info.Level; level < (int)user.Info.Level + levels && ConstData.Instance.Player.ContainsKey(level + 1) && ConstData.Instance.Player.TryGetValue(level, out player); level++)
                exp += player.Exp;
            if (exp <= 0)
                return;
            response.EventEarnedLevel = user.EarnExp(exp, call.Context, response);
            response.IncrExp = response.EventEarnedExp = exp;
        }

        /// <summary>Production started that much earlier, so it ends that much sooner.</summary>
        static void ReduceTime(Call call, long seconds)
        {
            foreach (var facility in call.User.Facility.Values)
            {
                if (facility.ProducingAt > 0)
                    facility.ProducingAt -= seconds;
                for (int i = 0; facility.ProducingFactoryAt != null && i < facility.ProducingFactoryAt.Count; i++)
                    if (facility.ProducingFactoryAt[i] > 0)
                        facility.ProducingFactoryAt[i] -= seconds;
            }
            call.Context.FullSync = true;
        }

        /// <summary>The quest's missions counted as done; the player then completes it from the quest window.</summary>
        static void ClearQuest(Call call, string type)
        {
            QuestModel quest;
            QuestData data;
            if (call.User.Quests.TryGetValue(type, out quest) && ConstData.Instance.Quest.TryGetValue(quest.Id, out data))
                for (int i = 0; i < data.Missions.Count && i < quest.MissionsCount.Count; i++)
                    quest.MissionsCount[i] = data.Missions[i].Count;
            call.Context.FullSync = true;
        }
    }
}
