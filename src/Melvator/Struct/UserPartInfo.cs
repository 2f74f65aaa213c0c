/*
 * Holds a trimmed profile of a user, either built from a UserSchema or read from JSON. The follow,
 * follower, melvator, deco and achievement counts are filled only when getDetail is true. Those
 * counts, plus trophy and sticker counts, are dropped from JSON when 0 through IgnoreAndPopulate.
 * Strip zeroes the five detail counts so they drop out. Copy produces a new instance carrying the
 * same property values.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using Melvator.Schema;

namespace Melvator.Struct
{
	public class UserPartInfo
	{
		public UserPartInfo() { }

		/// <summary>
		/// Name passes through StringHelper.RemoveEmoji, Level is cast to int from user.Info.Level,
		/// and IsProvideUserInfo is set to true on this path.
		/// </summary>
		public UserPartInfo(UserSchema user, bool getDetail = false)
		{
			SocialInfo = user.SocialInfo;
			UserId = user.UserId;
			Level = (int)user.Info.Level;
			Name = StringHelper.RemoveEmoji(user.Info.Name);
			Comment = user.Info.Comment;
			ProfileUrl = user.Info.ProfileUrl;
			IsProvideUserInfo = true;
			LastLoginTime = user.LastLoginTime;
			StickerCount = user.Info.StickerCount;

			// Without detail, the five detail counts stay 0, which IgnoreAndPopulate leaves out of
			// serialized JSON.
			if(!getDetail) return;

			FollowCount = user.FollowCount;
			FollowerCount = user.FollowerCount;
			MelvatorCount = user.GetMelvatorCount();
			DecoCount = user.GetDecoCount();
			AchievementCount = user.GetCompleteAchievementsCount();
		}

		public SocialInfo SocialInfo { get; set; }

		public string UserId { get; set; }
		public int Level { get; set; }

		public string Name { get; set; }

		public string Comment { get; set; }

		/// <summary>
		/// An empty ProfileUrl is omitted on write, and a missing one reads back as an empty string
		/// rather than null.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue("")]
		public string ProfileUrl { get; set; }

		/// <summary>
		/// Set true by the UserSchema constructor; otherwise it holds whatever the JSON or caller
		/// gives.
		/// </summary>
		public bool IsProvideUserInfo { get; set; }

		public long LastLoginTime { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int FollowCount { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int FollowerCount { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int MelvatorCount { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int DecoCount { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int AchievementCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int TrophyCount { get; set; }

		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public int StickerCount { get; set; }

		/// <summary>
		/// Builds a new instance with every listed property set to this one's value, including the
		/// detail, trophy and sticker counts.
		/// </summary>
		public UserPartInfo Copy()
		{
			return new UserPartInfo
			{
				SocialInfo = SocialInfo,
				UserId = UserId,
				Level = Level,
				Name = Name,
				Comment = Comment,
				ProfileUrl = ProfileUrl,
				IsProvideUserInfo = IsProvideUserInfo,
				LastLoginTime = LastLoginTime,
				StickerCount = StickerCount,
				FollowCount = FollowCount,
				FollowerCount = FollowerCount,
				MelvatorCount  = MelvatorCount ,
				DecoCount = DecoCount,
				AchievementCount = AchievementCount,
				TrophyCount = TrophyCount
			};
		}

		/// <summary>
		/// Zeroes only the five counts that getDetail fills, keeping TrophyCount and StickerCount.
		/// Once zero, the stripped counts drop out of serialized JSON.
		/// </summary>
		public void Strip()
		{
			FollowCount = 0;
			FollowerCount = 0;
			MelvatorCount = 0;
			DecoCount = 0;
			AchievementCount = 0;
		}
	}
}
