/*
 * Completes a fully delivered NPC request on the client. It replaces that request in place with a
 * new one built from the same id and box count. A request qualifies only when every box is
 * completed and no box has IsHelpReceived explicitly false. Otherwise the list is left as it was.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.NpcQuest 
{
	/// <summary>
	/// GameServer `NpcQuest_Complete` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.NpcQuest_Complete, typeof(ResponseBase))]
	public class NpcQuestCompleteAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public NpcQuestCompleteAction(BaseSessionContext context, int index) : base(context)
		{
			Index = index;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 받은 의뢰의 인덱스
		/// </summary>
		public int Index { get; set; }

		public override ResponseBase Execute() {
			ResponseBase response = new ResponseBase();
			UserSchema user = Context.User;

			// 유요한 의뢰인가?
			if(user.NpcQuest == null || Index < 0 || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null) {
				return ResultType.NotExistsModel;
			}
			
			NpcQuestModel q = user.NpcQuest[Index];
			// A null IsHelpReceived flag passes this check, and an empty box list counts as
			// complete.
			if(!q.IsCompletedAll()) {
				return ResultType.Invalid;
			}
			
			// npc 의뢰가 완료되었음
			user.NpcQuest[Index] = Helper.NpcQuestHelper.Create(Context, q.Id, q.Box.Count);
			// The replacement has already been stored at the same Index.
			response.Result = ResultType.OK;
			return response;
		}
	}
}
