/*
 * Holds a player's profile, level, currencies and payment and block timestamps as a JSON model.
 * Fields marked DefaultValueHandling.Ignore are left out of the output while they still equal
 * their DefaultValue, which keeps fresh or unpaid accounts small. Name, level, experience and cash
 * use the Anti-Cheat Toolkit's obscured types. Their plain values are read back through implicit
 * conversion, as in Cash. Experience caps come from the per-level table in ConstData.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

using Melvator.Data;
using Melvator.Farm;

namespace Melvator.Model
{
	public class UserInfoModel
	{
		/// <summary>
		/// Starts a new player at level 1 with zero currencies and empty strings rather than nulls.
		/// LastAdvertiseAt, StickerCount, CashShopBonusTicket and IsProfileCustomized are not set
		/// here and keep their type defaults of 0 or false.
		/// </summary>
		public UserInfoModel()
		{
			Name = string.Empty;
			Comment = string.Empty;
			ProfileUrl = string.Empty;
			JoinAt = 0;
			Level = 1;
			Exp = 0;
			GameMoney = 0;
			FreeCash = 0;
			PaidCash = 0;
			FairyDrop = 0;
            GachaTicket = 0;
            SlotTicket = 0;
			GiftCoin = 0;
			MelvatorPoint = new Dictionary<string, int>();

			LastBoardQuestAt = 0;
			LastPurchaseCashAt = 0;
			PurchaseAmount = 0;
			FirstPaidAt = 0;
			LastPaidAt = 0;
			TotalPaymentCount = 0;

			BlockedAt = 0;
			BlockedReason = string.Empty;
		}

		/// <summary>
		/// Obscured types keep the value encoded in memory, and code reads it as a plain string or
		/// int through implicit conversion.
		/// </summary>
		public ObscuredString Name{ get; set;}
		public ObscuredString Comment{ get; set;}
		public ObscuredString ProfileUrl{ get; set;}
		public long JoinAt{ get; set;}
		public ObscuredInt Level{ get; set;}
		public ObscuredInt Exp{ get; set;}
		public ObscuredInt GameMoney{ get; set;}
		public ObscuredInt FreeCash{ get; set;}
		public ObscuredInt PaidCash{ get; set;}

		/// <summary>
		/// Ignore only affects writing: a 0 here is omitted from the JSON, and reading JSON without
		/// the key leaves the constructor's value in place.
		/// </summary>
		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long FirstPaidAt{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long LastPaidAt{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long TotalPaymentCount{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int FairyDrop{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int GachaTicket{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int SlotTicket{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int GiftCoin{ get; set;}

		/// <summary>
		/// The constructor sets an empty dictionary, not null, so the null default never matches a
		/// new object and an empty map is still written.
		/// </summary>
		[DefaultValue(null)]
		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		public Dictionary<string, int> MelvatorPoint{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long LastBoardQuestAt{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long LastAdvertiseAt{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long LastPurchaseCashAt{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int PurchaseAmount{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public long BlockedAt{ get; set;}

		/// <summary>
		/// Matches the empty string set in the constructor, so an account that was never blocked
		/// omits this key.
		/// </summary>
		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue("")]
		public string BlockedReason{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int StickerCount{ get; set;}

		[JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
		[DefaultValue(0)]
		public int CashShopBonusTicket{ get; set; }

        /// <summary>
        /// Derived and never stored: 30 free plus 20 paid gives 50.
        /// </summary>
        [JsonIgnore]
        public int Cash{ get { return FreeCash + PaidCash; } }

        [JsonProperty (DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(false)]
        public bool IsProfileCustomized{ get; set; }

        /// <summary>
        /// Looks up the current Level in ConstData.Instance.Player and returns 0 when that level
        /// has no row.
        /// </summary>
        public int GetExpMax(){
			PlayerData data;
			if(!ConstData.Instance.Player.TryGetValue(this.Level, out data))
				return 0;
			return data.Exp;
		}

        public int GetExpMaxAtLevel(int level){
			PlayerData data;
			if(!ConstData.Instance.Player.TryGetValue(level, out data))
				return 0;
			return data.Exp;
		}

		/// <summary>
		/// Replaces both balances outright rather than adding to them, so callers pass totals.
		/// </summary>
		public void UpdateCashInfo(int freeCash, int paidCash){
			FreeCash = freeCash;
			PaidCash = paidCash;
		}
	}
}
