/*
 * Carries raw profile image bytes for upload. Execute changes nothing locally and returns
 * ResultType.RunOnServer under the RunOnServer attribute with the EmptyClient type, and the
 * response is typed as ResponseUserProfileUpload.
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
        responseType: typeof(ResponseUserProfileUpload))]
    public class UserProfileUploadAction : ActionBase
    {
        /// <summary>
        /// 이미지 데이터
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// The byte array is kept as the caller passed it, not copied.
        /// </summary>
        public UserProfileUploadAction(BaseSessionContext context, byte[] image) : base(context)
        {
            Image = image;
        }

        [RunOnServer(type: RunOnServerType.EmptyClient)]
        public override ResponseBase Execute()
        {
            return ResultType.RunOnServer;
        }
    }
}
