/*
 * Master-data row that names a warehouse by id and lists the item types it can hold.
 */
using System.Collections.Generic;

using Melvator.Types;

namespace Melvator.Data
{
	/// <summary>
	/// アイテムをしまう倉庫のマスタデータ
	/// </summary>
	public class WarehouseData
	{
		#region ctor
		public WarehouseData()
		{
			
		}
		#endregion
		#region MEMBER
		public string Id {get; set;}                                    //倉庫ID
		public List<ItemType> ContainableItemTypes { get; set;}               //保持可能アイテム
		#endregion
	}
}
