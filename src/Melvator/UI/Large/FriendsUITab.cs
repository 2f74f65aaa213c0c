/*
 * Friends screen tabs numbered 0 to 6, with None at 7 after them.
 */
namespace Melvator.UI.Large {
	public enum FriendsUITab {
		Follow = 0,
		Follower = 1,
		Help = 2,
		VisitedUser = 3,
		Recommend = 4,
		SocialInvite = 5,
		Search = 6,
		None = 7,
	}
}
