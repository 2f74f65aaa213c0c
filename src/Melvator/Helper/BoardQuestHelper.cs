/*
 * Builds board quests. GetSlotCount turns the player's level into a slot count, and AddSlot fills
 * every empty slot from "0" upward with Create. Create either copies a fixed quest from the
 * JsonStore master, which is loaded lazily, or generates orders with CreateOrders and derives
 * rewards from the items' values. Every random choice goes through user.RandomNext, either
 * directly or via a WeightedSelector built on the user. Client and server only build the same
 * quest if the number and order of these draws stay identical.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.Helper
{
	/// <summary>
	/// 掲示板クエストの枠数と新しいクエストの作成。クライアントとサーバーが同じ乱数(UserSchema.RandomNext)で同じクエストを作る
	/// </summary>
	public static class BoardQuestHelper
	{
		/// <summary>
		/// 納品物の種類。BoardQuestLevelRewardData の ItemCandidateProbability と各 MaxCount はこの順
		/// </summary>
		static readonly ItemType[] itemTypes = { ItemType.Vegetable, ItemType.Food, ItemType.Fruit, ItemType.LivestockProduct };

		/// <summary>
		/// Null until BoardQuestHelperInit runs; Create loads it on first use.
		/// </summary>
		static JsonStore<BoardQuestFixTaskData> fixTasks;

		/// <summary>
		/// 固定クエストのマスタを読み、納品物の文字列をリストへ分解しておく
		/// </summary>
		public static void BoardQuestHelperInit()
		{
			fixTasks = JsonStore.Load<BoardQuestFixTaskData>();
			foreach (var pair in fixTasks)
			{
				if (pair.Value != null && pair.Value.FixTaskInfoStr != null)
				{
					// Only entries with a FixTaskInfoStr are split; Create later skips entries
					// whose FixTaskInfoList is null or holds a null.
					pair.Value.TrimMaterialListStr();
				}
			}
		}

		/// <summary>
		/// 枠数: 1 + BoardQuestMaxUnlockList のうち到達したレベルの数 (訪問先の掲示板の表示と同じ)
		/// </summary>
		public static int GetSlotCount(int level)
		{
			// Example: a setting of "5, 10,20" at level 12 loses its spaces, reaches 5 and 10 but
			// not 20, and returns 3. An empty setting splits into one unparsable entry and returns
			// 1. Counting stops at the first entry that is unreached or cannot be parsed.
			int count = 1;
			foreach (string unlock in SettingData.GetSettingValue("BoardQuestMaxUnlockList", string.Empty).Replace(" ", string.Empty).Split(','))
			{
				int unlockLevel;
				if (!int.TryParse(unlock, out unlockLevel) || level < unlockLevel)
				{
					break;
				}
				count++;
			}
			return count;
		}

		/// <summary>
		/// 空いている枠("0"から slotCount-1 まで)にクエストを作る。作ったときは true
		/// </summary>
		public static bool AddSlot(BaseSessionContext context, int prevLevel, Dictionary<string, List<string>> stackFactoryIdList, int slotCount)
		{
			UserSchema user = context.User;
			bool isAdded = false;
			// Slots are filled in ascending order, and each Create draws random numbers, so this
			// order shapes every quest built here.
			for (int i = 0; i < slotCount; i++)
			{
				string key = i.ToString();
				// A key that maps to null counts as empty and is refilled.
				if (user.BoardQuest.ContainsKey(key) && user.BoardQuest[key] != null)
				{
					continue;
				}
				user.BoardQuest[key] = Create(user, key, prevLevel, stackFactoryIdList);
				isAdded = true;
			}
			return isAdded;
		}

		/// <summary>
		/// 枠 key のクエストを作る。prevLevel より上で今のレベルまでに、その枠の固定クエストがあればそれを使う
		/// </summary>
		public static BoardQuestModel Create(UserSchema user, string key, int prevLevel, Dictionary<string, List<string>> stackFactoryIdList)
		{
			if (fixTasks == null)
			{
				BoardQuestHelperInit();
			}
			int level = (int)user.Info.Level;
			// Find returns the first match. For example, with prevLevel 4 and level 6, fixed
			// quests for this slot at level 5 or 6 qualify, while those at 4 or 7 do not.
			BoardQuestFixTaskData fixTask = fixTasks.Find(x =>
			{
				int fixLevel;
				return x.Slot == key && int.TryParse(x.Level, out fixLevel) && prevLevel < fixLevel && fixLevel <= level
					&& x.FixTaskInfoList != null && !x.FixTaskInfoList.Contains(null);
			});

			var quest = new BoardQuestModel();
			int nameCount = SettingData.GetSettingValueAsInteger("BoardQuestNameCount", 10);
			// Names are drawn before choosing between a fixed and a random quest, so both paths
			// use up these two random numbers.
			quest.NameKey1 = user.RandomNext(1, nameCount + 1);
			quest.NameKey2 = user.RandomNext(1, nameCount + 1);
			quest.RegenTime = SettingData.GetSettingValueAsInteger("BoardQuestRegenTime", 600);

			if (fixTask != null)
			{
				// A fixed quest takes its orders and rewards as they are, with no further draws.
				quest.Orders = fixTask.FixTaskInfoList.Select(x => new BoardQuestOrderModel { DataId = x.DataId, Count = x.Count }).ToList();
				quest.RewardGameMoney = fixTask.GameMoneyValue;
				quest.RewardExp = fixTask.ExpValue;
				return quest;
			}

			// rewardData is null when no row matches the level; every later use falls back to a
			// default.
			BoardQuestLevelRewardData rewardData = ConstData.Instance.BoardQuestRewardDatas.Find(x => x.Level == level);
			// A null factory list becomes an empty one, which leaves no Food items among the
			// candidates.
			quest.Orders = CreateOrders(user, rewardData, stackFactoryIdList ?? new Dictionary<string, List<string>>());

			// 報酬: 納品物の売値の合計に GameMoneyMinRate～GameMoneyMaxRate % と RewardF を掛けたゲームマネー、生産経験値の合計
			int worth = 0;
			int exp = 0;
			foreach (var order in quest.Orders)
			{
				ItemData item = ConstData.Instance.Item[order.DataId];
				worth += item.GameMoneyDefault * order.Count;
				exp += item.ProductionExp * order.Count;
			}
			// Example: worth 200, a draw of 100 between the rates, and RewardF 1.5 give
			// 200*100/100*1.5 = 300. With no data, both rates are 100 and RewardF is 1; a MaxRate
			// below MinRate is raised to it.
			int minRate = rewardData != null && rewardData.GameMoneyMinRate > 0 ? rewardData.GameMoneyMinRate : 100;
			int maxRate = rewardData != null ? Math.Max(minRate, rewardData.GameMoneyMaxRate) : minRate;
			float rewardF = rewardData != null && rewardData.RewardF > 0f ? rewardData.RewardF : 1f;
			quest.RewardGameMoney = Math.Max(1, (int)(worth * user.RandomNext(minRate, maxRate + 1) / 100f * rewardF));
			// When there are no orders, worth and exp are 0, so both rewards fall back to 1.
			quest.RewardExp = Math.Max(1, exp);
			return quest;
		}

		/// <summary>
		/// 品目数を CntProbability で、各品目の種類を ItemCandidateProbability で選ぶ。
		/// 作れるようになったばかりのアイテム(NewItems)を先に出し、加工食品はその工場を持っているものだけ
		/// </summary>
		static List<BoardQuestOrderModel> CreateOrders(UserSchema user, BoardQuestLevelRewardData rewardData, Dictionary<string, List<string>> stackFactoryIdList)
		{
			int level = (int)user.Info.Level;
			// Candidates are the unlocked items of the four order types; Food items also need
			// their FacilityId as a key of stackFactoryIdList.
			List<ItemData> candidates = ConstData.Instance.Item.FindAll(x => x.UnlockLevel <= level && Array.IndexOf(itemTypes, x.Type) >= 0
				&& (x.Type != ItemType.Food || stackFactoryIdList.ContainsKey(x.FacilityId)));

			// CntProbability[i] is the weight of having i+1 orders; for example, [50,30,20]
			// weights 1, 2 and 3 orders. Without it the quest has one order.
			int orderCount = 1;
			if (rewardData != null && rewardData.CntProbability != null && rewardData.CntProbability.Count > 0)
			{
				var countSelector = new WeightedSelector<int>(user);
				for (int i = 0; i < rewardData.CntProbability.Count; i++)
				{
					countSelector.Add(i + 1, rewardData.CntProbability[i]);
				}
				orderCount = Math.Max(1, countSelector.Select());
			}

			List<string> newItems = user.BoardQuestAuxiliary.NewItems;
			var orders = new List<BoardQuestOrderModel>();
			// The loop ends early when candidates run out, so a quest can have fewer orders than
			// drawn, or none at all.
			while (orders.Count < orderCount && candidates.Count > 0)
			{
				ItemData item = null;
				if (newItems != null && newItems.Count > 0)
				{
					// The first new item in candidate order is taken without a draw, and its id is
					// then removed from NewItems so it is only offered first once.
					item = candidates.Find(x => newItems.Contains(x.Id));
					if (item != null)
					{
						newItems.Remove(item.Id);
					}
				}
				if (item == null)
				{
					var typeSelector = new WeightedSelector<int>(user);
					for (int i = 0; i < itemTypes.Length; i++)
					{
						bool hasCandidate = candidates.Exists(x => x.Type == itemTypes[i]);
						int weight = rewardData != null && rewardData.ItemCandidateProbability != null && i < rewardData.ItemCandidateProbability.Count ? rewardData.ItemCandidateProbability[i] : 1;
						// A type with no candidates gets weight 0; a type without a configured
						// weight gets 1.
						typeSelector.Add(i, hasCandidate ? weight : 0);
					}
					List<ItemData> ofType = candidates.FindAll(x => x.Type == itemTypes[typeSelector.Select()]);
					if (ofType.Count == 0)
					{
						ofType = candidates;
					}
					// Within the chosen type, each item is equally likely.
					item = ofType[user.RandomNext(0, ofType.Count)];
				}

				// Every candidate's type is one of itemTypes, so the index is always 0 to 3.
				int maxCount = MaxCount(rewardData, Array.IndexOf(itemTypes, item.Type));
				orders.Add(new BoardQuestOrderModel { DataId = item.Id, Count = user.RandomNext(1, maxCount + 1) });
				// Removing the picked item keeps any item from appearing twice in one quest.
				candidates.Remove(item);
			}
			return orders;
		}

		static int MaxCount(BoardQuestLevelRewardData rewardData, int typeIndex)
		{
			if (rewardData == null)
			{
				// Without a reward row, each order asks for 1 to 3 items.
				return 3;
			}
			// Must stay in the same order as itemTypes.
			int[] maxCounts = { rewardData.VegetableMaxCount, rewardData.FoodMaxCount, rewardData.FruitMaxCount, rewardData.LiveStockProductMaxCount };
			// A configured maximum of 0 or less becomes 1.
			return Math.Max(1, maxCounts[typeIndex]);
		}
	}
}
