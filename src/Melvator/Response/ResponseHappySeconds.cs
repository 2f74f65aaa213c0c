/*
 * Returns updated happy seconds entries, a reduce time, today's remaining count and per-key touch
 * counts for today.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseHappySeconds : ResponseBase
	{
		public ResponseHappySeconds() { }
		public List<HappySecondsInfo> UpdateHappySeconds { get; set; }
		public int ReduceTime { get; set; }
		public int HappySecondsRemainCountOnToday { get; set; }
		public Dictionary<string, int> HappySecondsTouchCountOnToday { get; set; }

		/// <summary>
		/// The same response also carries an expand material id, a New Year character, a white day
		/// box flag and the New Year map.
		/// </summary>
		public string ExpandMaterialId { get; set; }
		public int EventNewYearCharacter { get; set; }
		public bool IsGetWhiteDayRandomBox { get; set; }
		public Dictionary<int,int> EventNewYear { get; set; }
	}
}
