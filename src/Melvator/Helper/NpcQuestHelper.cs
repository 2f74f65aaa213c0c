/*
 * Builds a new NPC quest for a user from the constant tables and the user's own random source.
 * Create sets the start time to now plus a delay, draws rewards only when a box count is given,
 * and always draws boxes from the detail row for the user's level. Boxes come from a chain of
 * steps. A weighted draw picks a box count, GetItemTypes picks a multiset of item categories,
 * GetItemIdCount turns each category into an item and amount, and CreateBoxes splits those amounts
 * across the boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Context;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Model;
using Melvator.Response;

namespace Melvator.Helper
{
	public static class NpcQuestHelper
	{
		/// <summary>
		/// The Id is questId + 1. A boxCount of zero or less takes the first-quest path: the delay
		/// comes from the NpcQuest row for the next slot and no rewards are drawn. Otherwise the
		/// delay comes from the level's detail row and boxCount rewards are drawn. Boxes are drawn
		/// separately from boxCount.
		/// </summary>
		public static Melvator.Model.NpcQuestModel Create(Melvator.Context.BaseSessionContext context, int questId = 0, int boxCount = 0)
		{
			long timestamp = Melvator.Util.Timer.GetTimestamp();
			Melvator.Model.NpcQuestModel questModel = new NpcQuestModel();
			questModel.Id = questId + 1;
			questModel.StartedAt = timestamp + GetTimeStarted(context.User, boxCount <= 0);
			questModel.Reward = GetRewards(context.User, boxCount);
			questModel.Box = GetBoxes(context.User);
			return questModel;
		}

		private static long GetTimeStarted(Melvator.Schema.UserSchema user, bool isFirst)
		{
			if (isFirst)
			{
				int questCount = (user.NpcQuest != null) ? user.NpcQuest.Count : 0;
				Melvator.Data.NpcQuestData questData;
  				if (Melvator.Data.ConstData.Instance.NpcQuest.TryGetValue(questCount + 1, out questData))
				{
					return questData.Time;
				}
			}
			else
			{
				Melvator.Data.NpcQuestDetailData detailData;
			    if (Melvator.Data.ConstData.Instance.NpcQuestDetail.TryGetValue((int)(user.Info.Level), out detailData))
				{
					return detailData.Time;
				}
			}

            // If the needed row is missing, the delay falls back to 3600 seconds.
            return 3600L;
		}

		private static List<Melvator.Model.BoxInfo> GetBoxes(Melvator.Schema.UserSchema user)
		{
			Melvator.Data.NpcQuestDetailData detailData;
			// With no detail row for the level, or an empty Box list, the quest gets no boxes.
			if (!Melvator.Data.ConstData.Instance.NpcQuestDetail.TryGetValue((int)(user.Info.Level), out detailData) || detailData.Box.Count <= 0)
			{
				return new List<BoxInfo>();
			}
			
			int boxSum = detailData.Box.Sum();
			WeightedSelector<int> boxSelector = new WeightedSelector<int>(user);
            // Box[i] is the percent weight for i + 3 boxes, and whatever is left of 100 goes to 2
            // boxes. For example, Box {30, 20} gives the weights 2:50, 3:30 and 4:20.
            boxSelector.Add(2, (100 - boxSum));
            for (int i = 0; i < detailData.Box.Count; i++)
			{
                boxSelector.Add((i + 3), detailData.Box[i]);
			}
            int boxCount = boxSelector.Select();
			List<ItemType> itemTypes = GetItemTypes(user, detailData, boxCount);
			List<CountData> itemIds = GetItemIdCount(user, detailData, itemTypes);
			List<BoxInfo> boxes = CreateBoxes(user, itemIds, boxCount);
			return boxes;
		}

		private static List<Melvator.Types.ItemType> GetItemTypes(Melvator.Schema.UserSchema user, Melvator.Data.NpcQuestDetailData data, int boxCount)
		{
			List<int> typeWeight = null;
			// C1, C2 and C3 weight the combinations of one, two and three types, indexed in the
			// order GetItemTypeIndexes walks them.
			switch (boxCount)
			{
				case 2:
					typeWeight = data.C1;
					break;
				case 3:
					typeWeight = data.C2;
					break;
				default:
					typeWeight = data.C3;
					break;
			}

			WeightedSelector<int> typeSelector = new WeightedSelector<int>(user);
			for (int i = 0; i < typeWeight.Count; i++)
			{
                typeSelector.Add(i, typeWeight[i]);					
			}
            int typeSelection = typeSelector.Select();

			List<ItemType> candidates = new List<ItemType>() {
				ItemType.Vegetable,
				ItemType.LivestockProduct, 
				ItemType.Food, 
				ItemType.Fruit, 
			};
			
			int current = 0;
			List<int> temp = new List<int>();
			List<int> result = null;

			// The number of types is boxCount - 1, capped at 3. This gives 1 type for 2 boxes, 2
			// for 3 boxes and 3 for 4 or more, which are the item counts CreateBoxes accepts.
			int depthMax = Math.Min(3, boxCount - 1);
            GetItemTypeIndexes(0, depthMax, ref current, typeSelection, ref temp, ref result);

			List<Melvator.Types.ItemType> selectedTypes = new List<ItemType>();
			if (result != null)
			{
				for (int i = 0; i < result.Count; i++)
				{
					selectedTypes.Add(candidates[result[i]]);
				}
			}
			return selectedTypes;
		}

		/// <summary>
		/// Walks all non-decreasing index sequences of length depthMax over 0..3 in lexicographic
		/// order, counting each one in current. It copies the sequence whose position equals
		/// selectedIdx into result, and once result is set every pending loop returns. For length 2
		/// the order is 00, 01, 02, 03, 11, ..., so selectedIdx 4 gives [1,1]. If selectedIdx is
		/// past the last sequence, result stays null.
		/// </summary>
		private static void GetItemTypeIndexes(int depth, int depthMax, ref int current, int selectedIdx, ref List<int> temp, ref List<int> result)
		{
			if (depth >= depthMax)
			{
				if (current == selectedIdx)
				{
					result = new List<int>(temp);
				}
				++current;
				return;
			}

			// Starting from the previous index keeps each sequence non-decreasing, so a type may
			// repeat but each combination is counted once.
			int setValue = temp.Count > 0 ? temp[temp.Count - 1] : 0;  
			for (int i = setValue; i < 4; i++)
			{
				if (result != null)
				{
					return;
				}

				temp.Add(i);
				GetItemTypeIndexes(depth + 1, depthMax, ref current, selectedIdx, ref temp, ref result);
				temp.RemoveAt(temp.Count - 1);			
			}
		}

		private static List<CountData> GetItemIdCount(Melvator.Schema.UserSchema user, Melvator.Data.NpcQuestDetailData data, List<Melvator.Types.ItemType> selectedTypes)
		{
			List<Melvator.Data.CountData> selectedItems = new List<Melvator.Data.CountData>();
			List<Melvator.Types.ItemType> candidates = new List<ItemType>() {
				ItemType.Vegetable,
				ItemType.LivestockProduct, 
				ItemType.Food, 
				ItemType.Fruit, 
			};

			foreach (Melvator.Types.ItemType type in selectedTypes)
			{
				int idx = candidates.IndexOf(type);
				Melvator.Data.CashVal val = data.Val[idx];
				// Candidates must be unlocked at the user's level, of this type, priced within
				// Val's CashMin..CashMax window, and not already picked. A repeated type therefore
				// yields a different item.
				List<Melvator.Data.ItemData> match = Melvator.Data.ConstData.Instance.Item.FindAll(x => user.Info.Level >= x.UnlockLevel && x.Type == type && val.CashMin <= x.Cash && x.Cash <= val.CashMax && new List<string>(selectedItems.Select(y => y.DataId)).Contains(x.Id) == false);

				// Food candidates are further limited to items whose facility the user already
				// has.
				if (type == ItemType.Food)
				{
					match = match.FindAll(x => user.IsFacilityExist(x.FacilityId));
				}

				// If nothing is left, the price window and the facility filter are dropped,
				// keeping only level, type and no repeats.
				if (match.Count <= 0)
				{
					match = Melvator.Data.ConstData.Instance.Item.FindAll(x => user.Info.Level >= x.UnlockLevel && x.Type == type && new List<string>(selectedItems.Select(y => y.DataId)).Contains(x.Id) == false);
				}

				int randIdx = user.RandomNext(0, match.Count);
				// The cash target is drawn from Min to Max inclusive, and the count is that target
				// divided by the item's price, at least 2. For example, a target of 100 gives 3 at
				// price 30 and 2 at price 80.
				int cash = user.RandomNext(val.Min, val.Max + 1);
				selectedItems.Add(new Melvator.Data.CountData() {
					DataId = match[randIdx].Id,
					Count = Math.Max(2, (int)((float)cash / (float)match[randIdx].Cash))
				});
			}

			return selectedItems; 
		}

		/// <summary>
		/// The item count must match the box count (1, 2 or 3 items), or no boxes are made. After
		/// sorting by count, the largest item is split across two boxes with the odd unit in the
		/// first, so 7 becomes 4 and 3. Three boxes add the second item whole, and four add the
		/// second and third whole. Five split the second item across two more boxes and add the
		/// third whole.
		/// </summary>
		private static List<Melvator.Model.BoxInfo> CreateBoxes(Melvator.Schema.UserSchema user, List<Melvator.Data.CountData> items, int boxCount)
		{
			if (items == null || (boxCount == 2 && items.Count != 1) || (boxCount == 3 && items.Count != 2) || (boxCount >= 4 && items.Count != 3))
			{
				return new List<BoxInfo>();
			}

			items = items.OrderByDescending(x => x.Count).ToList();
			List<BoxInfo> boxes = new List<BoxInfo>();
			boxes.Add(new BoxInfo(items[0].DataId, items[0].Count / 2));
			boxes.Add(new BoxInfo(items[0].DataId, items[0].Count / 2));		
			
			if (items[0].Count % 2 == 1)
			{
				boxes[0].Count++;
			}
			
			if (boxCount == 3)
			{
				boxes.Add(new BoxInfo(items[1].DataId, items[1].Count));
			}
			else if (boxCount == 4)
			{
				boxes.Add(new BoxInfo(items[1].DataId, items[1].Count));
				boxes.Add(new BoxInfo(items[2].DataId, items[2].Count));
			}
			else if (boxCount == 5)
			{
				boxes.Add(new BoxInfo(items[1].DataId, items[1].Count / 2));
				boxes.Add(new BoxInfo(items[1].DataId, items[1].Count / 2));
				if (items[1].Count % 2 == 1)
				{
					boxes[2].Count++;
				}
				boxes.Add(new BoxInfo(items[2].DataId, items[2].Count));
			}

			return boxes;
		}

		private static List<BoxRewardInfo> GetRewards(Melvator.Schema.UserSchema user, int boxCount)
		{
			if (boxCount <= 0)
			{
				return new List<BoxRewardInfo>();
			}

			Melvator.Data.NpcQuestDetailData detailData;
			// Rewards need the level's detail row with exactly four EM entries. EM[boxCount - 2]
			// says how many of the boxCount rewards are drawn by EM weight; the rest are drawn by
			// ordinary weight.
			if (!Melvator.Data.ConstData.Instance.NpcQuestDetail.TryGetValue((int)(user.Info.Level), out detailData) || detailData.EM.Count != 4)
			{
				return new List<BoxRewardInfo>();
			}

			// Only reward rows with the lowest MaxLevel above the user's level take part, ordered
			// by Id. For example, at level 12 with rows of MaxLevel 10, 20 and 30, only the 20
			// rows are used.
			List<Melvator.Data.NpcQuestRewardData> candidate = Melvator.Data.ConstData.Instance.NpcQuestReward.FindAll(x => user.Info.Level < x.MaxLevel);
			if (candidate.Count <= 0)
			{
				return new List<BoxRewardInfo>();
			}

			Melvator.Data.NpcQuestRewardData firstData = candidate.OrderBy(x => x.MaxLevel).FirstOrDefault();          
			if (firstData == null)
			{
				return new List<Model.BoxRewardInfo>();
			}

			candidate = candidate.FindAll(x => x.MaxLevel == firstData.MaxLevel).OrderBy(x => x.Id).ToList();
			WeightedSelector<int> emSelector = new WeightedSelector<int>(user);
			foreach (Melvator.Data.NpcQuestRewardData data in candidate)
			{
				emSelector.Add(data.Id, data.EMWeight);
			}

			WeightedSelector<int> exclusiveSelector = new WeightedSelector<int>(user);
			foreach (Melvator.Data.NpcQuestRewardData data in candidate)
			{
				exclusiveSelector.Add(data.Id, data.Weight);
			}

			int emCount = detailData.EM[boxCount - 2];
			List<int> selectedReward = new List<int>();
			for (int i = 0; i < emCount; i++)
			{
				selectedReward.Add(emSelector.Select());
			}

			for (int j = 0; j < boxCount - emCount; j++)
			{
				selectedReward.Add(exclusiveSelector.Select());
			}
			
			List<Melvator.Model.BoxRewardInfo> boxReward = new List<Melvator.Model.BoxRewardInfo>();
			Melvator.Data.NpcQuestRewardData rewardData = null;
			for (int k = 0; k < selectedReward.Count; k++)
			{
				int rewardId = selectedReward[k];
				// An id missing from the table is skipped, so fewer entries than draws can come
				// back. Each count is drawn from MinCount to MaxCount inclusive.
				if (!Melvator.Data.ConstData.Instance.NpcQuestReward.TryGetValue(rewardId, out rewardData))
				{
					continue;
				}

				boxReward.Add(new BoxRewardInfo() {
					ObjectType = rewardData.Type,
					DataId = rewardData.DataId,
					Count = user.RandomNext(rewardData.MinCount, rewardData.MaxCount + 1),
					Received = false
                });
			}
			
			return boxReward;
         }
     }
}
