/*
 * One ranking row holding a score, a rank and the ranked user's info.
 */
using UnityEngine;

namespace Melvator.Struct
{
	public class AdvRankInfo
	{
		public AdvRankInfo() { }
		public AdvRankInfo(int score, int rank, UserPartInfo info)
		{
			Score = score;
			Rank = rank;
			// A null info is swapped for an empty placeholder, so UserInfo is never null after
			// this constructor. The parameterless one leaves it null.
			if(info == null)
			{
				UserInfo = new UserPartInfo()
				{
					UserId = string.Empty,
					Level = 0,
					Name = string.Empty,
					Comment = string.Empty,
					ProfileUrl = string.Empty
				};
			}
			else
			{
				UserInfo = info;
			}

		}

		public UserPartInfo UserInfo { get; set; }

		public int Score { get; set; }

		public int Rank { get; set; }
	}
}
