/*
 * Mines jewels on the client by spending one mining item. It validates the mine, the item's worth
 * and the user's stock. It then draws random jewels from those unlocked at the user's level and
 * subtracts each one's worth from the item's worth until a draw would drop below zero. The drawn
 * ids are appended to the facility's Producing queue, which MineGatherAction later empties one at
 * a time.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Mine 
{
	/// <summary>
	/// GameServer `Mine_Mining` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Mine_Mining, typeof(ResponseMineMining))]
	public class MineMiningAction : ActionBase 
	{
		// Constructor
		// ------------------------------
		public MineMiningAction(BaseSessionContext context, string objectId, string itemId) : base(context)
		{
			ObjectId = objectId;
			ItemId = itemId;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 광산 Instance Id
		/// </summary>
		public string ObjectId { get; set; }

		/// <summary>
		/// 채굴용 아이템 DataId
		/// </summary>
		public string ItemId { get; set; }
		
		// Public Method
		// ------------------------------
		public override ResponseBase Execute() {
			ResponseMineMining response = new ResponseMineMining();
			var user = Context.User;
			if(!user.Facility.ContainsKey(ObjectId)) {
				return ResultType.NotExistsModel;
			}

			FacilityModel facility = user.Facility[ObjectId];
			if(facility.Level < 1)
				return ResultType.Invalid;

			// 채굴용 아이템 데이터 테이블은 메모리에 다 올라가 있다.
			ItemData itemData;
			// The mining item must have a positive Worth, because that value is the budget the
			// draws spend.
			if(!ConstData.Instance.Item.TryGetValue(ItemId, out itemData) || itemData.Worth <= 0) 
				return ResultType.NotExistsData;
			
			// 채굴 대상이 될 보석 테이블은 메모리에 다 올라가 있다.
			List<ItemData> minableItemDatas = ConstData.Instance.Item.FindAll(x => x.Type == ItemType.Jewel && x.UnlockLevel <= (int) user.Info.Level && x.Worth > 0);
			if(minableItemDatas == null || minableItemDatas.Count <= 0)
				return ResultType.NotExistsData;

			// Stock is checked before any random draw, so on failure the generator state and items
			// stay unchanged.
			if(!user.CheckSpendItem(ItemId, 1))
				return ResultType.NotEnoughItem;

			minableItemDatas = minableItemDatas.OrderBy(x => x.Worth).ToList();
			List<ItemData> targetMinableItemDatas = new List<ItemData>(minableItemDatas);

			// The generator is restored from the user's saved state, and its advanced state is
			// stored back after the draws.
			RandomWrapper wrapper = user.RandomRestore(user.RandomWrapperState);
			
			int remainWorth = itemData.Worth;
			List<string> producedIds = new List<string>();
			// Every candidate has positive worth, so each kept draw lowers remainWorth and the
			// loop ends. For example, with a budget of 10 and jewels worth 3, 5, 10 and 12:
			// drawing 5 leaves 5 and keeps the jewel, then drawing 10 gives -5 and stops. Drawing
			// 12 first produces nothing, yet the item is still spent.
			while(targetMinableItemDatas.Count > 0) 
			{
				int drillJewelTableIdx = wrapper.Next(targetMinableItemDatas.Count);
				ItemData searchedItemData = targetMinableItemDatas[drillJewelTableIdx];

				remainWorth -= searchedItemData.Worth;
				if(remainWorth >= 0) 
					producedIds.Add(searchedItemData.Id);
				else 
					break;
					
				var newTargetMinableItemDatas = new List<ItemData>();
				// Keeps the sorted jewels up to the first one whose worth equals the item's full
				// worth and drops any worthier ones. It compares against itemData.Worth, not
				// remainWorth, so with worths 3, 5, 10 and 12 the list stays 3, 5, 10 on every
				// round.
				for(int i=0; i<targetMinableItemDatas.Count; i++) 
				{
					if(itemData.Worth < targetMinableItemDatas[i].Worth)
						break;
					
					newTargetMinableItemDatas.Add(targetMinableItemDatas[i]);
					if(itemData.Worth == targetMinableItemDatas[i].Worth)
						break;
				}

				if(newTargetMinableItemDatas.Count <= 0)
					break;
				
				targetMinableItemDatas = newTargetMinableItemDatas;
			}

            user.RandomWrapperState = user.RandomSave(wrapper);
			
			user.SpendItem(ItemId, 1);			
			user.EventSpendItem(GameObject, ItemId, 1);

			// 현재 광석수량
			var nowCount = user.GetItemCount(ItemId);
			// Logged as a one-unit change from nowCount+1 to nowCount. For example, 4 left after
			// spending logs 5 to 4.
			Logger.Instance.WriteRdbChangeMaterialLog(Context, ItemId, nowCount+1, 1, nowCount, "mine_produce");

			facility.Producing.AddRange(producedIds);
			response.Result = ResultType.OK;
			return response;
		}
	}
}
