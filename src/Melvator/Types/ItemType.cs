namespace Melvator.Types {
	public enum ItemType {
		Invalid = 0,

		Deco 					= 1000,		// 장식물
		GameMoney				= 1010,		// 겜머니
		Cash					= 1020,		// 캐시
		DropletsOfFairy			= 1030,		// 요정의물방울

		Vegetable = 2010,		// 채소
		Melvator = 2020,			// 펏
		Fruit = 2030,			// 과숙
		LivestockFeed = 2040,	// 가축의 모이
		LivestockProduct = 2050,// 축산여물
		Jewel = 2060,			// 보석
		Food = 2070,			// 식료품
		Product = 2080,			// 물판

		// 확장재료(토지 확장 재료 및 데코레이션 재료)
		StorageExpansionMaterial = 3010,// 창고 확장 재료
		LandExpansionMaterial = 3020,	// 토지 확장 재료
		Logging = 3030,					// 통나무
	}
}
