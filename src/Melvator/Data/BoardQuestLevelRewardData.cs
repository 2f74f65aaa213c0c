using System.Collections.Generic;

namespace Melvator.Data
{
	/// <summary>
	/// マスターデータ　掲示板レベルごとの難易度別報酬
	/// フロントエンドマスターなのでこのクラスに記述
	/// </summary>
	public class BoardQuestLevelRewardData
	{
		#region Properties
		public string Id {get;set;}//ID
		public int Level { get; set; }//レベル
		public int MinReward { get; set; } // 報酬シート最小値
		public int MaxReward { get; set; } // 報酬シート最大値
		public float RewardF { get; set;} //レベルから算出する金銭報酬係数
		public List<int> CntProbability { get; set; } // 品目数毎の確率
		public List<int> ItemCandidateProbability { get; set; } // 品目抽選確率

		public int VegetableMaxCount { get; set; } // 野菜最大数
		public int FoodMaxCount { get; set; } // 加工食品最大数
		public int FruitMaxCount { get; set; } // 果物最大数
		public int LiveStockProductMaxCount { get; set; } // 畜産品最大数

		public int GameMoneyMinRate { get; set; } // ゲームマネー下限報酬比率
		public int GameMoneyMaxRate { get; set; } // ゲームマネー最大報酬比率

  		/// <summary>
		/// 衛土ポイント抽選重み
		/// </summary>
        public List<int> MelvatorPointWeight { get; set; }
		#endregion
	}
}
