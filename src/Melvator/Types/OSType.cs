namespace Melvator.Types {
	/// <summary>
	/// OS 종류를 나타내는 타입
	/// </summary>
	public enum OSType {
		Editor = 0,
		Android = 1,
		IOS = 2,
	}

}
