/*
 * Carries the data of a first polling call: server time, follow lists, social scores, user info,
 * happy seconds, user shop, help requests, gift box changes and a cash discount. Every property
 * except ServerTime uses Newtonsoft's IgnoreAndPopulate with a DefaultValue. On serialization, a
 * member equal to its default is left out. On deserialization, a member missing from the JSON is
 * set to that default.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFirstPolling : ResponseBase
	{
		public ResponseFirstPolling() { }

		public long ServerTime { get; set; }

		/// <summary>
		/// Default is null, so an absent list stays null rather than becoming empty, and readers
		/// must check for null.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)] 
		public List<string> Follows { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)] 
		public List<string> Followers { get; set; }

		/// <summary>
		/// A count of 0 is omitted on write, and a missing value reads back as 0.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)] 
		public int FollowerCount { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)] 
		public long FollowerMaxId { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)] 
		public Dictionary<string, SocialScore> SocialScores { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)] 
		public Dictionary<string, UserPartInfo> UserInfo { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)] 
		public List<HappySecondsInfo> HappySecondsReceived { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public List<HappySecondsInfo> TodayHappySecondsInfos { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int UserShopSlotCount { get; set; }

		/// <summary>
		/// Shop entries are keyed by int, and the map is null when absent.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public Dictionary<int, UserShopModel> UserShop { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public List<UserHelpRequestInfo> HelpRequests { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public Dictionary<long, GiftInfo> UpdateGiftBox { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public long GiftBoxListMaxId { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
        public long PrivateBoardLastId { get; set; }

		/// <summary>
		/// Null when the JSON carries no discount data.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public CashDiscountInfo CashDiscount { get; set; }
	}
}
