/*
 * Holds a user's lifetime counters and story progress, serialized with Newtonsoft.Json.
 * IgnoreAndPopulate together with the declared defaults leaves zero counters and null dictionaries
 * out of the written data, and restores those defaults when a field is absent on reading. The
 * factory gather actions add to TotalFoods and the field gather adds to TotalCrops.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvator.Data;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.Model
{
    public class UserStatusModel
    {
		public UserStatusModel()
		{
		}

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalCashPurchased { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalGameMoney { get; set; }

        /// <summary>
        /// Field harvests add two here for each gather.
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalCrops { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalQltons { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalFoods { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalEarnedHappySecond { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalTreasureBox { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int TotalInvitation { get; set; }

        /// <summary>
        /// The story dictionaries default to null rather than to an empty dictionary, so code that
        /// reads them has to handle a missing dictionary.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> MainStory { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> SubStory { get; set; }
    }
}
