namespace Melvator.Model
{
	/// <summary>
	/// 掲示板クエストの種類
	/// </summary>
	public enum BoardQuestType
	{
		Normal = 0,
	}
}
