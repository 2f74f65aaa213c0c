/*
 * The rules of happy seconds: which event is open, how many seconds a decoration's touch takes off
 * production, what the seconds of the day add up to, and what buying more visits costs.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.Helper
{
    public static class HappySecondsHelper
    {
        /// <summary>
        /// The player's level from which happy seconds open.
        /// </summary>
        public static int UnlockLevel
        {
            get { return SettingData.GetSettingValueAsInteger("HappySecondsUnlockLevel", 5); }
        }

        /// <summary>
        /// The happy seconds event running now, or null when none is.
        /// </summary>
        public static HappySecondsData SelectData()
        {
            if (ConstData.Instance.HappySeconds == null)
            {
                return null;
            }
            long now = Timer.GetTimestamp();
            return ConstData.Instance.HappySeconds.Find(x =>
                !string.IsNullOrEmpty(x.BeginDate) && !string.IsNullOrEmpty(x.EndDate)
                && Timer.ParseQltDateString(x.BeginDate) <= now && now < Timer.ParseQltDateString(x.EndDate));
        }

        /// <summary>
        /// The seconds a touch on the decoration takes off production, by the decoration's rank;
        /// an Ex event uses its own times. 0 while no event runs.
        /// </summary>
        public static int CalcReduceTime(string decoDataId)
        {
            HappySecondsData data = SelectData();
            FacilityData facilityData;
            if (data == null || !ConstData.Instance.Facility.TryGetValue(decoDataId, out facilityData))
            {
                return 0;
            }
            bool ex = data.Type == HappySecondsType.Ex;
            switch (facilityData.Rank)
            {
                case Deco_Rank.SRare:
                    return ex ? data.ExSrareTime : data.SrareTime;
                case Deco_Rank.Rare:
                    return ex ? data.ExRareTime : data.RareTime;
                default:
                    return ex ? data.ExNormalTime : data.NormalTime;
            }
        }

        /// <summary>
        /// The seconds earned and not applied yet.
        /// </summary>
        public static int GetTotalSeconds(Dictionary<long, HappySecondsInfo> happySeconds)
        {
            int total = 0;
            if (happySeconds == null)
            {
                return total;
            }
            foreach (var pair in happySeconds)
            {
                if (pair.Value != null && !pair.Value.Used)
                {
                    total += pair.Value.Seconds;
                }
            }
            return total;
        }

        /// <summary>
        /// Whether one of the happy seconds was had with the friend.
        /// </summary>
        public static bool HasVisited(Dictionary<long, HappySecondsInfo> happySeconds, string friendUserId)
        {
            if (happySeconds == null)
            {
                return false;
            }
            foreach (var pair in happySeconds)
            {
                if (pair.Value != null && pair.Value.FriendUserId == friendUserId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cash that one more visit costs after buyCount of them today; each buy costs a step more.
        /// </summary>
        public static int CountBuyCashPrice(int buyCount)
        {
            int basePrice = SettingData.GetSettingValueAsInteger("HappySecondsBuyCash", 5);
            int step = SettingData.GetSettingValueAsInteger("HappySecondsBuyCashStep", 5);
            return basePrice + step * buyCount;
        }

        /// <summary>
        /// Takes the seconds off everything the farm is producing, and moves the production pushes
        /// forward by as much.
        /// </summary>
        public static void ApplyHappySecondsReduceTime(UserSchema user, int reduceTime)
        {
            if (reduceTime <= 0 || user.Facility == null)
            {
                return;
            }
            foreach (var pair in user.Facility)
            {
                var model = pair.Value;
                if (model.Producing == null || model.Producing.Count == 0)
                {
                    continue;
                }
                model.ProducingAt -= reduceTime;
                if (model.ProducingFactoryAt != null)
                {
                    for (int i = 0; i < model.ProducingFactoryAt.Count; i++)
                    {
                        model.ProducingFactoryAt[i] -= reduceTime;
                    }
                }
            }
            LocalPushNotification.ReduceProductionComplete(reduceTime);
        }
    }
}
