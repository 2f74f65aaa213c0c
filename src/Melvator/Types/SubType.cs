using Melvator.Types;

namespace Melvator.Types
{
	/// <summary>
	/// 서브타입의 종류를 나타낸다.
	/// RandomBox_Normal		= 공개보물상자: 시작시 공개보물상자 3개 지급, 이후 획득가능한 일반 상자
	/// RandomBox_WhiteDay 		= 화이트데이: 화이트데이 이벤트용 보물상자
	/// RandomBox_Treasure 		= 행운보물상자: 행운보물상자. 현재는 사용하지 않음.
    /// RandomBox_ThanksGiving  = 추수감사절 보물상자
    /// RandomBox_Christmas     = 크리스마스 보물상자
    /// RandomBox_Common        = 등급: 일반
    /// RandomBox_Uncommon1     = 등급: 고급 1형
    /// RandomBox_Uncommon2     = 등급: 고급 2형
    /// RandomBox_Uncommon3     = 등급: 고급 3형
    /// RandomBox_Uncommon4     = 등급: 고급 4형
    /// RandomBox_Rare1         = 등급: 상급 1형
    /// RandomBox_Rare2         = 등급: 상급 2형
	/// </summary>
	public enum SubType
	{
		// 일반 타입 (sortOrder / 10)
		None = 0,
        RandomBox_Normal = 1,
        RandomBox_WhiteDay = 2,
        RandomBox_Green = 3,
        RandomBox_Premium = 4,
        RandomBox_Lunar = 5,
        RandomBox_ThanksGiving = 6,
        RandomBox_Christmas = 7,

        RandomBox_Common = 8,
        RandomBox_Uncommon1 = 9,
        RandomBox_Uncommon2 = 10,
        RandomBox_Uncommon3 = 11,
        RandomBox_Uncommon4 = 12,
        RandomBox_Rare1 = 13,
        RandomBox_Rare2 = 14,

        RandomBox_Halloween = 15,

		// 효과 타입 (sortOrder / 20)
		Affect_AddHappySecondCnt = 20, // 해피세컨즈 터치 횟수 +2

		// 테스트 타입 (sortOrder / 30)
		Treasure = 30, // 보물 (확률 테스트용)
	}
}
