/*
 * Returns gift box changes and random box data keyed by long. AddHappySecondCount is a public
 * field rather than a property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseGiftBoxList : ResponseBase
	{
		public int AddHappySecondCount;

		public ResponseGiftBoxList() { }

		public Dictionary<long, GiftInfo> UpdateGiftBox { get; set; }

		public Dictionary<long, DataInfo> RandomBoxData { get; set; }
	}
}
