namespace Melvator.Types {
	/// <summary>
	/// 추천 종류를 나타내는 타입
	/// </summary>
	public enum RecommendType {
		None = 0,
		Beginner = 1,
	}
}
