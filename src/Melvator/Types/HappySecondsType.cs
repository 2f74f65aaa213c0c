namespace Melvator.Types
{
	/// <summary>
	/// 해피초 이벤트의 종류. Ex 는 Ex* 단축 시간을 쓴다.
	/// </summary>
	public enum HappySecondsType
	{
		Normal = 0,
		Ex = 1,
	}
}
