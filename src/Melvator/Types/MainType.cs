using Melvator.Types;

namespace Melvator.Types
{
	/// <summary>
	/// 메인타입의 종류를 나타낸다.
	/// 보물상자는 모두 RandomBox이며, 세부타입에서 구분한다.
	/// </summary>
	public enum MainType
	{
		None = 0,
		RandomBox = 1,
		Affect = 2,
	}
}
