/*
 * Carries first sync data: asset location, system option updates, harvest and cowork event state,
 * a search code, cached files, daily refresh flags, the gift box and deco identifiers. Except the
 * first three properties, each uses IgnoreAndPopulate, so default values are dropped on write and
 * filled in when missing on read.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFirstSync : ResponseBase
	{
		public ResponseFirstSync() { }

		public string Assets { get; set; }
		public string AssetsServerURL { get; set; }

		/// <summary>
		/// Values are untyped objects, so each consumer must cast entries to the type it expects.
		/// </summary>
		public Dictionary<string, object> systemOptionUpdate { get; set; }

		/// <summary>
		/// Typed as EventInfo. The per-user harvest standing arrives separately in HarvestLastInfo
		/// as a HarvestInfo.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public EventInfo HarvestInfo { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public HarvestInfo HarvestLastInfo { get; set; }

		/// <summary>
		/// Same split as harvest: EventInfo here, and per-user CoworkInfo in EventCoworkLastInfo.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public EventInfo EventCoworkInfo { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public CoworkInfo EventCoworkLastInfo { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public string SearchCode { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)] 
		public List<FileCacheInfo> CacheFiles { get; set; }

		/// <summary>
		/// False is omitted on write and assumed when the member is missing.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(false)] 
		public bool RefreshedDaily { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(false)]
		public bool RefreshedOffsetDaily { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public Dictionary<long, GiftInfo> GiftBox { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public bool IsRecommendDailyItemGet { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(false)]
		public bool SeveralRankHasNewSticker { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(null)]
		public List<string> DecoIds { get; set; }
	}
}
