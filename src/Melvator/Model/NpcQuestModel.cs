/*
 * Models an NPC delivery request as a list of item boxes plus rewards. Its queries tell whether
 * boxes can be filled, were helped or are all done. Help lookups build a key from the quest id, a
 * caller-given quest index and a box index. The key is matched against the received help requests
 * of the local user or of the farm being visited.
 */
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Struct;

namespace Melvator.Model 
{
	/// <summary>
	/// Npc 의뢰 데이터 모델
	/// </summary>
	public class NpcQuestModel 
	{
		// Constructor
		// ------------------------------
		public NpcQuestModel()
		{
			// Defaults are Id 1, StartedAt 0 and empty lists, so a freshly built model passes the
			// null checks below.
			Id = 1;
			StartedAt = 0;
			Box = new List<BoxInfo>();
			Reward = new List<BoxRewardInfo>();
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// NpcQuestId(IdxList)
		/// </summary>
		public int Id { get; set; }
		/// <summary>
		/// 의뢰 Lock 완료시간
		/// </summary>
		public long StartedAt { get; set; }
		/// <summary>
		/// 의뢰한 품목
		/// </summary>
		public List<BoxInfo> Box { get; set; }
		/// <summary>
		/// 보상
		/// </summary>
		public List<BoxRewardInfo> Reward { get; set; }

		// ------------------------------
		/// <summary>
		/// 미수령 보상 유무를 반환
		/// </summary>
		public bool HasReward() {
			if(Reward == null)
				return false;

			// Returns true as soon as one reward is still unreceived; a null or empty list gives
			// false.
			for(int i=0; i<Reward.Count; i++) {
				if(!Reward[i].Received)
					return true;
			}
			return false;
		}

		/// <summary>
		/// 모두 완료 되었는지 확인
		/// </summary>
		public bool IsCompletedAll() {
			// A null Box counts as not complete, but an empty list falls through to true.
			if(Box == null)
				return false;

			for(int i=0; i<Box.Count; i++) {
				if(!Box[i].Completed)
					return false;
				
				// Only an explicit false blocks completion; null, the constructor default, and
				// true both pass. For example, boxes {Completed, true} and {Completed, null} give
				// true, while {Completed, false} gives false.
				if(Box[i].IsHelpReceived == false)
					return false;
			}
			return true;
		}

		/// <summary>
		/// 도움 받은 칸이 있는지 확인
		/// </summary>
		public bool SomeoneHelped() {
			if(Box == null)
				return false;

			for(int i=0; i<Box.Count; i++) {
				// Counts only completed boxes whose help flag is explicitly false; null flags
				// never match.
				if(Box[i].IsHelpReceived == false && Box[i].Completed)
                    return true;
			}
			return false;
		}
		
		/// <summary>
		/// 도움을 채울 수 있는지 확인
		/// </summary>
		public bool CanFillBox() {
			if(Box == null)
				return false;

			for(int i=0; i<Box.Count; i++) {
				if(Box[i].Completed)
					continue;

				// Item counts come from the Farm singleton's user, not from a parameter.
				var itemCount = Farm.Farm.Instance.user.GetItemCount(Box[i].DataId);
				// A box is fillable once the held amount reaches its Count. For example, Count 3
				// with 3 held returns true, while 2 held moves on to the next box.
				if(Box[i].Count <= itemCount )
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// 도움받은 칸이 있는지 확인
		/// </summary>
		public bool HasHelpedSlot(int questIdx) {
			// A null Box gives false here, like the other queries.
			if(Box == null)
				return false;

			for(int i=0; i<Box.Count; i++) {
				if(IsHelpedSlot(questIdx, i))
					return true;
			}
			return false;
		}

		/// <summary>
		/// 도움받은 칸인지 확인
		/// </summary>
		public bool IsHelpedSlot(int questIdx, int boxIdx) {
			return GetHelpedSlot(questIdx, boxIdx) != null;
		}

		/// <summary>
		/// 도움받은 칸
		/// </summary>
		public UserHelpRequestInfo GetHelpedSlot(int questIdx, int boxIdx) {
			// A null Box or an out-of-range box index yields null, which IsHelpedSlot reads as not
			// helped.
			if(Box == null || boxIdx < 0 || boxIdx >= Box.Count)
				return null;

			User user = User.Instance;
			// While visiting another farm, the visited user's received list is searched; otherwise
			// the player's own list is searched.
			var receiveList = user.IsVisiting ? user.VisitingUserReceivedHelpRequest : user.ReceivedHelpRequests;
			if(receiveList == null)
				return null;
			// The key has the form Id:questIdx:boxIdx. For example, quest Id 7, quest index 2 and
			// box 0 give 7:2:0, which is matched only among NpcQuest-type requests.
			var helpParamValue = string.Format("{0}:{1}:{2}", Id, questIdx, boxIdx);
			UserHelpRequestInfo helpInfo = receiveList.Find(x => x.HelpRequestType == HelpRequestType.NpcQuest && x.HelpParamValue == helpParamValue);
			// On the player's own farm, an entry whose UserId equals the player's own id counts as
			// no help, and null is returned.
			if(helpInfo != null && !user.IsVisiting && !string.IsNullOrEmpty(helpInfo.UserId) && helpInfo.UserId.Equals(User.Instance.UserId))
				return null;

			return helpInfo;
		}
	}

	/// <summary>
	/// Npc 의뢰 의뢰한 품목 데이터 모델
	/// </summary>
	public class BoxInfo 
	{
		// Constructor
		// ------------------------------
		public BoxInfo() {}
		public BoxInfo(string dataId, int count) {
			DataId = dataId;
			Count = count;
			Completed = false;
			// Null means no help state has been recorded yet: IsCompletedAll lets it pass, and
			// SomeoneHelped ignores it.
			IsHelpReceived = null;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// DataId (ItemId)
		/// </summary>
		public string DataId { get; set; }
		/// <summary>
		/// 해당 아이템 수량
		/// </summary>
		public int Count { get; set; }
		/// <summary>
		/// 완료되었는지
		/// </summary>
		public bool Completed { get; set; }
		/// <summary>
		/// 도움 받아서 완료했는지
		/// </summary>
		public bool? IsHelpReceived { get; set; }
	}
}
