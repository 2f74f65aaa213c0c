namespace Melvator.Types {
	/// <summary>
	/// 인앱 상품 종류 (ProductMetaData)
	/// </summary>
	public enum ProductType {
		GameMoney = 0,
		Gacha = 1,
	}
}
