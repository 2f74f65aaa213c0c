/*
 * Common result object of a game action: a ResultType plus the experience, levels, currencies,
 * items, missions and other changes the action caused, with normal and event-driven amounts kept
 * apart. The Newtonsoft.Json attributes give numeric fields a default of 0 and collection fields a
 * default of null. Values equal to that default are left out when written, and a field missing
 * from the JSON is set to that default when read. The Set helpers add counts per id and create
 * their dictionary when it is null. A ResultType converts implicitly into a bare response, so a
 * method can return an error code directly.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using System.Collections.Generic;

namespace Melvator.Response
{
    public class ResponseBase
    {
        /// <summary>
        /// The parameterless form starts as Invalid, so a response counts as an error until Result
        /// is set to OK.
        /// </summary>
        public ResponseBase() : this(ResultType.Invalid) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="Melvator.Response.ResponseBase"/> class.
        /// </summary>
        /// <param name="resultType">Result type.</param>
        public ResponseBase(ResultType resultType)
        {
            // Only these seven collections are created here; EventEarnCurrency,
            // EventSpendCurrency, both MelvatorPoint maps and BoardQuestList start null.
            Result = resultType;
            EventEarnedItem = new List<DataInfo>();
            EventSpendItem = new List<DataInfo>();
            CheckMissions = new List<MissionInfo>();
            EarnItem = new Dictionary<string, int>();
            SpendItem = new Dictionary<string, int>();
            EarnCurrency = new Dictionary<string, int>();
            SpendCurrency = new Dictionary<string, int>();
        }
		/// <summary>
		/// 응답 타입 처리 결과.
		/// </summary>
		public ResultType Result
		{
			// Result has no default-value handling, so it is always written, and a reply without
			// it keeps the constructor's Invalid value, which IsError reports as an error.
			get;
			set;
		}

        /// <summary>
        /// With no JSON attributes, a null UserSchema is still written out.
        /// </summary>
        public UserSchema UserSchema
        {
            get;
            set;
        }

        /// <summary>
        /// Rule for the int fields below: a 0 is left out of the output, and a missing field reads
        /// as 0.
        /// </summary>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnedExp
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnedLevel
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnedGameMoney
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int SpendGameMoney
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EarnedCash
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int SpendCash
        {
            get;
            set;
        }

        /// <summary>
        /// An absent Info reads as null, so readers must check it before use.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public UserInfoModel Info
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int IncrExp
        {
            get;
            set;
        }

        //--------------------
        /// <summary>
        /// 이벤트에 의해 경험치 획득량 (SDO)
        /// </summary>
        /// <value>The event earned exp.</value>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventEarnedExp
        {
            get;
            set;
        }

        /// <summary>
        /// 이벤트에 의해 레벨업 된 횟수 (SDO)
        /// </summary>
        /// <value>The event earned level.</value>
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventEarnedLevel
        {
            get;
            set;
        }

        /// <summary>
        /// 획득 재화
        /// </summary>
        /// <value>The earn currency.</value>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> EarnCurrency
        {
            // The constructor's empty dictionary is still written, since only null matches the
            // declared default; a reply that omits the field sets it back to null, which is why
            // SetEarnCurrency checks for null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the spend currency.
        /// </summary>
        /// <value>The spend currency.</value>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> SpendCurrency
        {
            get;
            set;
        }

        /// <summary>
        /// 이벤트에 의한 획득 재화
        /// </summary>
        /// <value>The event earn currency.</value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public Dictionary<string, int> EventEarnCurrency
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the event spend currency.
        /// </summary>
        /// <value>The event spend currency.</value>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public Dictionary<string, int> EventSpendCurrency
        {
            get;
            set;
        }

        /// <summary>
        /// Starts null and has no Set helper; only deserialization or direct assignment fills it.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public Dictionary<string, int> EventEarnedMelvatorPoint
        {
            get;
            set;
        }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> EventSpendMelvatorPoint
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventEarnedGameMoney
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventSpendGameMoney
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventEarnedCash
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int EventSpendCash
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public int EventEarnedCashShopBonusTicket
        {
            get;
            set;
        }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public int EventSpendCashShopBonusTicket
        {
            get;
            set;
        }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, int> EarnItem
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public Dictionary<string, int> SpendItem
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the id-to-count dictionaries, the DataInfo lists have no helper that adds to
        /// them.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public List<DataInfo> EventEarnedItem
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public List<DataInfo> EventSpendItem
        {
            get;
            set;
        }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(null)]
        public List<MissionInfo> CheckMissions
        {
            get;
            set;
        }

        //--------------------
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public string CapacityFullWarehouseId
        {
            get;
            set;
        }

        /// <summary>
        /// Starts null in the constructor, so it stays null unless a reply supplies it or code
        /// assigns it.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public Dictionary<string, BoardQuestModel> BoardQuestList
        {
            get;
            set;
        }

        /// <summary>
        /// Adds to any existing count instead of replacing it: SetEarnItem("a", 3) followed by
        /// SetEarnItem("a", 2) leaves 5. A negative count subtracts, sums wrap past int.MaxValue in
        /// the default unchecked context, and a null itemId makes the Dictionary throw.
        /// </summary>
        public void SetEarnItem( string itemId, int count )
        {
            if ( EarnItem == null )
            {
                EarnItem = new Dictionary<string, int>();
            }
            if (EarnItem.ContainsKey( itemId ))
            {
                EarnItem[itemId] += count;
            }
            else
            {
                EarnItem[itemId] = count;
            }
        }

        /// <summary>
        /// Same adding rule as SetEarnItem, applied to SpendItem.
        /// </summary>
        public void SetSpendItem(string itemId, int count )
        {
            if (SpendItem == null)
            {
                SpendItem = new Dictionary<string, int>();
            }
            if (SpendItem.ContainsKey( itemId ))
            {
                SpendItem[itemId] += count;
            }
            else
            {
                SpendItem[itemId] = count;
            }
        }

        /// <summary>
        /// Same adding rule, applied to EarnCurrency, which may be null after deserialization.
        /// </summary>
        public void SetEarnCurrency(string itemId, int count )
        {
            if (EarnCurrency == null)
            {
                EarnCurrency = new Dictionary<string, int>();
            }
            if (EarnCurrency.ContainsKey( itemId ))
            {
                EarnCurrency[itemId] += count;
            }
            else
            {
                EarnCurrency[itemId] = count;
            }
        }

        /// <summary>
        /// Same adding rule, applied to SpendCurrency.
        /// </summary>
        public void SetSpendCurrency(string itemId, int count )
        {
            if (SpendCurrency == null)
            {
                SpendCurrency = new Dictionary<string, int>();
            }
            if (SpendCurrency.ContainsKey( itemId ))
            {
                SpendCurrency[itemId] += count;
            }
            else
            {
                SpendCurrency[itemId] = count;
            }
        }

        /// <summary>
        /// Same adding rule; EventEarnCurrency starts null, so the first call always creates it.
        /// </summary>
        public void SetEventEarnCurrency(string itemId, int count )
        {
            if (EventEarnCurrency == null)
            {
                EventEarnCurrency = new Dictionary<string, int>();
            }
            if (EventEarnCurrency.ContainsKey( itemId ))
            {
                EventEarnCurrency[itemId] += count;
            } else
            {
                EventEarnCurrency[itemId] = count;
            }
        }

        /// <summary>
        /// Same adding rule; EventSpendCurrency also starts null.
        /// </summary>
        public void SetEventSpendCurrency(string itemId, int count )
        {
            if (EventSpendCurrency == null)
            {
                EventSpendCurrency = new Dictionary<string, int>();
            }
            if (EventSpendCurrency.ContainsKey( itemId ))
            {
                EventSpendCurrency[itemId] += count;
            } else
            {
                EventSpendCurrency[itemId] = count;
            }
        }

        public bool IsError()
        {
            // Any result other than OK, including the Invalid default, counts as an error.
            return Result != ResultType.OK;
        }

        /// <summary>
        /// The new response gets the constructor's empty collections and leaves every other field
        /// at its default.
        /// </summary>
        public static implicit operator ResponseBase( ResultType resultType )
        {
            return new ResponseBase() { Result = resultType };
        }
    }
}
