/*
 * Pays out one reward entry of a user's NPC quest, picked by quest position and reward position,
 * then sets the entry's Received flag so a repeat request for it returns AlreadyCompleted. The
 * entry's object type decides how it is granted: decoration, item (with a storage check and a
 * material log), cash, currency or experience.
 */
using System;
using Melvator.Context;
using Melvator.Response;
using Melvator.Log;
using Melvator.Util;
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Types;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_GetReward, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestGetRewardAction : ActionBase
	{
		public NpcQuestGetRewardAction(BaseSessionContext context, int index, int rewardIndex) : base(context)
		{
			Index = index;
			RewardIndex = rewardIndex;
		}

		public int Index { get; set; }

		public int RewardIndex { get; set; }

		public override ResponseBase Execute()
		{
			ResponseBase response = new ResponseBase();

			Melvator.Schema.UserSchema user = this.Context.User;
			// A missing quest list, an index at or past the end, or a null slot ends the request
			// as Invalid before anything is granted.
			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
			{
				return ResultType.Invalid;
			}
			
			Melvator.Model.NpcQuestModel quest = user.NpcQuest[Index];
			if (quest.Reward == null || RewardIndex >= quest.Reward.Count)
			{
				return ResultType.NotExistsModel;
			}

			Melvator.Model.BoxRewardInfo rewardInfo = quest.Reward[RewardIndex];
			// Received is set only at the end, after the grant has gone through, so any early
			// return leaves the entry claimable.
			if (rewardInfo.Received)
			{
				return ResultType.AlreadyCompleted;
			}

			switch (rewardInfo.ObjectType)
			{
				case ObjectType.Facility:
					user.EarnDeco(rewardInfo.DataId, rewardInfo.Count);
					break;
				case ObjectType.Item:
					string earnWarehouseId = string.Empty;
					// If the warehouse is full, the request returns FullStorage with that
					// warehouse's id before anything is granted, and Received stays false.
					if (user.CheckEarnItem(rewardInfo.DataId, rewardInfo.Count, out earnWarehouseId) == false)
					{
						response.CapacityFullWarehouseId = earnWarehouseId;
						response.Result = ResultType.FullStorage;
						return response;
					}

					string itemId = rewardInfo.DataId;
					// The material log takes the count before and after the grant. Its reason
					// names the quest position, quest id and reward position, e.g. "NpcQuest 0 5
					// 2".
					int before = user.GetItemCount(itemId);
					user.EarnItem(rewardInfo.DataId, rewardInfo.Count);
					user.EventEarnItem(this.GameObject, rewardInfo.DataId, rewardInfo.Count, false);

					string reason = string.Format("NpcQuest {0} {1} {2}", Index, quest.Id, RewardIndex);
					Logger.Instance.WriteRdbChangeMaterialLog(this.Context, itemId, before, rewardInfo.Count, user.GetItemCount(itemId), reason);
	 				break;
				case ObjectType.Cash:
					CashHelper.GetHelper().EarnCash(this.Context, rewardInfo.Count, CashHelper.FreeCashEarnType.NPC_QUEST_REWARD);
					user.EventEarnCurrency(this.GameObject, "10200000", rewardInfo.Count, true);
					break;
				case ObjectType.Currency:
					user.EarnCurrency(rewardInfo.DataId, rewardInfo.Count, "npcquest_reward");
					user.EventEarnCurrency(this.GameObject, rewardInfo.DataId, rewardInfo.Count, true);
					break;
				case ObjectType.Exp:       
					int level = user.EarnExp(rewardInfo.Count, this.Context, response);
					user.EventEarnExp(this.GameObject, rewardInfo.Count, level);
	 				break;
				// Other object types grant nothing but still fall through to setting Received.
				default:
					break;
			}

			rewardInfo.Received = true;
 			response.Result = ResultType.OK;
			return response;
		}
	}
}
