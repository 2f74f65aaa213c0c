/*
 * Holds one adventure quest order: the item and count it needs, its rewards, its completion state
 * and helper info, serialized with Newtonsoft.Json.
 */
namespace Melvator.Struct
{
	public class AdvQuestPartInfo
	{
		public AdvQuestPartInfo ()
		{
			this.IsCompleted = false;
			this.HelpedUserInfo = new UserPartInfo();
		}
		public string DataId { get; set; }
		public int Count { get; set; }

		public int RewardExp { get; set; }

		public int RewardGameMoney { get; set; }

		/// <summary>
		/// The default of false is left out of the JSON and restored when the field is absent.
		/// </summary>
		[Newtonsoft.Json.JsonProperty (DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.IgnoreAndPopulate), System.ComponentModel.DefaultValueAttribute (false)]
		public bool IsCompleted { get; set; }

		[Newtonsoft.Json.JsonProperty (DefaultValueHandling=Newtonsoft.Json.DefaultValueHandling.IgnoreAndPopulate)]
		[System.ComponentModel.DefaultValueAttribute ((string)null)]
		public UserPartInfo HelpedUserInfo { get; set; }
	}
}
