/*
 * Achievement master data. Each AchievementData row has an id, a mission type, a parameter id and
 * a list of AchievementLevelData tiers. Each tier gives a required count and its rewards in game
 * money, experience and cash, along with a deco and a code string and a scale.
 */
using System;
using System.Collections.Generic;

using Melvator.Types;
using Melvator.Schema;

namespace Melvator.Data
{
	/// <summary>
	/// マスタデータ　実績
	/// </summary>

	public class AchievementData
	{
		#region ctor
		public AchievementData()
		{

		}

		public string Id { get; set; }
		public MissionType Type { get; set; }
		public string ParamId { get; set; }
		public List<AchievementLevelData> Levels { get; set; }

		#endregion

	}
	
	
	public class AchievementLevelData
	{
		#region ctor
		public AchievementLevelData()
		{
			
		}
		
		public int Count { get; set; }
		public int GameMoney { get; set; }
		public int Exp { get; set; }
		public int Cash { get; set; }
		public string Deco { get; set; }
		public string Code { get; set; }
		public float Scale { get; set; }
		#endregion
		
	}
}
