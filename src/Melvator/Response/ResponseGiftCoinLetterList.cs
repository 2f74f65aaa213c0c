/*
 * Returns only a map of UserPartInfo entries keyed by string identifier.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseGiftCoinLetterList : ResponseBase
	{
		public ResponseGiftCoinLetterList() { }
		public Dictionary<string, UserPartInfo> UserInfoList { get; set; }
	}
}
