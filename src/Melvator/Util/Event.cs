/*
 * Works out the phase of harvest and cowork events from the schedule tables in EventConstData and
 * computes event points for harvested items. GetLatestHarvestState picks the schedule on display
 * and fills in its number and phase. GetEP takes that event number and prices each item, adding a
 * submission-count bonus from GetBonusRate and a decoration bonus from GetBoostDecoRate on top.
 * The other helpers tell whether a facility or decoration belongs to an event, and
 * GetLatestCoworkState repeats the harvest schedule walk for cowork events.
 */
using System;
using System.Collections.Generic;

using Melvator;
using Melvator.Context;
using Melvator.Data;

using Melvator.Response;
using Melvator.Struct;

namespace Melvator.Util
{
    public static class Event
    {
        public static bool IsEventFacility(string facilityId, HarvestSettingData data)
        {
            // Only the first three facility slots of the setting, indexes 0 to 2, are checked.
            for (int i = 0; i < 3; i++)
            {
                if (data.FacilityId(i).Equals(facilityId))
                {
                    return true; 
                }
            }
            return false;
        }
        /// <summary>
        /// Walks the harvest schedules in table order and returns the first one whose window, from
        /// teaser start up to result end, contains now; eventHarvest is written only in that case.
        /// latestEventNumber starts at 0 and is overwritten by each schedule whose result period
        /// has already ended. So when no event is current, it holds the last finished schedule met
        /// in iteration order and the method returns null.
        /// </summary>
        public static HarvestSettingData GetLatestHarvestState(BaseSessionContext context, long now, ref EventInfo eventHarvest, ref int latestEventNumber)
        {
            latestEventNumber = 0;
            var schedules = EventConstData.Instance.HarvestSetting;
            foreach (var schedule in schedules)
            {
                var teaserStartTime = Timer.ParseQltDateString(schedule.Value.TeaserStartDate);
                var startTime = Timer.ParseQltDateString(schedule.Value.StartDate);
                var endTime = Timer.ParseQltDateString(schedule.Value.EndDate);
                var resultEndTime = Timer.ParseQltDateString(schedule.Value.ResultEndDate);

                // 表示対象イベント
                if (teaserStartTime <= now && now < resultEndTime)
                {
                    // Schedule keys are parsed as the event number, and int.Parse throws on a
                    // non-numeric key.
                    eventHarvest.Number = int.Parse(schedule.Key);
                    latestEventNumber = eventHarvest.Number;

                    // The phases split the window at start and end: with teaser 100, start 200,
                    // end 300 and result end 400, now 150 gives Teaser, 250 gives Main and 350
                    // gives Result.
                    if (teaserStartTime <= now && now < startTime)
                    {
                        eventHarvest.State = EventState.Teaser;
                    }
                    else if (startTime <= now && now < endTime)
                    {
                        eventHarvest.State = EventState.Main;
                    }
                    else if (endTime <= now && now < resultEndTime)
                    {
                        eventHarvest.State = EventState.Result;
                    }
                    else
                    {
                        eventHarvest.State = EventState.None;
                    }

                    return schedule.Value;
                }
                else if (now >= resultEndTime)
                {
                    latestEventNumber = int.Parse(schedule.Key);
                }
            }
            return null;
        }
        /// <summary>
        /// Prices each submitted item in event points. Both out bonuses are null when no tier
        /// applies; otherwise their EPBonus fields collect the bonus points summed over all items.
        /// </summary>
        public static List<EPInfo> GetEP(BaseSessionContext context, List<DataInfo> items, int eventNumber, out BonusInfo submitInfo, out BonusInfo boostDecoInfo)
        {
            var list = new List<EPInfo>();
            var data = EventConstData.Instance.HarvestSetting[eventNumber];
            var epA = data.EPBaseA;
            var epN = data.EPBaseN;
            var epB = data.EPBaseB;

            var allCount = 0;
            // The bonus tier depends on the total count of all items together, not on each item's
            // count.
            for (int i = 0; i < items.Count; i++)
            {
                allCount += items[i].Count;
            }

            submitInfo = GetBonusRate(allCount);

            // Rates are stored as percentages, so 150 becomes 1.5 and the part above 1 is the
            // bonus share. The 0 used for a missing bonus is never applied, because the null
            // checks below skip it.
            var submitRate = submitInfo != null ? (float)Math.Round(submitInfo.EPRate / 100f, 2) : 0f;
            boostDecoInfo = GetBoostDecoRate(context, eventNumber);
            var boostDecoRate = boostDecoInfo != null ? (float)Math.Round(boostDecoInfo.EPRate / 100f, 2) : 0f;
            foreach (var item in items)
            {
                var itemData = ConstData.Instance.Item.Find(x => x.Id.Equals(item.DataId));
                // Base points grow as a power of the item's Cash: with EPBaseA 2, EPBaseN 1,
                // EPBaseB 10 and Cash 5, baseEP is 2 * 5 + 10 = 20. Production level 2 makes it 20
                // * 1.2 = 24 per item, truncated to int.
                var baseEP = epA * (float)Math.Pow((float)itemData.Cash, epN) + epB;
                int addEP = (int)(baseEP * GetProductionLevelRate(itemData));
                var ep = new EPInfo
                {
                    DataId = item.DataId,
                    Count = item.Count,
                    EPBasic = addEP * item.Count,
                };

                if (submitInfo != null)
                {
                    // Continuing the example with 3 items, EPBasic is 72, and a submit rate of 150
                    // adds (int)(72 * 0.5) = 36.
                    ep.EPSubmit = (int)(ep.EPBasic * (submitRate - 1f));
                    submitInfo.EPBonus += ep.EPSubmit;
                }
                if (boostDecoInfo != null)
                {
                    // The decoration bonus applies to basic plus submit points, so a rate of 120
                    // adds 108 * 0.2 truncated to 21. EPSubmit stays at its default when there is
                    // no submit bonus.
                    ep.EPBoostDeco = (int)((ep.EPBasic + ep.EPSubmit) * (boostDecoRate - 1f));
                    boostDecoInfo.EPBonus += ep.EPBoostDeco;
                }

                list.Add(ep);
            }

            return list;
        }
        /// <summary>
        /// Chooses the highest EPRate among the count tiers whose Count the submitted total
        /// reaches: tiers 10 at 110 and 50 at 130 give 110 for 30 items and 130 for 60. Returns
        /// null when no tier with a positive rate is reached.
        /// </summary>
        private static BonusInfo GetBonusRate(int submitCount)
        {
            var info = new BonusInfo();
            foreach (var rate in EventConstData.Instance.HarvestCountBonus)
            {
                if (submitCount >= rate.Value.Count && rate.Value.EPRate > info.EPRate)
                {
                    info.Count = rate.Value.Count;
                    info.EPRate = rate.Value.EPRate;
                }
            }
            if (info.EPRate <= 0)
            {
                return null;
            }

            return info;
        }
        /// <summary>
        /// Finds the best decoration bonus for the event among entries whose StartDate to EndDate
        /// range contains now, inclusive at both ends. A gacha entry uses its first rate when
        /// context.User.AreInstalled accepts the data ids of that gacha's items. Any other entry
        /// compares the installed count of its DecoId against each Count tier. The single highest
        /// rate across all entries wins, and null is returned when none is positive.
        /// </summary>
        private static BonusInfo GetBoostDecoRate(BaseSessionContext context, int eventNumber)
        {
            var info = new BonusInfo();
            var data = EventConstData.Instance.HarvestBoostDeco.FindAll(x => x.EventId == eventNumber);
            var now = Timer.GetTimestamp();
            foreach (var d in data)
            {
                var start = Timer.ParseQltDateString(d.StartDate);
                var end = Timer.ParseQltDateString(d.EndDate);
                if (now >= start && now <= end)
                {
                    if (d.GachaId > 0)
                    {
                        if (d.EPRate == null || d.EPRate.Count <= 0)
                        {
                            continue;
                        }
                        var gachaItems = ConstData.Instance.GachaItem.FindAll(x => x.GachaId.Equals(d.GachaId.ToString()));
                        if (gachaItems == null || gachaItems.Count <= 0)
                        {
                            continue;
                        }
                        var dataIdList = new List<string>();
                        for (int i = 0; i < gachaItems.Count; i++)
                        {
                            dataIdList.Add(gachaItems[i].DataId);
                        }
                        if (context.User.AreInstalled(dataIdList))
                        {
                            if (d.EPRate[0] > info.EPRate)
                            {
                                // A gacha-based bonus clears DecoId so that the result is
                                // identified by its GachaId.
                                info.DecoId = string.Empty;
                                info.GachaId = d.GachaId;
                                info.EPRate = d.EPRate[0];
                            }
                        }
                    }
                    else
                    {
                        var installedCount = context.User.HowManyInstalled(d.DecoId);
                        for (int i = 0; i < d.Count.Count; i++)
                        {
                            // Each tier is checked on its own, so the highest rate among the
                            // reached tiers is kept: counts 1 and 3 at rates 110 and 125, with 2
                            // installed, give 110.
                            if (installedCount >= d.Count[i] && d.EPRate[i] > info.EPRate)
                            {
                                info.DecoId = d.DecoId;
                                info.EPRate = d.EPRate[i];
                                info.Count = d.Count[i];
                            }
                        }
                    }
                }
            }
            if (info.EPRate <= 0)
            {
                return null;
            }

            return info;
        }
        private static float GetProductionLevelRate(ItemData itemData)
        {
            // Each production level adds ten percent: level 3 gives 130, returned as 1.3.
            var percent = 100 + 10 * itemData.ProductionLevel;
            return (float)Math.Round(((float)(percent) / 100f), 2);
        }

        private static bool IsDuplicated(string decoId, ref List<BoostDecoMinimal> res)
        {
            for (int i = 0; i < res.Count; i++)
            {
                if (decoId.Equals(res[i].DecoId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tells whether dataId is a boost decoration of the given event whose date range,
        /// inclusive at both ends, contains the current UTC time. Entries missing either date are
        /// skipped.
        /// </summary>
        public static bool IsBoostDeco(string dataId, int eventNumber)
        {
            if (string.IsNullOrEmpty(dataId)) { return false; }

            var now = Timer.UtcNow();
            foreach (var def in EventConstData.Instance.HarvestBoostDeco)
            {
                if (eventNumber != def.Value.EventId) { continue; }
                if (def.Value.StartDate == null || def.Value.EndDate == null) { continue; }

                var start = DateTime.Parse(def.Value.StartDate);
                var end = DateTime.Parse(def.Value.EndDate);
                if (now < start || now > end) { continue; }

                if (dataId.Equals(def.Value.DecoId))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsEventDeco(EventInfo eventInfo, string decoDataId)
        {
            if (eventInfo == null) { return false; }
            // A decoration can count only during the Main phase, and unlike IsBoostDeco, the
            // entries' own date ranges are not checked here.
            if (eventInfo.State != EventState.Main) { return false; }

            var boostDecoList = EventConstData.Instance.HarvestBoostDeco.FindAll(x => x.EventId == eventInfo.Number);
            if (boostDecoList == null || boostDecoList.Count <= 0) { return false; }

            for (int i = 0; i < boostDecoList.Count; i++)
            {
                if (decoDataId.Equals(boostDecoList[i].DecoId))
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Runs the same schedule walk as GetLatestHarvestState on the cowork table. The first
        /// schedule showing now fills eventInfo and is returned; otherwise latestEventNumber holds
        /// the last finished schedule in table order, or 0.
        /// </summary>
        public static CoworkSettingData GetLatestCoworkState(BaseSessionContext context, long now, ref EventInfo eventInfo, ref int latestEventNumber)
        {
            latestEventNumber = 0;
            var schedules = EventConstData.Instance.CoworkSetting;
            foreach (var schedule in schedules)
            {
                var teaserStartTime = Timer.ParseQltDateString(schedule.Value.TeaserStartDate);
                var startTime = Timer.ParseQltDateString(schedule.Value.StartDate);
                var endTime = Timer.ParseQltDateString(schedule.Value.EndDate);
                var resultEndTime = Timer.ParseQltDateString(schedule.Value.ResultEndDate);

                // 表示対象イベント
                if (teaserStartTime <= now && now < resultEndTime)
                {
                    eventInfo.Number = int.Parse(schedule.Key);
                    latestEventNumber = eventInfo.Number;

                    if (teaserStartTime <= now && now < startTime)
                    {
                        eventInfo.State = EventState.Teaser;
                    }
                    else if (startTime <= now && now < endTime)
                    {
                        eventInfo.State = EventState.Main;
                    }
                    else if (endTime <= now && now < resultEndTime)
                    {
                        eventInfo.State = EventState.Result;
                    }
                    else
                    {
                        eventInfo.State = EventState.None;
                    }

                    return schedule.Value;
                }
                else if (now >= resultEndTime)
                {
                    latestEventNumber = int.Parse(schedule.Key);
                }
            }
            return null;
        }
    }
}
