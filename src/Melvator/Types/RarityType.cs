namespace Melvator.Types {
	/// <summary>
	/// 아이템이나 퀘스트의 희소도를 나타내는 타입이다.
	/// 별 모양 갯수로 표현됨.
	/// 특별 희귀(Srare)는 은색으로 나타냄.
	/// </summary>
	public enum RarityType {
		Normal = 0,
		Rare = 1,
		Srare = 2,
		
		EndRarity = 3,
	}
}
