/*
 * Returns a list of UserPartInfo entries under the name FollowList.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseHelpUserPartInfoList : ResponseBase
	{
		public ResponseHelpUserPartInfoList() { }

		public List<UserPartInfo> FollowList { get; set; }
	}
}
