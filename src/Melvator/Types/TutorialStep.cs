namespace Melvator.Types {
	/// <summary>
	/// 튜토리얼 단계. 값은 서버에 기록되는 단계 번호이고, 이름은 TutorialAction 에서 그 단계를 처리하는 메소드 이름이다.
	/// 1 ~ 15 는 첫 농장의 도입부로 한꺼번에 스킵할 수 있다.
	/// </summary>
	public enum TutorialStep {
		Intro_1 = 1,
		Intro_2 = 2,
		Intro_3 = 3,
		FeedingChickens = 4,
		BuildingFeedMill = 5,
		ProduceChickenFeed = 6,
		AddingFields = 7,
		BuildingOven = 8,
		InputName = 15,
		HappySeconds = 100,
		RoadsideShopPrepare = 110,
		RoadsideShopAds = 120,
		RoadsideShop = 130,
		Adv = 140,
		FruitTree = 150,
		Follow = 160,
		MelvatorFeed = 170,
		DestroyObstacle = 180,
		BuildingMove = 190,
		End = 10010,
	}
}
