namespace Melvator.Types {
	/// <summary>
	/// 유저 국가 구분 플래그
	/// </summary>
	public enum RegionType {
		Korea = 0,
		Japan = 1,
	}
}
