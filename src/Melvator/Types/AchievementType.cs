namespace Melvator.Types {
	/// <summary>
	/// 업적은 2종류가 있다.
	/// 일일 퀘스트(Daily)
	/// 메인 퀘스트(Main) - 마을 건물 짓기 등
	/// </summary>
	public enum AchievementType {
		Daily = 0,
		Main = 1,
	}
}
