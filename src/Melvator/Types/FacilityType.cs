namespace Melvator.Types {
	/// <summary>
	/// 시설의 종류를 나타낸다.
	/// 
	/// 첫 번째 자리(10자리)의 숫자는 시설물의 기본 종류를 나타낸다.
	/// 두 번째 자리(1의 자리)의 숫자는 UI 상의 카테고리를 나타낸다.
	/// </summary>
	public enum FacilityType {
		House = 10,
		Storage = 20,
		Field = 30,
		Factory = 40,
		FruitTree = 50,
		FruitBush = 51,
		Cage = 60,
		Livestock = 61,
		BasicObj = 170,	// 기본 요소
		Treasure = 180,	// 보물 상자
		Obstacle = 190,	// 장애물
		ObstacleArea = 200,
		Melvator = 300,
		Deco = 900,
	}
}
