/*
 * Serializable record of a recommendation state: an id, a type, a start time and a table keyed by
 * item id. Newtonsoft attributes keep default values out of the JSON, and the obsolete properties
 * are excluded from it entirely.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Types;

namespace Melvator.Model
{
    public class RecommendModel
    {
        /// <summary>
        /// Deserialization overrides these starting values: with IgnoreAndPopulate, a missing Id or
        /// PurchasedItem becomes null, not an empty string or an empty dictionary.
        /// </summary>
        public RecommendModel()
        {
            this.Id = string.Empty;
            this.Type = RecommendType.None;
            this.StartedAt = 0;
            this.PurchasedItem = new Dictionary<string, long>();
        }

        /// <summary>
        /// Written only when not equal to the declared default; an empty string differs from null,
        /// so the constructor's empty Id is still written.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public string Id
        {
            get;
            set;
        }

        public RecommendType Type
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public long StartedAt
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public Dictionary<string/*RecommendItem.Id*/, long/*購入時刻、もしくは有効化時刻*/> PurchasedItem
        {
            get;
            set;
        }

        /// <summary>
        /// JsonIgnore keeps this and the following obsolete properties out of JSON reading and
        /// writing, and each use of them draws an obsolete warning.
        /// </summary>
        [JsonIgnore]
        [Obsolete("FinishAt -> Removed")]
        public long FinishAt
        {
            get;
            set;
        }

        [Obsolete("LastRecommendLoginCount -> Removed")]
        [JsonIgnore]
        public int LastRecommendLoginCount
        {
            get;
            set;
        }

        [Obsolete("SubscriptionId -> Removed")]
        [JsonIgnore]
        public string SubscriptionId
        {
            get;
            set;
        }

        [Obsolete("SubscriptionStartDay -> Removed")]
        [JsonIgnore]
        public int SubscriptionStartDay
        {
            get;
            set;
        }

        [Obsolete("PurchasedProduct -> Removed")]
        [JsonIgnore]
        public Dictionary<RecommendType, int> PurchasedProduct
        {
            get;
            set;
        }
    }
}
