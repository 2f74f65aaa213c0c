/*
 * Returns a quest model, a user's info, gift coins and a flag for whether the quest was already
 * completed.
 */
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseNpcQuest : ResponseBase
	{
		public ResponseNpcQuest() { }

		public NpcQuestModel NpcQuest { get; set; }
		public UserPartInfo UserInfo { get; set; }
		public List<GiftCoinInfo> GiftCoinList { get; set; }
		public bool IsAlreadyCompleted { get; set; }
	}
}
