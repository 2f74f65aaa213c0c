/*
 * Returns a single count, FriendCountByInvitedMe, alongside whatever ResponseBase carries.
 */
namespace Melvator.Response
{
	public class ResponseEventFriendInviteCount : ResponseBase
	{
		public ResponseEventFriendInviteCount() { }

		public int FriendCountByInvitedMe { get; set; }
	}
}
