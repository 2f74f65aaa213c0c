namespace Melvator.Types {
	/// <summary>
	/// 이벤트 타입
	/// 순위를 내는 방식을 정의함.
	/// </summary>
	public enum EventRankingType {
		World = 0,
		Group = 1,
	}
}
