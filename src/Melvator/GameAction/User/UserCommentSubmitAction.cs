/*
 * Carries a user's comment text for the UserCommentSubmit request. Execute changes nothing locally
 * and returns ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type.
 */
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.User
{
    [ActionInfoAttribute(
        type: RequestType.UserCommentSubmit,
        responseType: typeof(ResponseBase)
        )]
    public class UserCommentSubmitAction : ActionBase
    {
        /// <summary>
        /// 커멘트(인사말)
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The text is stored unchanged, and null or empty values pass through.
        /// </summary>
        public UserCommentSubmitAction(BaseSessionContext context, string text) : base(context)
        {
            Text = text;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
