namespace Melvator.Model
{
	/// <summary>
	/// 掲示板クエストの納品物ひとつ: アイテムと数量
	/// </summary>
	public class BoardQuestOrderModel
	{
		public string DataId { get; set; }
		public int Count { get; set; }
	}
}
