/*
 * Returns one reward, an int-to-int map named EventNewYear and a completion count.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseEventNewYear : ResponseBase
	{
		public ResponseEventNewYear() { }

		public DataInfo Reward { get; set; }
		public Dictionary<int, int> EventNewYear { get; set; }
		public int EventNewYearCompleteCount { get; set; }
	}
}
