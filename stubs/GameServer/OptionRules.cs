// Stand-in for the game server: its answers to the options' and test menu's requests that only the
// server decides; it takes no cheats. The coupons it knows are data/coupons/coupons.json (code: the rewards it puts in the gift box);
// each user may redeem a code once.
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Melvator.GameAction.Coupon;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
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

        /// <summary>The test menu's cheats are refused, as a live server refuses them: cash and game money come only from play and purchase.</summary>
        static ResponseBase Cheat(Call call)
        {
            return ResultType.Invalid;
        }
    }
}
