namespace Melvator.Types {
	/// <summary>
	/// 스토어 종류를 나타내는 타입
	/// GlobalStore에서 사용함.
	/// </summary>
	public enum StoreType {
		AppStore = 0,
		GooglePlay = 1,
	}
}
