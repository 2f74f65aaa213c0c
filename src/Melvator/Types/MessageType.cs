namespace Melvator.Types
{
	/// <summary>
	/// 메시지의 종류를 나타낸다.
	/// Normal : 일반 텍스트
	/// Start : 교역 시작
	/// Offer : 선물(ItemId에 선물 내용이 들어감)
	/// </summary>
	public enum MessageType
	{
		Normal = 0,
		Reject = 1,
		Start = 2,
		Offer = 3,
	}
}
