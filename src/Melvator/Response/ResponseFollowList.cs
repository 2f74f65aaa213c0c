/*
 * Returns follow and follower id lists, with social scores and user info keyed by string
 * identifier.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFollowList : ResponseBase
	{
		public ResponseFollowList() { }
		public List<string> Follows { get; set; }
		public List<string> Followers { get; set; }
		public Dictionary<string, SocialScore> SocialScores { get; set; }
		public Dictionary<string, UserPartInfo> UserInfo { get; set; }
	}
}
