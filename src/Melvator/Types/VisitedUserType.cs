namespace Melvator.Types {
	/// <summary>
	/// 친구 마을 방문 타입
	/// </summary>
	public enum VisitedUserType {
		None = 0,
		HappySeconds = 1,
		TreeHelp = 2,
		AdvHelp = 3, // 모험 도우미
		NpcQuestHelp = 4,
	}
}
