namespace Melvator.Data
{
	/// <summary>
	/// クエスト難易度マスタ
	/// </summary>
	public class BoardQuestDifficultyData
	{
		public string Id {get;set;}//クエストナンバー
		public int Level {get; set;}
		public int MinDifficulty {get; set;}//最低難易度値
		public int MaxDifficulty {get; set;}//最高難易度値
	}
}
