/*
 * Reply that lists the user's shop slots. Beside the slot count it carries an optional slot map,
 * one updated slot, NPC shop lists keyed by string, buyer details, per-day roadside counts, and
 * expansion and advertising values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseUserShopList : ResponseBase
    {
        public ResponseUserShopList(){}
        /// <summary>
        /// Has no attribute, so it is written even when 0, unlike the expansion counters below,
        /// which Json.NET omits at 0.
        /// </summary>
        public int UserShopSlotCount {get; set;}

        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public Dictionary <int, UserShopModel> UserShop {get; set;} = null;
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public UserShopModel UpdateShopSlot {get; set;} = null;
        /// <summary>
        /// Each key maps to a whole list of shop models rather than to a single one.
        /// </summary>
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public Dictionary <string, List <UserShopModel>> npcshop {get; set;} = null;
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
        public Dictionary <string, UserPartInfo> buyingUserInfo {get; set;} = null;
        [DefaultValue(null), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
		public Dictionary <string, int> RoadsideShopCountPerDay {get; set;} = null;

        [DefaultValue(0), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
		public int UserShopExpand {get; set;} = 0;

        [DefaultValue(0), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
		public int UserShopExpandByFollow {get; set;} = 0;

        /// <summary>
        /// Omitted from output at 0; a missing value reads back as the initializer 0.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling=DefaultValueHandling.Ignore)]
		public long UserLastAdvertiseAt {get; set;} = 0;
    }
}
