/*
 * Holds a request to add experience to a landmark using a list of other facilities, carrying
 * LandmarkId, ObjectIds and EarnedExp. Execute does no local work and only returns RunOnServer.
 * The RunOnServer attribute with EmptyClient marks the action for handling on the server.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Response;
using Melvator.Data;

namespace Melvator.GameAction.Facility
{
    /// <summary>
    /// 시설물 랜드마크 경험치 올리기
    /// </summary>
	[ActionInfo(RequestType.Facility_LandmarkExpUp, typeof(ResponseLandmarkExpUp))]
    public class FacilityLandmarkExpUpAction : ActionBase
    {
        public FacilityLandmarkExpUpAction(BaseSessionContext context, string landmarkId, List<string> objectIds, int earnedExp)
            : base(context)
        {
            LandmarkId = landmarkId;
            ObjectIds = objectIds;
            EarnedExp = earnedExp;
        }

        public List<string> ObjectIds { get; set; }
        public string LandmarkId { get; set; }
        public int EarnedExp { get; set; }

        [RunOnServer(RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return Types.ResultType.RunOnServer;
        }
    }
}
