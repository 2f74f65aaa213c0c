/*
 * Plain data classes for master-table rows, filled from JSON by Newtonsoft.Json, plus a small
 * loader and an event-data holder. `JsonStore.Load<T>` turns a type into a store of its rows. It
 * reads from a file named after the type unless a name is given. `EventConstData` is a lazily
 * built singleton whose constructor loads eight such stores. `ReloadInstance` swaps that singleton
 * for a fresh one. Besides `FindByMappedId`, `HasStory`, `FacilityId`, `ToString` and the
 * `AreaPositionData` equality pair, the classes only hold values. Nested row types such as
 * `CountData`, `SalesPrice` and `AreaPositionData` appear as list elements inside the larger rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using Newtonsoft.Json;
using Melvator.Data;
using Melvator.Types;
using Melvator.Struct;
	
namespace Melvator.Data
{
    /// <summary>
    /// One item row. `Materials` lists the ingredients as id/count pairs; each `CountData` pairs a
    /// `DataId` with how many of it are needed.
    /// </summary>
    public class ItemData
    {
        public string Id { get; set; }
        public ItemType Type { get; set; }
        public int Rank { get; set; }
        public string FacilityId { get; set; }
        public int FacilityLevel { get; set; }
        public int UnlockLevel { get; set; }
        public int ProductionLevel { get; set; }
        public List<CountData> Materials { get; set; }
        public int ProductionTime { get; set; }
        public int ProductionExp { get; set; }

        public int InstantCash { get; set; }
        public int Cash { get; set; }
        public int TimeCash { get; set; }

        /// <summary>
        /// `IgnoreAndPopulate` with `DefaultValue(0)` lets the JSON omit this key: a row without it
        /// is given the default when read, and a value equal to the default is left out when
        /// written. The same pattern covers the three properties below.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public float MelvatorPoint { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public float MelvatorPoint2 { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public float MelvatorPoint3 { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(0)]
        public float MelvatorPoint4 { get; set; }

        public int GameMoneyMin { get; set; }
        public int GameMoneyMax { get; set; }
        public int GameMoneyDefault { get; set; }

        public int MelvatorEnergy { get; set; }
        public int MelvatorExp { get; set; }

        public int MelvatorFeedWeight { get; set; }
        public int EnablePresent { get; set; }
        public ItemGiftType GiftType { get; set; }
        public int IsEnable { get; set; }
        public int Worth { get; set; }
        public int NpcMin { get; set; }
        public int NpcMax { get; set; }
    }

	/// <summary>
	/// Mapping row stored as a value in the `ConstData.Instance.ItemMapping` dictionary, where it
	/// links the dictionary key to `IdMapped`.
	/// </summary>
	public class ItemMappingData 
	{
		public string Id { get; set; }
		public string IdMapped { get; set; }

		/// <summary>
		/// Reverse lookup: walks every entry of `ItemMapping` and returns the dictionary key, not
		/// the row's `Id` property, of the first value whose `IdMapped` equals `id` by
		/// `string.Equals`, so case matters. If several rows map to the same id, which key wins
		/// depends on dictionary enumeration order. A null `id` never matches, and no match gives
		/// `string.Empty` rather than null, so callers should test with `string.IsNullOrEmpty`.
		/// </summary>
		public static string FindByMappedId(string id) 
		{
			foreach(KeyValuePair<string, ItemMappingData> data in ConstData.Instance.ItemMapping) 
			{
				if(data.Value.IdMapped.Equals(id)) 
					return data.Key;
			}

			return string.Empty;
		}
	}

	public class MelvatorRewardData
	{
		public string Id { get; set; }
		public string MelvatorId { get; set; }
		public ObjectType RewardType { get; set; }
		public string RewardId { get; set; }
		public int RewardCount { get; set; }
		public int Exp { get; set; }
		public int Weight { get; set; }
	}

    public class CurrencyData
    {
		public string Id { get; set; }
        public CurrencyType Type { get; set; }
    }

	public class VariousItemTypeData
	{
		public string Id { get; set; }
		public MainType MainType { get; set; }
		public SubType SubType { get; set; }
		public int SubTypeValue { get; set; }
	}

    /// <summary>
    /// Bridge row keyed by an int `Id`, unlike most rows here, which use string ids.
    /// </summary>
    public class FarmBridgeData
    {
        public int Id { get; set; }

        public int Col { get; set; }
        public int Row { get; set; }

        public int UnlockLevel { get; set; }

        public int GameMoney { get; set; }
        public int Cash { get; set; }

        public string MelvatorPointId { get; set; }
        public int MelvatorPoint { get; set; }    // Deco_Rank

        public int Time { get; set; }

        public int AreaCol { get; set; }
        public int AreaRow { get; set; }
        public int AreaColSize { get; set; }
        public int AreaRowSize { get; set; }
        public int AreaIdMin { get; set; }
        public int AreaIdMax { get; set; }
    }

    public class FarmAreaUnlockData
    {
		public string Id { get; set; }
		public int UnlockLevel { get; set; }
		public List<CountData> Materials { get; set; }
    }

    public class SalesInformationData
    {
		public string Id { get; set; }
		public ShopType ShopType { get; set; }
		public string ObjectId { get; set; }
		public int UnlockLevel { get; set; }
		public int MaxCount { get; set; }
		public List<SalesPrice> PriceInfo { get; set; }
		public int BuildExp { get; set; }
		public int IsEnable { get; set; }
		public string OpenDate { get; set; }
		public string CloseDate { get; set; }
    }
}

/// <summary>
/// Declared outside any namespace, so it is reachable from every namespace without a using
/// directive.
/// </summary>
public class GameMoneyShopData
{
    public string Id { get; set; }
    public string ProductId { get; set; }
    public RegionType Region { get; set; }
    public int GameMoney { get; set; }
    public int BonusGameMoney { get; set; }
}
    
namespace Melvator.Data
{
    public class RoadsideShopData
    {
		public string Id { get; set; }
		public int Level { get; set; }
		public int KakaoInvite { get; set; }
		public int FriendsCount { get; set; }
		public int Cash { get; set; }
    }

    public class GachaData 
    {
        public string Id { get; set; }
        public int DisplayOrder { get; set; }
        public string OpenDate { get; set; }
        public string CloseDate { get; set; }
        public string DisappearDate { get; set; }
        public bool IsPermanent { get; set; }

        public string MainImgFilename { get; set; }
        public string BigImgFilename { get; set; }
        public string MiniImgFilename { get; set; }

        public string EffectColor1 { get; set; }
        public string EffectColor2 { get; set; }

        public int FirstFree { get; set; }
        public int Cash { get; set; }
        public int CashMany { get; set; }
        public int ManyCount { get; set; }
        public int SaleCash { get; set; }
        public int TicketPrice { get; set; }

        public int SrareWeightFree { get; set; }
        public int RareWeightFree { get; set; }
        public int NormalWeightFree { get; set; }
        public int SrareWeight { get; set; }
        public int RareWeight { get; set; }
        public int NormalWeight { get; set; }

        public int PeakNum { get; set; }
        public int MelvatorPoint { get; set; }
        public int MelvatorPoint2 { get; set; }
        public int MelvatorPoint3 { get; set; }
        public int MelvatorPoint4 { get; set; }
        public List<int> SrareWeightMany { get; set; }
        public List<int> RareWeightMany { get; set; }
    }

	public class GachaItemData
	{
		public string Id { get; set; }
		public string GachaId { get; set; }
		public string DataId { get; set; }
		public RarityType Rarity { get; set; }
		public int Count { get; set; }
		public int Weight { get; set; }
	}

	public class InviteRewardData
	{
		public string Id { get; set; }
		public int InviteCount { get; set; }
		public ObjectType RewardType { get; set; }
		public string RewardId { get; set; }
		public int RewardCount { get; set; }
	}

	public class StoryData
	{
		public string Id { get; set; }
		public string Next { get; set; }
		public StoryType Type { get; set; }

		public string CharacterIdLeft { get; set; }

		public string CharacterIdRight { get; set; }

		public StoryPositionType Talker { get; set; }
		public StoryBalloonType Balloon { get; set; }
		public StoryIconType Icon { get; set; }
		public StoryEmotionType Emotion { get; set; }
		public string Quake { get; set; }
		public string FadeIn { get; set; }
		public string FadeOut { get; set; }
		public string BGM { get; set; }
		public string SE { get; set; }
	}

	/// <summary>
	/// Adds no members to `StoryData`. As a separate type,
	/// `JsonStore.Load&lt;TutorialStoryData&gt;()` with no name reads `TutorialStoryData.qlt`
	/// instead of `StoryData.qlt`, so the tutorial rows live in their own store.
	/// </summary>
	public class TutorialStoryData : StoryData { }

	public class GiftBoxData
	{
		public string Id { get; set; }
		public ObjectType RewardType { get; set; }
		public string RewardId { get; set; }
		public int RewardCount { get; set; }
        public int Weight { get; set; }
	}
	
	public class RecommendData
	{
		public string Id { get; set; }
		public RecommendType Type { get; set; }
		public int Level { get; set; }
		public string ProductId { get; set; }
		public int DurationTime { get; set; }
		public int OriginalPrice { get; set; }
		public int Discount { get; set; }

		public int Cash { get; set; }
		public int GameMoney { get; set; }
		/// <summary>
		/// Bundle contents as id/count pairs, in the same shape as the `Materials` lists.
		/// </summary>
		public List<CountData> Items { get; set; }
	}

    public class PromotionalGiftData
    {
		public string Id { get; set; }
        public string Condition { get; set; }
        public string Sender { get; set; }
        public string Message { get; set; }
        public List<DataInfo> Gifts { get; set; }
    }

	public class HappySecondsData
	{
		public string Id { get; set; }
		public HappySecondsType Type { get; set; }
		public string BeginDate { get; set; }
		public string EndDate { get; set; }
		public int VisitLimit { get; set; }
		public int TouchLimit { get; set; }
		public int ExSrareTime { get; set; }
		public int ExRareTime { get; set; }
		public int ExNormalTime { get; set; }
		public int SrareTime { get; set; }
		public int RareTime { get; set; }
		public int NormalTime { get; set; }
		public int ExSRareCooltime { get; set; }
		public int ExRareCooltime { get; set; }
		public int ExNormalCooltime { get; set; }
		public int SRareCooltime { get; set; }
		public int RareCooltime { get; set; }
		public int NormalCooltime { get; set; }
	}

    public class ExpandMaterialBasicData
    {
        public int Level { get; set; }
        public float BProb { get; set; }
        public float HSProb { get; set; }
        public int Time { get; set; }
    }

    public class ExpandMaterialWeightData
    {
		public string Id { get; set; }
        public ExpandMaterialCategory Category { get; set; }
        public ExpandMaterialType Type { get; set; }
		public string ItemId { get; set; }
        public int Level { get; set; }
        public int Weight { get; set; }
    }

	public class ExpandMaterialProbData
	{
		public int Level { get; set; }
		public int SL { get; set; }
		public int SM { get; set; }
		public int LL { get; set; }
		public int LM { get; set; }
	}

    public class QuestData
    {
        public string Id { get; set; }
        public string NextId { get; set; }
        public string Type { get; set; }
        public int UnlockLevel { get; set; }
        public List<QuestMissionData> Missions { get; set; }
        public int RewardGameMoney { get; set; }
        public int RewardExp { get; set; }
        public string RewardItemId { get; set; }
        public int RewardItemCount { get; set; }
        public string Portrait { get; set; }
    }

	public class NpcRoadsideShopData
	{
		public string Id { get; set; }
		public int Weight { get; set; }
		public List<ItemType> ItemTypes { get; set; }
	}

	public class FarmNpcData
	{
		public string Id { get; set; }
		public int Level { get; set; }
		public int RoadsideShop { get; set; }
		public string ProfileUrl { get; set; }
	}

	public class LoginRewardData
	{
		public string Id {  get; set; }
		public int Day { get; set; }
		public ObjectType RewardType { get; set; }
		public LoginRewardType LoginRewardType { get; set; }
		public string RewardId { get; set; }
		public int RewardCount { get; set; }
	}

	public class LoginMonthlyRewardData
	{
		public string Id { get; set; }
		public int GroupNumber { get; set; }
		public int Day { get; set; }
		public ObjectType RewardType { get; set; }
		public string RewardId { get; set; }
		public int RewardCount { get; set; }
	}

	public class RandomBoxRewardData
	{
		public string Id { get; set; }
		public ObjectType RewardType { get; set; }
		public string RewardId { get; set; }
		public int RewardCount { get; set; }
		public int Weight { get; set; }
        /// <summary>
        /// The enum type shares its name with `VariousItemTypeData.SubType`; both use the `SubType`
        /// enum from the imported namespaces.
        /// </summary>
        public SubType SubType { get; set; }    // 표정 Hide
        public int LogicIdx { get; set; }
	}

	/// <summary>
	/// Product row whose `Id` is a `long`, while the other rows in this file use `string` or `int`
	/// ids.
	/// </summary>
	public class ProductMetaData 
	{
		public long Id { get; set; }
		public ProductType ProductType { get; set; }
		public string ProductId { get; set; }
		public RegionType Region { get; set; }

        /// <summary>
        /// Builds a one-line summary, for example Id 12, ProductId "p1" and Region KR give "Id: 12,
        /// ProductId: p1, Region: KR". `Region` prints through its enum name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Id: {0}, ProductId: {1}, Region: {2}", Id, ProductId, Region);
        }
    }

	public class QltonsData
	{
		public string Id { get; set; }
		public string DataId { get; set; }
		public int Level { get; set; }
		public int Exp { get; set; }
		public int Energy { get; set; }
		public SkillType Type { get; set; }  // Power => Type 형으로 변경
		public List<float> Power { get; set; }
		public int Time { get; set; }
		public int SpendEnergy { get; set; }
		public int EarnExp { get; set; }
		public List<CountData> Materials { get; set; }
	}

	public class NpcQuestData {
		public int Id { get; set; }

		public int Level { get; set; }

		public CurrencyType Currency { get; set; }		// "Cash" or "GameMoney" or "Item"
		public string DataId { get; set; }
		public int Count { get; set; }
		
		public int Time { get; set; }
	}

	public class NpcQuestDetailData {
		public int Level { get; set; }
		/// <summary>
		/// Several list-valued columns; each JSON array becomes a `List` in element order, and a
		/// missing key leaves the list null.
		/// </summary>
		public List<int> Box {get; set;} 
		public float ExpF {get; set; } 
		public List<CashVal> Val {get; set; }
		public List<int> C1 {get; set; }
		public List<int> C2 {get; set; }
		public List<int> C3 {get; set; }
		public int Time {get; set; }
		public List<int> EM {get; set; }
	}

    public class NpcQuestRewardData
    {
        public int Id { get; set; }
        public int MaxLevel { get; set; }
        public ObjectType Type { get; set; }
        public string DataId { get; set; }
        public int MinCount { get; set; }
        public int MaxCount { get; set; }
        public int Weight { get; set; }			// 아이템 중복제거 작업 전 사용
        public int EMWeight { get; set; }
    }

	public class LandmarkData
	{
		public string Id { get; set; }
		public string DataId { get; set; }
		public int Level { get; set; }
		public List<int> DP { get; set; }
		public int GreenPoint { get; set; }
		public int Reduce { get; set; }
		public int Exp { get; set; }
		public int PrefabIdx { get; set; }
	}

	public class TipWeightData
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public int Weight { get; set; }
	}

    public class HelpData
    {
        public string Id { get; set; }

        public int MinLV { get; set; }            // 최소레벨
        public int MaxLV { get; set; }            // 최대레벨
        public int UserCount { get; set; }            // 지원할 유저의 숫자
        public int LvRange { get; set; }            // 레벨의 차이
        public int Percent { get; set; }            // 지원할 확률
    }

	public class EventNewbieData
	{
		public string Id { get; set; }
		public NewbieDataType Type { get; set; }
		public ObjectType RewardType { get; set; }
		public MissionType MissionType { get; set; }
		public string DataId { get; set; }
		public int Count { get; set; }
	}
	
	// 시설 업그레이드 구슬 비용
	public class FacilityUpgradeCostData
	{
		public string Id { get; set; }
		public string DataId { get; set; }
		public int Level { get; set; }
		public int Jewel1 { get; set; }
		public int Jewel2 { get; set; }
		public int Jewel3 { get; set; }
		public int Jewel4 { get; set; }
		public int Jewel5 { get; set; }
	}
	
	/// <summary>
	/// Holds the farm's starting positions. Each entry's `Rotate` falls back to false when the JSON
	/// omits it.
	/// </summary>
	public class FarmInitData
	{
		public List<FarmInitPositionData> Positions { get; set; }
	}

	/// <summary>
	/// Holds a list of grid cells; `AreaPositionData` compares by value, so `Contains` or `IndexOf`
	/// on this list matches by `Col` and `Row`.
	/// </summary>
	public class FarmAreaData
	{
		public List<AreaPositionData> Positions { get; set; }
	}
}	

namespace Melvator 
{
    /// <summary>
    /// Non-generic entry point, so callers can write `JsonStore.Load&lt;T&gt;()` while the result
    /// is typed `JsonStore&lt;T&gt;`.
    /// </summary>
    public class JsonStore
    {
        /// <summary>
        /// With no name, derives the file from the type: `Load&lt;CoworkSettingData&gt;()` reads
        /// "CoworkSettingData.qlt". Only null triggers the default; an empty string is passed on as
        /// it stands.
        /// </summary>
        public static JsonStore<T> Load<T>(string name = null) 
        {
            if(name == null)
            {
                var type = typeof(T);
                name = string.Format("{0}.qlt", type.Name);
            }

            // Builds a new `LazyJsonStore` over `CommonJsonStore<T>` on every call and returns
            // what `LoadMore` yields for that name, so two calls produce two separate store
            // objects.
            return new LazyJsonStore<CommonJsonStore<T>, T>().LoadMore(name);
        }
    }
}
namespace Melvator.Response 
{
    /// <summary>
    /// 마스터 테이블의 업데이트 정보
    /// </summary>
    public class MasterDataUpdateInfo
    {
        public string FieldName { get; set; }    // InitData의 컬럼명 (=ConstData의 필드명)
        public string TypeName { get; set; }     // 클래스명
        public List<MasterDataRow> UpdateRows { get; set; }  // 업데이트할 행들
    }

    /// <summary>
    /// 업데이트 되는 데이터. 키: 해당 행의 ID, 값: 실제 데이터 객체의 JSON 문자열
    /// </summary>
    public class MasterDataRow
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

namespace Melvator.Data
{
    // 协助奖励
    public class CoworkRewardData
    {
        public string Id { get; set; }
        public int EventId { get; set; }
        public CoworkRewardType EventRewardType { get; set; }
        public int NeedEP { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
    }

    // 协助设置
    public class CoworkSettingData
    {
        public string Id { get; set; }
        public int UnlockLevel { get; set; }
        public string TeaserStartDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ResultEndDate { get; set; }
        public int AchieveGlobalEP { get; set; }
        public string StoryId { get; set; }
        public string NpcName { get; set; }
        /// <summary>
        /// True only when `StoryId` is non-null, non-empty and not the placeholder "-". For
        /// example, "-" gives false and "st_01" gives true.
        /// </summary>
        public bool HasStory() { return !string.IsNullOrEmpty(StoryId) && StoryId != "-"; }
    }
}
    
namespace Melvator.Data
{
    /// <summary>
    /// 마스터에서 내려주는 이벤트 데이터
    /// </summary>
    public class EventConstData
    {
        /// <summary>
        /// The first read of `Instance` runs the private constructor, so all eight stores load on
        /// first use, not at startup.
        /// </summary>
        public static EventConstData Instance { get { return instance.Value; } }

        /// <summary>
        /// Not `readonly` because `ReloadInstance` replaces it.
        /// </summary>
        private static Melvator.Util.Lazy<EventConstData> instance = new Melvator.Util.Lazy<EventConstData>(true);

        /// <summary>
        /// Private, so the only way to build one is through the lazy wrapper. Each store is loaded
        /// under its default "{TypeName}.qlt" name, one after another in the order written.
        /// </summary>
        private EventConstData() {
            HarvestSetting = JsonStore.Load<HarvestSettingData>();
            HarvestEPReward = JsonStore.Load<HarvestEPRewardData>();
            HarvestRankReward = JsonStore.Load<HarvestRankRewardData>();
            HarvestCountBonus = JsonStore.Load<HarvestCountBonusData>();
            HarvestBoostDeco = JsonStore.Load<HarvestBoostDecoData>();
            CoworkSetting = JsonStore.Load<CoworkSettingData>();
            CoworkReward = JsonStore.Load<CoworkRewardData>();
			EventNewYearWeight = JsonStore.Load<EventNewYearWeightData>();
        }

        // 현재 로드된 인스턴스를 무시하고 강제로 리로드
        public static void ReloadInstance(bool lazy = true) {
            var instance = new Melvator.Util.Lazy<EventConstData>(true);
            if (!lazy) { 
                var _ = instance.Value; 
            }

            // The swap comes last, so in the eager case callers never see a holder whose
            // constructor has not yet run.
            EventConstData.instance = instance;
        }

        /// <summary>
        /// 수확 제전
        /// </summary>
        public JsonStore<HarvestSettingData> HarvestSetting { get; set; }

        public JsonStore<HarvestEPRewardData> HarvestEPReward { get; set; }

        public JsonStore<HarvestRankRewardData> HarvestRankReward { get; set; }

        public JsonStore<HarvestCountBonusData> HarvestCountBonus { get; set; }

        public JsonStore<HarvestBoostDecoData> HarvestBoostDeco { get; set; }
        public JsonStore<CoworkSettingData> CoworkSetting { get; set; }

        public JsonStore<CoworkRewardData> CoworkReward { get; set; }

		public JsonStore<EventNewYearWeightData> EventNewYearWeight {  get; set; }
    }
}    
namespace Melvator.Data
{
    // 수확 이벤트 정보
    public class HarvestSettingData
    {
        public string Id { get; set; }
        public int UnlockLevel { get; set; }
        public int GroupMax { get; set; }
        public string TeaserStartDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ResultEndDate { get; set; }
        public string FacilityId1 { get; set; }
        public string FacilityId2 { get; set; }
        public string FacilityId3 { get; set; }

        // 収穫力=生産経験値合計値+生産経験値合計値*(1-確率A)/(1+確率A)*加成率
        public float EPBaseA { get; set; }
        public float EPBaseN { get; set; }
        public float EPBaseB { get; set; }

        public float RewardRate { get; set; }

        public string StoryId { get; set; }

        public string NpcName { get; set; }

        /// <summary>
        /// Maps a zero-based index to the three facility columns: 0 gives `FacilityId1`, 1 gives
        /// `FacilityId2`, 2 gives `FacilityId3`. Any other index, negative or above 2 (for example
        /// 5), also returns `FacilityId3` instead of throwing.
        /// </summary>
        public string FacilityId(int idx)
        {
            switch (idx)
            {
                case 0:
                    return FacilityId1;
                case 1:
                    return FacilityId2;
                case 2:
                    return FacilityId3;
                default:
                    return FacilityId3;
            }
        }

        /// <summary>
        /// Same test as `CoworkSettingData.HasStory`: an empty value, null or "-" all mean there is
        /// no story.
        /// </summary>
        public bool HasStory() { return !string.IsNullOrEmpty(StoryId) && StoryId != "-"; }
    }

    // 수확EP보상
    public class HarvestEPRewardData
    {
        public string Id { get; set; }
        public int EventId { get; set; }
        public int NeedEP { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
    }

    // 수확랭킹보상
    public class HarvestRankRewardData
    {
        public string Id { get; set; }
        public int EventId { get; set; }
        public EventRankingType RankingType { get; set; }
        public ObjectType RewardType { get; set; }
        public string RewardId { get; set; }
        public int RewardCount { get; set; }
        public int RankFrom { get; set; }
        public int RankTo { get; set; }
    }

    // 수확 제전 보너스 카운팅
    public class HarvestCountBonusData
    {
        public string Id { get; set; }
        public int Count { get; set; }
        public int EPRate { get; set; }
    }

    /// <summary>
    /// 수확 제전에서 설치가능한 꾸미기
    /// </summary>
    public class HarvestBoostDecoData
    {
        public string Id { get; set; }
        public int EventId { get; set; }
        public string DecoId { get; set; }   // 이벤트 설정 테이블의 FacilityId1,2,3 중 하나
        public int GachaId { get; set; }     // 이벤트 설정 테이블의 OpenDate,OpenDate,EndDate를 사용
        public List<int> Count { get; set; }   // 0:[카운트최저/0],1:[카운트중간/1],2:[카운트최대/2],3:[중복카운트최대/3]
        public List<int> EPRate { get; set; }    // Count 배열과 세트, [낙하EP배율/생산EP배율]

        public string StartDate { get; set; }   // 게임상에서는 ResultEndDate(없을시 EndDate)값을 사용해야함
        public string EndDate { get; set; }     // 게임상에서는 TeaserStartDat 값(없을시 StartDate)을 사용해야함
    }
}

/// <summary>
/// Declared in the global namespace, yet `EventConstData` uses it unqualified and loads it from
/// "EventNewYearWeightData.qlt".
/// </summary>
public class EventNewYearWeightData
{
	public string Id { get; set; }
	public ObjectType RewardType { get; set; }
	public string RewardId { get; set; }
	public int RewardCount { get; set; }
	public int Weight { get; set; }
}
			
namespace Melvator.Data 
{
    public class FactoryBonusData
    {
        public FactoryBonusType BonusType1 { get; set; }
        public int Param1 { get; set; }

        public FactoryBonusType BonusType2 { get; set; }
        public int Param2 { get; set; }
    }
	
	/// <summary>
	/// Grid cell with value equality, so it can be used in sets, as a dictionary key or in list
	/// searches by coordinates.
	/// </summary>
	public class AreaPositionData
	{
		public int Col { get; set; }
		public int Row { get; set; }
		
		/// <summary>
		/// Two cells are equal when `Col` and `Row` both match. Null or an object of another type
		/// gives false. A subclass instance passes the `as` cast, so it can equal a base instance
		/// with the same coordinates.
		/// </summary>
		public override bool Equals (object obj) {
			AreaPositionData p = obj as AreaPositionData;
			
			if(p != null && this.Col == p.Col && this.Row == p.Row) {
				return true;
			}
			else {
				return false;
			}
		}
		
		/// <summary>
		/// Packs the pair as `Col * 10000 + Row`; for example (3, 7) gives 30007. Equal cells
		/// always hash alike, matching `Equals`. Distinct cells can share a hash, such as (0,
		/// 10000) and (1, 0), which only costs lookup speed. `Col` and `Row` are settable, so
		/// changing them after the cell is put in a hashed set or used as a key hides it from later
		/// lookups.
		/// </summary>
		public override int GetHashCode () {
			return (this.Col * 10000) + this.Row;
		}
	}

	/// <summary>
	/// Id/count pair reused for ingredient and reward lists across `ItemData`,
	/// `FarmAreaUnlockData`, `RecommendData` and `QltonsData`.
	/// </summary>
	public class CountData
	{
		public string DataId { get; set; }
		public int Count { get; set; }
	}
	
	public class FarmInitPositionData
	{
		public int Col { get; set; }
		public int Row { get; set; }
		
		/// <summary>
		/// A missing "Rotate" key deserializes as false, and a false value is left out when
		/// serialized.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(false)]
		public bool Rotate { get; set; }
	}
	
	public class HappySecondCoolTimeData {
		public long StartTime { get;set; }
		public Deco_Rank DecoRank { get; set; }
	}
	
	/// <summary>
	/// One element of `NpcQuestDetailData.Val`; the four bounds are plain ints with no ordering
	/// enforced here.
	/// </summary>
	public class CashVal
	{
	  public int CashMin { get; set; }
	  public int CashMax { get; set; }
	  public int Min { get; set; }
	  public int Max { get; set; }
	  
	}	
	
	/// <summary>
	/// One element of `QuestData.Missions`: the mission kind, the id it refers to and how many are
	/// required.
	/// </summary>
	public class QuestMissionData
	{
		public MissionType Type { get; set; }
		public string ParamId { get; set; }
		public int Count { get; set; }
	}
	
	public class RewardData
	{
		public ObjectType Type { get; set; }
		public string DataId { get; set; }
		public int Count { get; set; }
	}
	
	/// <summary>
	/// One element of `SalesInformationData.PriceInfo`. It pairs a currency with an amount, plus an
	/// `Id` string.
	/// </summary>
	public class SalesPrice
	{
		public CurrencyType Currency
		{
			set;
			get;
		}
		
		public string Id
		{
			set;
			get;
		}
		public int Price
		{
			set;
			get;
		}
	}
	
}
