namespace Melvator.Data
{
    /// <summary>
    /// クエストマスタデータ
    /// </summary>
    public class BoardQuestData
    {
        public int Id {get; set;}               //掲示板ID
		public int Level {get; set;} 			//レベル
		public int LevelOffset {get; set;}		//レベルからの許容プラス値 プラス５ならレベル5なら１０まで（５もＯＫ）
		public int RefreshMax {get; set;}		//総数制限
		
		public int EasyProb {get; set;}			//easyの出現確率
		public int NormalProb{ get; set;}		//normalの出現確率
		public int HardProb {get; set;}			//hardの出現確率

		//クエストを納品するときに、要求量を計算するときに利用されるパーセント減らす
		//通常90％　掲示板、おつかいは100%
		public int QuantityPercent {get; set;} 

    }
}
