/*
 * Achievement master row that adds a BeginLevel and EndLevel pair and no behavior of its own.
 */
using Melvator.Data;

/// <summary>
/// マスタデータ　デイリー毎に達成報酬レベルを遡ってチェックするための機構
/// </summary>
public class AchievementDailyData : AchievementData
{
	#region ctor
	public AchievementDailyData()
	{
		
	}
	public int BeginLevel { get; set; }
    public int EndLevel { get; set; }
	#endregion
}
