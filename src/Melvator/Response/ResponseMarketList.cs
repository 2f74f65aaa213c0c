/*
 * Returns all market slots as a list, along with a refresh time held as a long.
 */
using System.Collections.Generic;
using Melvator.Model;

namespace Melvator.Response
{
	public class ResponseMarketList : ResponseBase
	{
		public ResponseMarketList() { }

		public List<MarketModel> MarketList { get; set; }

		public long MarketRefreshedTime { get; set; }
	}
}
