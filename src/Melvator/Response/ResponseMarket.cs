/*
 * Returns a single MarketModel slot on top of ResponseBase.
 */
using Melvator.Model;

namespace Melvator.Response
{
	public class ResponseMarket : ResponseBase
	{
		public ResponseMarket() { }

		public MarketModel MarketSlot { get; set; }
	}
}
