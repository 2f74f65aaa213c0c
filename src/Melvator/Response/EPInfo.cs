namespace Melvator.Response
{
	/// <summary>
	/// 수확 축제에 낸 아이템 한 가지의 EP: 기본 EP 와 개수 보너스, 부스트 장식 보너스.
	/// </summary>
	public class EPInfo
	{
		public EPInfo() { }

		public string DataId { get; set; }
		public int Count { get; set; }
		public int EPBasic { get; set; }
		public int EPSubmit { get; set; }
		public int EPBoostDeco { get; set; }
	}
}
