/*
 * Holds one board quest as read from and written to JSON with Newtonsoft.Json: the items it asks
 * for, its timing and its rewards. It can check a user's inventory to see whether every order is
 * met. RewardMelvatorPoint and Type are left out of the JSON when they equal their declared
 * defaults, null and Normal.
 */
using Melvator.Schema;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Melvator.Model
{
	public class BoardQuestModel
	{
        #region server fields

        public int NameKey1{ get; set; }
        public int NameKey2{ get; set; }

        public List<BoardQuestOrderModel> Orders{ get; set; }
		public long DeletedAt{ get; set; }
		public int RegenTime{ get; set; }

		public int RewardGameMoney{ get; set; }
		public int RewardExp{ get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, int> RewardMelvatorPoint{ get; set; }

		public string Next { get; set; }

        [DefaultValue(BoardQuestType.Normal)]
        [JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		public BoardQuestType Type{ get; set; }
        #endregion

		/// <summary>
		/// A null Orders list counts as not completed, but an empty list returns true. Each order
		/// compares the user's count for its DataId with its Count, so holding 3 of an item whose
		/// order asks for 5 returns false at once. Nothing is consumed.
		/// </summary>
		public bool IsCompleted(UserSchema user){
			if(this.Orders == null) return false;
			foreach(var order in this.Orders){
				int count = user.GetItemCount(order.DataId);
				if(count < order.Count) return false;
			}
			return true;
		}
    }
}
