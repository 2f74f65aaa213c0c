/*
 * Carries a snapshot of another user's data: profile, area, warehouses, quests, facilities,
 * obstacles, melvators, achievements, user shop, help requests, happy seconds, adventure state and
 * login time.
 */
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFriend : ResponseBase
	{
		public ResponseFriend() { }

		public UserInfoModel userInfo { get; set; }
		public string UserId { get; set; }
		public AreaModel area { get; set; }
		public Dictionary<string, WarehouseModel> warehouse { get; set; }
		public Dictionary<string, BoardQuestModel> boardQuest { get; set; }
		public Dictionary<string, FacilityModel> facility { get; set; }
		public List<NpcQuestModel> NpcQuest { get; set; }
		/// <summary>
		/// Each value is a set of int pairs, and as a HashSet it collapses duplicate pairs into
		/// one.
		/// </summary>
		public Dictionary<string, HashSet<KeyValuePair<int, int>>> Obstacles { get; set; }
		public Dictionary<string, MelvatorModel> Qltons { get; set; }
		public Dictionary<string, AchievementModel> Achievement { get; set; }
		public int UserShopSlotCount { get; set; }
		public Dictionary<int, UserShopModel> UserShop { get; set; }
		public List<UserHelpRequestInfo> HelpRequests { get; set; }
		public List<HappySecondsInfo> ReceivedHappySeconds { get; set; }
		public List<HappySecondsInfo> MyHappySeconds { get; set; }
		public AdvInfo AdvQuest { get; set; }
		public long LastLoginTime { get; set; }
		public bool AdvDockRepiarIsComplete { get; set; }
		/// <summary>
		/// String-keyed user info, held apart from the single userInfo model above.
		/// </summary>
		public Dictionary<string, UserPartInfo> VisitingUserInfo { get; set; }
	}
}
