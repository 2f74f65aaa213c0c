/*
 * Carries one ranking page: a list of entries plus the caller's own score and rank.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseAdvRank : ResponseBase
	{
		public ResponseAdvRank() { }

		public List<AdvRankInfo> RankList { get; set; }

		public int MyScore { get; set; }

		public int MyRank { get; set; }
	}
}
