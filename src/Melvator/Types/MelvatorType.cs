/*
 * Model variants: a base plus colour, wing and drill kinds numbered 0 to 15. Count is 16, which
 * equals the number of variants declared before it.
 */
namespace Melvator.Types {
	/// <summary>
	/// 종류를 나타낸다.
	/// MelvatorType.Model에 사용됨.
	/// </summary>
	public enum MelvatorType {
		Base = 0,
		Red1 = 1,
		Red2 = 2,
		Red3 = 3,
		Blue1 = 4,
		Blue2 = 5,
		Blue3 = 6,
		Yellow1 = 7,
		Yellow2 = 8,
                Yellow3 = 9,
                Wing1 = 10,
                Drill1 = 11,
                White1 = 12,
                White2 = 13,
                Black1 = 14,
                Black2 = 15,

		Count = 16,
	}
}
