using System;

namespace Melvator.Types {
	/// <summary>
	/// OS 종류를 나타내는 타입
	/// </summary>
	[Flags]
	public enum OSCondition {
		None = 0,
		Editor = 0x01,
		Android = 0x02,
		IOS = 0x4,
		ALL = -1,
	}
}
