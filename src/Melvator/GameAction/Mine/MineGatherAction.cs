/*
 * Collects the oldest mined jewel from a mine facility. It checks that the facility exists, is at
 * least level 1 and has queued items, then confirms warehouse room. After that it grants one unit
 * of the first queued id and removes that id from the queue. MineMiningAction appends to the same
 * Producing list, so jewels come out in the order they were mined.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Mine {
	/// <summary>
	/// GameServer `Mine_Gather` 요청을 처리하는 액션
	/// </summary>
	[ActionInfo(RequestType.Mine_Gather, typeof(ResponseBase))]
	public class MineGatherAction : ActionBase {
		// Constructor
		// ------------------------------
		public MineGatherAction(BaseSessionContext context, string objectId) : base(context) {
			ObjectId = objectId;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 광산 Facility Instance Id
		/// </summary>
		public string ObjectId { get; set; }

		// Public Method
		// ------------------------------
		public override ResponseBase Execute() {
			ResponseBase response = new ResponseBase();

			var user = Context.User;
			if(!user.Facility.ContainsKey(ObjectId)) 
				return ResultType.NotExistsModel;

			FacilityModel facility = user.Facility[ObjectId];
			if(facility.Level < 1)
				return ResultType.Invalid;

			if(facility.Producing == null || facility.Producing.Count <= 0)
				return ResultType.NotEnoughItem;

			// Producing is used as a first-in queue, and index 0 holds the earliest appended id.
			string resultItemId = facility.Producing[0];

			string warehouseItemId = string.Empty;
			// When storage is full, the method returns before any change and reports the warehouse
			// that blocked the grant.
			if(!Context.User.CheckEarnItem(resultItemId, 1, out warehouseItemId, true)) {
				response.CapacityFullWarehouseId = warehouseItemId;
				response.Result = ResultType.FullStorage;
				return response;
			}
			
			user.EarnItem(resultItemId, 1, false);	
			user.EventEarnItem(GameObject, resultItemId, 1);
			// The id is removed only after the grant succeeds, so a full warehouse leaves the
			// queue intact for a later try.
			facility.Producing.RemoveAt(0);

			response.Result = ResultType.OK;
			return response;
		}
	}
}
