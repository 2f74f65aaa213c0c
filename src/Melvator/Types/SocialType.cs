namespace Melvator.Types {
	/// <summary>
	/// SSO의 종류를 나타내는 타입
	/// </summary>
	public enum SocialType {
		None = -1,
		GUEST = 0,
		GOOGLE = 2,
		FACEBOOK = 3,
	}
}
