/*
 * Buys the next NPC quest slot for a user. The request must name the position the new slot will
 * take, and the price comes from the NpcQuest table row for that slot. It is paid in cash, game
 * money or a point currency, and the new quest is built by NpcQuestHelper.Create with default
 * arguments.
 */
using System;
using System.Collections.Generic;
using Melvator.Helper;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;
using Melvator.Types;
using Melvator.Schema;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_Repair, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestRepairAction : ActionBase
	{
		public NpcQuestRepairAction(BaseSessionContext context, int index) : base(context)
		{
			Index = index;
		}

		public int Index { get; set; }

		public override ResponseBase Execute()
		{
			ResponseBase response = new ResponseBase();
			
			Melvator.Schema.UserSchema user = this.Context.User;
			int questCount = user.NpcQuest != null ? user.NpcQuest.Count : 0;
			// Index must equal the current count; for example, with two quests Index must be 2. A
			// repeated or stale request is therefore rejected as Invalid instead of buying a
			// second slot.
			if (Index != questCount)
			{
				return ResultType.Invalid;
			}

			NpcQuestData data;
            // Table rows are numbered from 1, so the slot at position questCount uses row
            // questCount + 1. If there is no row, the request returns NotExistsData before any
            // charge.
            if (!ConstData.Instance.NpcQuest.TryGetValue(questCount + 1, out data))
			{
				return ResultType.NotExistsData;
			}

			switch (data.Currency)
			{
				case CurrencyType.Cash:
					if (CashHelper.GetHelper().SpendCash(this.Context, data.Count, CashHelper.CashSpendType.NPC_QUEST_REPAIR) == false)
					{
						return ResultType.NotEnoughCash;
					}

					user.EventSpendCurrency(this.GameObject, "10200000", data.Count);
					break;
				case CurrencyType.GameMoney:
					if (user.SpendCurrency("10100000", data.Count, string.Empty) == false)
					{
	                    return ResultType.NotEnoughGameMoney;
					}

					user.EventSpendCurrency(this.GameObject, "10100000", data.Count);
					break;
				case CurrencyType.MelvatorPoint:
					if (user.SpendCurrency(data.DataId, data.Count, string.Empty) == false)
					{
 						return ResultType.NotEnoughMelvatorPoint;
					}

					user.EventSpendCurrency(this.GameObject, data.DataId, data.Count);
					break;			
			}

			if (user.NpcQuest == null)
			{
				user.NpcQuest = new List<NpcQuestModel>();
			}

			// Create with defaults gives Id 1 and no rewards. Its start delay comes from the same
			// NpcQuest row as the price, because Create counts the quests before this Add.
			user.NpcQuest.Add(NpcQuestHelper.Create(this.Context));

			response.Result = ResultType.OK;
			return response;
		}
	}
}
