/*
 * Holds one market slot: the item on offer, its price and two flags. A new slot starts as an empty
 * item entry with zero count and zero price.
 */
using System;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.Model 
{
	/// <summary>
	/// 마켓 데이터 모델
	/// </summary>
	public class MarketModel 
	{
		// Constructor
		// ------------------------------
		public MarketModel()
		{
			Data = new DataInfo{ ObjectType = ObjectType.Item, DataId = string.Empty, Count = 0};
			Price = 0;
			IsPurchased = false;
			IsPaid = false;
		}

		// Attribute
		// ------------------------------
		/// <summary>
		/// 판매 품목
		/// </summary>
		public DataInfo Data { get; set; }

		public int Price { get; set; }

		/// <summary>
		/// The buy action sets this to true and then refuses further purchases of the slot.
		/// </summary>
		public bool IsPurchased { get; set; }

		public bool IsPaid { get; set; }
	}
}
