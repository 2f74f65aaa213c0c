/*
 * Returns board entries together with a UserPartInfo lookup keyed by string identifier.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseBoardList : ResponseBase
	{
		public ResponseBoardList() { }
		public List<BoardInfo> BoardLists { get; set; }
		public Dictionary<string, UserPartInfo> UserInfo { get; set; }
	}
}
