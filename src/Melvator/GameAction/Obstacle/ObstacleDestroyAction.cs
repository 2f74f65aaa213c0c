/*
 * Removes one obstacle from a grid cell on the user's farm by spending one item, then grants
 * experience and mission progress. The facility table entry is found from the part of the obstacle
 * id before the first underscore. Its first string parameter names the item to spend and its first
 * int parameter is the experience gained. All checks run before any state changes, so a rejected
 * request leaves obstacles and items as they were.
 */
using System;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;

namespace Melvator.GameAction.Obstacle
{
	[ActionInfo(RequestType.Obstacle_Destroy, typeof(ResponseBase), ActionInfoOption.Default)]
	public class ObstacleDestroyAction : ActionBase
	{
		public ObstacleDestroyAction(BaseSessionContext context, string dataId, int col, int row) : base(context)
		{
			DataId = dataId;
			Col = col;
			Row = row;
		}

		public string DataId { get; set; }

		public int Col { get; set; }

		public int Row { get; set; }

		public override ResponseBase Execute()
		{
			ResponseBase response = new ResponseBase(); 
			
			Melvator.Schema.UserSchema user = this.Context.User;
			KeyValuePair<int, int> coord = new KeyValuePair<int, int>(Col, Row);
			// Obstacles maps an obstacle id to the cells it occupies, each stored as a (column,
			// row) pair. This cell must be listed under this id.
			if (user.Obstacles == null || user.Obstacles.ContainsKey(DataId) == false || user.Obstacles[DataId].Contains(coord) == false)
			{
				return ResultType.NotExistsModel;
			}

			// For example, an id "abc_2" looks up facility "abc"; an id with no underscore uses
			// the whole id.
			string facilityId = DataId.Split('_')[0];
			FacilityData data;
            if (ConstData.Instance.Facility.TryGetValue(facilityId, out data) == false
                || data.StrParams == null || data.StrParams.Count <= 0
                || data.IntParams == null || data.IntParams.Count <= 0)
			{
				return ResultType.NotExistsData;
			}

            // The 1-by-1 area at the cell must pass IsLandable for this facility data, or the
            // request returns NotAvailableArea.
            if (user.IsLandable(Col, Row, 1, 1, null, data) == false)
            {
				return ResultType.NotAvailableArea;
			}

            string itemId = data.StrParams[0];
            if (user.CheckSpendItem(itemId, 1) == false)
			{
				return ResultType.NotEnoughItem;
			}

            user.Obstacles[DataId].Remove(coord);
            
            // The material log records the count before, a change of -1 and the count after, with
            // a reason naming the facility and the cell.
            int before = user.GetItemCount(itemId);
            user.SpendItem(itemId, 1);
            user.EventSpendItem(this.GameObject, itemId, 1);

            string reason = string.Format("ObstacleDestroy {0} ({1},{2})", facilityId, Col, Row);
            Logger.Instance.WriteRdbChangeMaterialLog(this.Context, itemId, before, -1, user.GetItemCount(itemId), reason);

			response.EarnedExp = data.IntParams[0];
			// The response is passed into EarnExp, and EarnExp's return value is sent back as
			// EarnedLevel.
			response.EarnedLevel = user.EarnExp(response.EarnedExp, this.Context, response);
			user.CheckMission(MissionType.DestroyObstacle, facilityId);
			response.Result = ResultType.OK;
			return response;
		}
	}
}
