/*
 * Sets the profile URL directly on the local user's info and answers OK, with no validation, so
 * null or empty URLs are stored as given.
 */
using Melvator.Attribute;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Context;

namespace Melvator.GameAction.User
{
    [ActionInfoAttribute(
        type: RequestType.UserProfileSet,
        responseType: typeof(ResponseBase)
        )]
    public class UserProfileSetAction : ActionBase
    {
        /// <summary>
        /// 프로필 URL
        /// </summary>
        public string ProfileUrl { get; set; }

        /// <summary>
        /// The URL is stored as given and is applied only when Execute runs.
        /// </summary>
        public UserProfileSetAction(BaseSessionContext context, string profileUrl) : base(context)
        {
            ProfileUrl = profileUrl;
        }

        public override ResponseBase Execute()
        {
            ResponseBase result = new ResponseBase();
            Context.User.Info.ProfileUrl = ProfileUrl;
            result.Result = ResultType.OK;
            return result;
        }
    }
}
