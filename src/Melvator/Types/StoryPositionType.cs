namespace Melvator.Types
{
	/// <summary>
	/// 스토리에서 말하는 NPC 의 위치.
	/// </summary>
	public enum StoryPositionType
	{
		Left = 0,
		Right = 1,
	}
}
