using System.Collections.Generic;

using Melvator.Types;

using Melvator.Response;
using Melvator.Schema;

namespace Melvator.Data
{
    /// <summary>
    /// 倉庫の設定のマスタデータ
    /// </summary>
	public class WarehouseSettingData
	{
		#region ctor
		public WarehouseSettingData()
		{
			
		}
		#endregion
		#region MEMBER
		
		public string Id {get; set;}                //ID
		public string FacilityId {get; set;}        //施設ID
		public int Level {get; set;}                //倉庫レベル
		public int UnlockLevel {get; set;}          //解放レベル
		public int IsEnable {get; set;}             //施設が利用可能か
		public int Capacity {get; set;}             //最大格納容量
        public List<string> UpgradeMaterialIds {get; set;}  //アップグレードに必要なアイテム 0はゴールド  t.CsvPackArray = true
        public List<int> UpgradeMaterialCount {get; set;}  //アップグレードに必要なアイテム数 0はゴールド t.CsvPackArray = true

        public int FacilityModelLevel { get; set; }//施設のレベル(モデルカラー変更用)
		#endregion
	}
}
