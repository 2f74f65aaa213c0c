/*
 * Returns a gift coin amount, a per-day exchange cap and the gift box contents.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseGiftContent : ResponseBase
	{
		public ResponseGiftContent() { }
		public int GiftCoin { get; set; }
		public int GiftBoxExchangeMaxCountPerDay { get; set; }
		public List<DataInfo> GiftBoxContent { get; set; }
	}
}
