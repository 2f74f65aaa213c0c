/*
 * Carries a nickname for the UserNameSubmit request, optionally together with a snapshot of
 * objects created during the tutorial. Execute changes nothing locally and returns
 * ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type.
 */
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Context;
using System.Collections.Generic;

namespace Melvator.GameAction.User
{
    [ActionInfoAttribute(
        type: RequestType.UserNameSubmit,
        responseType: typeof(ResponseBase)
        )]
    public class UserNameSubmitAction : ActionBase
    {
        /// <summary>
        /// Plain public fields holding ids, grid row and column positions, and long timestamps for
        /// the feed mill, chickens, fields and oven built in the tutorial. The fields are described
        /// by three separate lists: ids, rows and columns.
        /// </summary>
        public class TutorialSyncInfo
        {
            public string feedMillObjectId;
            public int feedMillRow;
            public int feedMillCol;
            public long chickenFeedProducingAt;

            public List<string> chickenObjectIds;

            public List<string> fieldsObjectId;
            public List<int> fieldsRow;
            public List<int> fieldsCol;

            public long cornProducingAt;

            public string ovenObjectId;
            public int ovenRow;
            public int ovenCol;

            public long breadProducingAt;
        }


        /// <summary>
        /// 닉네임
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 튜토리얼 하고 있는지 유무 표시.
        /// </summary>
        public bool DoingTutorial { get; set; }

        /// <summary>
        /// 튜토리얼 하면서 만든 정보
        /// </summary>
        public TutorialSyncInfo TutorialInfo { get; set; }

        /// <summary>
        /// DoingTutorial is not set here and stays false unless assigned after construction.
        /// TutorialInfo defaults to null.
        /// </summary>
        public UserNameSubmitAction(BaseSessionContext context, string text, TutorialSyncInfo tutorialInfo = null) : base(context)
        {
            Text = text;
            TutorialInfo = tutorialInfo;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
