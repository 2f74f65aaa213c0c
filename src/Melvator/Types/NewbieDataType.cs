namespace Melvator.Types
{
	/// <summary>
	/// 뉴비 이벤트 데이터의 종류: 미션 또는 보상.
	/// </summary>
	public enum NewbieDataType
	{
		Mission = 0,
		Reward = 1,
	}
}
