namespace Melvator.Types {
	/// <summary>
	/// 화폐의 종류를 나타낸다.
	/// GameMoney : 겜머니
	/// Cash : 무료 캐쉬
	/// FairyDrop : 요정의 눈물
	/// </summary>
	public enum CurrencyType {
		None = 0,
		GameMoney = 1,
		Cash = 2,
		FairyDrop = 3,
		GachaTicket = 4,
		GiftCoin = 5,
		SlotTicket = 6,
		MelvatorPoint = 7,
		CashShopBonusTicket = 8,
        GiftCoinLetter = 9,
	}
}
