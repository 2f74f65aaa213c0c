/*
 * Defines a score holder and a cash discount record whose Remaining value is computed on each read
 * from the start time, the duration and the current timestamp.
 */
using System;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.Struct
{
	public class SocialScore
	{
		public SocialScore() { }
		public int Score { get; set; }
	}

	public class CashDiscountInfo
	{
		public CashDiscountInfo() { }

		public int Id { get; set; }
		public string ProductId { get; set; }
		public string TitleKey { get; set; }
		public int Count { get; set; }
		public int Discount { get; set; }
		public int Duration { get; set; }
		public long StartedAt { get; set; }
		public bool Popup { get; set; }

		public ObjectType Type { get; set; }
		public string DataId { get; set; }

		public int Remaining
		{
			get
			{
				// Remaining = StartedAt + Duration - now. For example, start 1000, duration 600
				// and now 1300 give 300. The result goes negative once the window has passed.
				long serverTimeStamp = Timer.GetTimestamp();
				return (int)(StartedAt + Duration - serverTimeStamp);
			}
		}
	}
}
