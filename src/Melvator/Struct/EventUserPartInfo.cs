/*
 * One ranked entry in an event list: user info, EP total, submit count and rank.
 */
namespace Melvator.Struct
{
	public class EventUserPartInfo
	{
		public EventUserPartInfo()
		{
			// userInfo starts as a placeholder with empty strings and level 0, so InitName can set
			// Name right after construction.
			userInfo = new UserPartInfo();
			userInfo.UserId = string.Empty;
			userInfo.Level = 0;
			userInfo.Name = string.Empty;
			userInfo.Comment = string.Empty;
			userInfo.ProfileUrl = string.Empty;

			EPTotal = 0;
			SubmitItemCount = 0;
			Rank = 0;
		}

		public UserPartInfo userInfo { get; set; }
		public int EPTotal { get; set; }
		public int SubmitItemCount { get; set; }
		public int Rank { get; set; }

		public void InitName(string locale)
		{
			// Builds the key "<locale>|Name.Unknown" (for "en", "en|Name.Unknown"), passes it with
			// true to L.Get and stores the result as the name.
			userInfo.Name = L.Get(string.Format("{0}|{1}", locale, "Name.Unknown"), true);
		}

		/// <summary>
		/// Replaces the reference, which drops the constructor's placeholder. A null argument is
		/// stored as is, and InitName would then fail.
		/// </summary>
		public void SetUserPartInfo(UserPartInfo info)
		{
			userInfo = info;
		}
	}
}
