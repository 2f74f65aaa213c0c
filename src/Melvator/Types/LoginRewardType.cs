namespace Melvator.Types {
	/// <summary>
	/// 로그인 보상(로그인 구체구) 종류
	/// </summary>
	public enum LoginRewardType {
		Normal = 0, // 일상
		NewUser = 1, // 신규 유저
		ReturnedUser = 2, // 복귀 유저
	}
}
