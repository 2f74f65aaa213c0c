/*
 * Returns only a list of GiftCoinInfo entries on top of ResponseBase.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseFruitTreeHelp : ResponseBase
	{
		public ResponseFruitTreeHelp() { }

		public List<GiftCoinInfo> GiftCoinList { get; set; }
	}
}
