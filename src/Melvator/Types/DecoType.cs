namespace Melvator.Types
{
	/// <summary>
	/// UI 상의 잡화점 카테고리입니다.
	/// </summary>
	public enum DecoType
	{
		None = 0,
		Table,		// 테이블
		Chair,		// 의자
		Shelf,		// 선반
		Road,		// 도로
		Fence,		// 펜스
		Flower,		// 장식화분
		Tree,		// 나무
		Bed,		// 침대
		Waterpool,	// 연못
		Etc,		// 기타
		Landmark,	// 랜드마크
		Floor,		// 잔디
		Lamp,
		Topiary,	// 토피어리 (Cover: Hedge, Hedge-wall)
	}
}
