namespace Melvator.Types
{
	/// <summary>
	/// 스토리 데이터(StoryData)의 스토리 종류. 값은 스토리 표의 번호를 그대로 쓴다.
	/// </summary>
	public enum StoryType
	{
	}
}
