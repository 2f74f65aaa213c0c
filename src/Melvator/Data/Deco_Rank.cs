namespace Melvator.Data
{
	/// <summary>
	/// 장식의 등급. 1~3 은 별이 없고, 4 부터 별이 하나씩 늘어난다.
	/// 특별 희귀(SRare) 이상은 선물할 수 없다.
	/// </summary>
	public enum Deco_Rank
	{
		Rare = 4,
		SRare = 5,
	}
}
