/*
 * Per-facility state kept on the user and serialized with Newtonsoft.Json. Most fields are omitted
 * from JSON while they equal their DefaultValue and are filled with it when missing. Level 0 means
 * not yet built or under repair, and Activate sets it to 1; for fruit trees Level is compared with
 * the length of the config's IntParams. Producing is a queue of item ids. Fields, livestock and
 * fruit trees time its head from ProducingAt, while factories time each entry from the matching
 * ProducingFactoryAt timestamp. Every state method compares elapsed seconds from Timer with
 * production times taken from ConstData.
 */
using System;
using System.Collections.Generic;
using ComponentModel = System.ComponentModel;
using Newtonsoft.Json;
using Melvator;
using Melvator.Data;
using Melvator.Util;
using Melvator.Struct;

namespace Melvator.Model {
    public class FacilityModel {
        public FacilityModel() {
            Producing = new List<string>();
            Livestocks = new List<string>();
            ProducingFactoryAt = new List<Int64>();
            PrefabIdx = 0;
            // Passing false skips the -1 guard in SetColRow, so a new model starts at column and
            // row -1.
            SetColRow(-1, -1, false);
        }

        public string DataId { get; set; }

        /// <summary>
        /// IgnoreAndPopulate leaves the value out of JSON when it equals the DefaultValue, and
        /// restores that default when the key is missing.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((Int64)0)]
        public Int64 CreateAt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((Int64)0)]
        public Int64 DeletedAt { get; set; }

        [ComponentModel.DefaultValue((int)0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int Level { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((int)0)]
        public int Exp { get; set; }

        /// <summary>
        /// The private setter means the position changes only through SetColRow.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((int)0)]
        public int Row { get; private set; }

        [ComponentModel.DefaultValue((int)0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int Col { get; private set; }

        [ComponentModel.DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public bool Rotate { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue(false)]
        public bool IsStored { get; set; }

        [ComponentModel.DefaultValue((int)0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int PrefabIdx { get; set; }

        public List<string> Producing { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((Int64)0)]
        public Int64 ProducingAt { get; set; }

        public List<Int64> ProducingFactoryAt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue((int)0)]
        public int SlotCount { get; set; }

        [ComponentModel.DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int DisposableSlotCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue(null)]
        public string Cage {
            get; set;
        }

        [ComponentModel.DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public List<string> Livestocks { get; set; }

        [ComponentModel.DefaultValue((int)0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int HelpReceived { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue(null)]
        public string HelperUid { get; set; }

        [ComponentModel.DefaultValue((int)0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TimeReducePercent { get; set; }

        [ComponentModel.DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string TimeReduceDecoObjectId { get; set; }

        [ComponentModel.DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string TimeReduceFacilityObjectId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [ComponentModel.DefaultValue(null)]
        public FacilityUpgradeInfo UpgradeInfo { get; set; }

        /// <summary>
        /// With the default isNotInit = true, a call where either coordinate is -1 changes nothing:
        /// SetColRow(-1, 5) keeps the old Col and Row.
        /// </summary>
        public void SetColRow(int col, int row, bool isNotInit = true) {
            if (isNotInit == false || (col != -1 && row != -1)) {
                Col = col;
                Row = row;
            }
        }

        /// <summary>
        /// Returns the first n queued item ids, where n is the finished count. When nothing is
        /// queued or finished it returns null, not an empty list.
        /// </summary>
        public List<string> GetCompletedItems(Schema.UserSchema user) {
            int nProducingCount = Producing.Count;
            int nCompletedCount = GetCompletedCount(user);
            if (nProducingCount == 0 || nCompletedCount == 0) {
                return null;
            }

            List<string> list = new List<string>();
            for (int i = 0; i < nCompletedCount; ++i) {
                list.Add(Producing[i]);
            }
            return list;
        }

        public int GetCompletedCount(Schema.UserSchema user) {
            int remain = 0;
            return GetCompletedCount(user, out remain);
        }

        /// <summary>
        /// Walks the queue in order and adds up production times since the entry's start timestamp.
        /// It stops at the first unfinished item and sets remain to that item's remaining seconds,
        /// or leaves it 0 when every item is done. With timestamps [100, 100], 60 s per item and
        /// now 200, 100 s have elapsed: item 0 needs 60 and is done, item 1 needs 120, so it
        /// returns 1 with remain 20.
        /// </summary>
        public int GetCompletedCount(Schema.UserSchema user, out int remain) {
            remain = 0;
            Int64 now = Timer.GetTimestamp();
            int nCompletedCount = 0;

            int productionTimeSum = 0;
            // 완료된 아이템 체크
            for (int i = 0; i < Producing.Count; ++i) {
                string itemDataId = Producing[i];
                Int64 producingFactory = 0;
                if (ProducingFactoryAt.Count > i) {
                    producingFactory = ProducingFactoryAt[i];

                    // A timestamp later than the previous one starts a new group, so the running
                    // sum restarts there instead of stacking onto earlier items.
                    if(i > 0 && ProducingFactoryAt[i] > ProducingFactoryAt[i-1]) {
                        productionTimeSum = 0;
                    }
                }
                productionTimeSum += CalcProductionTime(user, itemDataId);
                // When an item has no timestamp, producingFactory stays 0 and the elapsed time is
                // the full current timestamp.
                int elapsedTime = (int)(now - producingFactory);
                if (productionTimeSum > elapsedTime) {
                    remain = productionTimeSum - elapsedTime;
                    break;
                }
                ++nCompletedCount;
            }
            return nCompletedCount;
    }

    /// <summary>
    /// Returns the item's base production time minus a percentage. That percentage is the
    /// facility's own TimeReducePercent plus the linked landmark's Reduce plus the ReduceTime
    /// upgrade effect. An unknown item takes 0 seconds.
    /// </summary>
    public int CalcProductionTime(Schema.UserSchema user, string itemId)
    {
        ItemData itemData;
        if(!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
        {
            return 0;
        }
        int reducePercent = 0;
        reducePercent += TimeReducePercent;
        LandmarkData lmData;
        if (user != null && user.TryGetLandmarkData(TimeReduceDecoObjectId, out lmData))
        {
            reducePercent += lmData.Reduce;
        }
        if(UpgradeInfo != null)
        {
            reducePercent += UpgradeInfo.GetUpgradeEffect(Types.FacilityUpgradeType.ReduceTime);
        }

        // The reduction is rounded up, so the result is rounded down: 100 s at 15% gives 85, and 7
        // s at 15% gives ceil(1.05) = 2, so 5.
        var productionTime = (int)System.Math.Ceiling((float)(itemData.ProductionTime * (0.01f * reducePercent)));
        return itemData.ProductionTime - productionTime;
    }

        /// <summary>
        /// Building is timed from CreateAt, not ProducingAt. With BuildTime 300, CreateAt 1000 and
        /// now 1200, 100 s remain, so the state is InProgress. Unknown config, zero build time and
        /// Level above 0 all count as Idle.
        /// </summary>
        public FacilityState GetBuildState() {
            if (ConstData.Instance.Facility.ContainsKey(DataId) == false) {
                return FacilityState.Idle;
            }

            FacilityData data = ConstData.Instance.Facility[DataId];
            if (data.BuildTime == 0 || Level > 0) {
                return FacilityState.Idle;
            }

            Int64 timeStamp = Timer.GetTimestamp();
            int elapsedTime = (int)(timeStamp - this.CreateAt);
            int remainTime = data.BuildTime - elapsedTime;
            if (remainTime > 0) {
                return FacilityState.InProgress;
            } else {
                if (Level == 0) {
                    return FacilityState.Complete;
                }
            }
            return FacilityState.Idle;
        }

        public void Activate() {
            Level = 1;
        }

        /// <summary>
        /// Only the head of the queue is timed, from ProducingAt. When the remaining time is
        /// exactly 0 the state is Complete, and an unknown item gives Idle.
        /// </summary>
        public FacilityState GetFieldState() {
            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }

            Int64 timeStamp = Timer.GetTimestamp();
            int elapsedTime = (int)(timeStamp - this.ProducingAt);

            ItemData itemData;
            if (ConstData.Instance.Item.TryGetValue(Producing[0], out itemData) == false) {
                return FacilityState.Idle;
            }

            int remainTime = itemData.ProductionTime - elapsedTime;
            if (remainTime > 0) {
                return FacilityState.InProgress;
            }

            return FacilityState.Complete;
        }

        public FacilityState GetFactoryState(Schema.UserSchema user) {
            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }

            // Items queued without any timestamp yet are reported as waiting for the network
            // instead of being timed.
            if (ProducingFactoryAt.Count == 0) {
                return FacilityState.WaitNetwork;
            }

            int completedCount = GetCompletedCount(user);
            // A factory counts as Complete as soon as one queued item is finished, even while
            // later items are still running.
            if (completedCount > 0) {
                return FacilityState.Complete;
            }

            return FacilityState.InProgress;
        }

        public FacilityState GetLivestockState() {
            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }

            Int64 timeStamp = Timer.GetTimestamp();
            int elapsedTime = (int)(timeStamp - this.ProducingAt);

            string itemDataId = Producing[0];
            ItemData itemData;
            // An unknown head item clears the whole queue as a side effect, not just the item
            // itself.
            if (ConstData.Instance.Item.TryGetValue(itemDataId, out itemData) == false) {
                Producing.Clear();
                return FacilityState.Idle;
            }

            int remainTime = itemData.ProductionTime - elapsedTime;
            if (remainTime <= 0) {
                return FacilityState.Complete;
            }

            return FacilityState.InProgress;
        }

        public FacilityState GetFruitTreeState() {
            int maxLevel = GetFruitTreeMaxLevel();
            // A tree whose Level has reached the number of IntParams entries gives no more
            // produce.
            if (maxLevel <= Level) {
                return FacilityState.Disabled;
            }

            if (Producing.Count == 0) {
                return FacilityState.Idle;
            }

            // ProducingAt 0 means the start time has not been set yet, so the tree waits for the
            // network.
            if (ProducingAt == 0) {
                return FacilityState.WaitNetwork;
            }

            Int64 timeStamp = Timer.GetTimestamp();
            int elapsedTime = (int)(timeStamp - this.ProducingAt);

            ItemData itemData;
            if (ConstData.Instance.Item.TryGetValue(Producing[0], out itemData) == false) {
                return FacilityState.Idle;
            }

            int remainTime = itemData.ProductionTime - elapsedTime;
            if (remainTime <= 0) {
                return FacilityState.Complete;
            }

            return FacilityState.InProgress;
        }

        /// <summary>
        /// The maximum level is the count of the config's IntParams. DataId must exist in config,
        /// because it is indexed directly.
        /// </summary>
        public int GetFruitTreeMaxLevel() {
            FacilityData data = ConstData.Instance.Facility[DataId];
            int maxLevel = data.IntParams.Count;
            return maxLevel;
        }
    }
}
