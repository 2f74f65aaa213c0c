/*
 * Holds every master-data table as a JsonStore property on one process-wide instance, which is
 * created on the first read of Instance through Util.Lazy. The private constructor loads all
 * tables from JsonStore.Load in one pass, so the first reader pays for the whole load.
 * ReloadInstance builds a fresh Lazy, swaps it in and then fires OnReload. UpdateInstance patches
 * rows of the current instance in place, finding each property by its name and writing into the
 * store through IDictionary. Because those patches live only on the current object, a later
 * ReloadInstance replaces them with freshly loaded tables.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Melvator.Util;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Response;
using Melvator.Log;


namespace Melvator.Data
{
    /// <summary>
    /// 環境定数の集まり
    /// </summary>
    public class ConstData
    {
        #region Singleton
        // "遅延生成"を用いたスレッドセーフシングルトン
        // → 遅延生成 + lockを最初に挟む方法と比べて、パフォーマンスが若干向上する
        private static Util.Lazy<ConstData> instance = new Util.Lazy<ConstData>();

        /// <summary>
        /// The constructor is private but still reachable, because the default Util.Lazy factory
        /// calls Activator.CreateInstance with non-public constructors allowed. An exception from
        /// any load propagates out of Instance, and Lazy then leaves the value uncreated, so the
        /// next read tries the whole load again.
        /// </summary>
        private ConstData()
        {
            Setting = JsonStore.Load<SettingData>();

            UserInit = JsonStore.Load<UserInitData>();
            Player = JsonStore.Load<PlayerData>();
            Warehouse = JsonStore.Load<WarehouseData>();
            WarehouseSetting = JsonStore.Load<WarehouseSettingData>();

            Facility = JsonStore.Load<FacilityData>();
            Item = JsonStore.Load<ItemData>();
            // Item, Achievement, AchievementDaily, Quest and MelvatorReward are the five stores
            // that get CreateIndex with a property name after loading. The other stores are used
            // exactly as loaded.
            Item.CreateIndex("FacilityId");
            ItemMapping = JsonStore.Load<ItemMappingData>();
            Currency = JsonStore.Load<CurrencyData>();
            VariousType = JsonStore.Load<VariousItemTypeData>();

            // 実績
            Achievement = JsonStore.Load<AchievementData>();
            Achievement.CreateIndex("Type");
            AchievementDaily = JsonStore.Load<AchievementDailyData>();
            // AchievementDailyData derives from AchievementData, so it has the same Type property
            // to index on.
            AchievementDaily.CreateIndex("Type");
            FarmBridge = JsonStore.Load<FarmBridgeData>();
            FarmAreaUnlock = JsonStore.Load<FarmAreaUnlockData>();

            SalesInformation = JsonStore.Load<SalesInformationData>();

            CashShop = JsonStore.Load<CashShopData>();
            GameMoneyShop = JsonStore.Load<GameMoneyShopData>();
            RoadsideShop = JsonStore.Load<RoadsideShopData>();

            // ガチャ
            Gacha = JsonStore.Load<GachaData>();
            GachaItem = JsonStore.Load<GachaItemData>();
            InviteReward = JsonStore.Load<InviteRewardData>();

            Story = JsonStore.Load<StoryData>();
            TutorialStory = JsonStore.Load<TutorialStoryData>();

            // ギフトボックス
            GiftBox = JsonStore.Load<GiftBoxData>();

            Recommend = JsonStore.Load<RecommendData>();

            HappySeconds = JsonStore.Load<HappySecondsData>();

            Quest = JsonStore.Load<QuestData>();
            Quest.CreateIndex("Type");

            NpcRoadsideShop = JsonStore.Load<NpcRoadsideShopData>();

            // NPCの配置
            FarmNpc = JsonStore.Load<FarmNpcData>();

            // ログインボーナス
            LoginReward = JsonStore.Load<LoginRewardData>();
            LoginMonthlyReward = JsonStore.Load<LoginMonthlyRewardData>();

            // 商品メタデータ
            ProductMeta = JsonStore.Load<ProductMetaData>();

            Qltons = JsonStore.Load<QltonsData>();

            // ランドマーク
            Landmark = JsonStore.Load<LandmarkData>();

            TipWeight = JsonStore.Load<TipWeightData>();
            AimitTip = JsonStore.Load<AimitTipData>();

            EventNewbie = JsonStore.Load<EventNewbieData>();

            // 施設アップグレード消費衛土データ
            FacilityUpgradeCost = JsonStore.Load<FacilityUpgradeCostData>();

            // 畑データ
            FarmArea = JsonStore.Load<FarmAreaData>();

			//ランダムボックス
			RandomBoxReward = JsonStore.Load<RandomBoxRewardData>();
            // 掲示板
			ExpandMaterialBasic = JsonStore.Load<ExpandMaterialBasicData>();
			ExpandMaterialWeight = JsonStore.Load<ExpandMaterialWeightData>();
			ExpandMaterialProb = JsonStore.Load<ExpandMaterialProbData>();
            BoardQuestRewardDatas = JsonStore.Load<BoardQuestLevelRewardData>();

            NpcQuest = JsonStore.Load<NpcQuestData>();
            NpcQuestDetail = JsonStore.Load<NpcQuestDetailData>();
            NpcQuestReward = JsonStore.Load<NpcQuestRewardData>();
            AdvQuest = JsonStore.Load<AdvQuestData>();
            AdvReward = JsonStore.Load<AdvRewardData>();

            //QRコード景品報酬
            MelvatorReward = JsonStore.Load<MelvatorRewardData>();
            MelvatorReward.CreateIndex("MelvatorId");
        }
        #endregion

        #region SingletonAccessor
        /// <summary>
        /// Every read goes through the Lazy that is current at that moment, so after ReloadInstance
        /// swaps it, new reads see the new tables. References saved earlier keep pointing at the
        /// old instance.
        /// </summary>
        public static ConstData Instance
        {
            get { return instance.Value; }
        }
        /// <summary>
        /// リロード処理が行われた際にコールバックするActionExpress
        /// </summary>
        public static System.Action OnReload = null;
        #endregion

        #region Properties

        // メンテナンスシート
        public JsonStore<SettingData> Setting { get; set; }

        ///The Game Data types:
        public JsonStore<UserInitData> UserInit { get; set; }
        public JsonStore<PlayerData> Player { get; set; }
        public JsonStore<WarehouseData> Warehouse { get; set; }
        public JsonStore<WarehouseSettingData> WarehouseSetting { get; set; }

		/// All fascilities (Shop, Factory, Production, Decoration)
		public JsonStore<FacilityData> Facility { get; set; }
        /// All items that can be sales or created using facilities
        public JsonStore<ItemData> Item { get; set; }
		public JsonStore<ItemMappingData> ItemMapping { get; set; }
        public JsonStore<MelvatorRewardData> MelvatorReward { get; set; }

        public JsonStore<CurrencyData> Currency { get; set; }

        public JsonStore<VariousItemTypeData> VariousType { get; set; }

        public JsonStore<AchievementData> Achievement { get; set; }

        /// <summary>
        /// 日替わり達成報酬
        /// </summary>
        public JsonStore<AchievementDailyData> AchievementDaily { get; set; }
        public JsonStore<FarmBridgeData> FarmBridge { get; set; }
        public JsonStore<FarmAreaUnlockData> FarmAreaUnlock { get; set; }
        public JsonStore<SalesInformationData> SalesInformation { get; set; }
		public JsonStore<CashShopData> CashShop { get; set; }
        public JsonStore<GameMoneyShopData> GameMoneyShop { get; set; }
        public JsonStore<RoadsideShopData> RoadsideShop { get; set; }

        public JsonStore<GachaData> Gacha { get; set; }
        public JsonStore<GachaItemData> GachaItem { get; set; }
        public JsonStore<InviteRewardData> InviteReward { get; set; }
        public JsonStore<StoryData> Story { get; set; }
        public JsonStore<TutorialStoryData> TutorialStory { get; set; }
        public JsonStore<GiftBoxData> GiftBox { get; set; }
        public JsonStore<RecommendData> Recommend { get; set; }
        public JsonStore<CashDiscountData> CashDiscount { get; set; }
        public JsonStore<PromotionalGiftData> PromotionalGift { get; set; }
        public JsonStore<HappySecondsData> HappySeconds { get; set; }

        public JsonStore<BoardQuestLevelRewardData> BoardQuestRewardDatas { get; set; }

		/// <summary>
		/// 掲示板
		/// </summary>
		public JsonStore<ExpandMaterialBasicData>	ExpandMaterialBasic {get;set;}
		public JsonStore<ExpandMaterialWeightData>	ExpandMaterialWeight {get;set;}
		public JsonStore<ExpandMaterialProbData>	ExpandMaterialProb {get;set;}

        public JsonStore<AdvQuestData>   AdvQuest{get;set;}
        public JsonStore<AdvRewardData>     AdvReward { get; set; }
        public JsonStore<QuestData>             Quest { get; set; }

        public JsonStore<NpcRoadsideShopData> NpcRoadsideShop { get; set; }

        public JsonStore<FarmNpcData> FarmNpc { get; set; }

        public JsonStore<LoginRewardData> LoginReward { get; set; }

        public JsonStore<LoginMonthlyRewardData> LoginMonthlyReward { get; set; }

        public JsonStore<RandomBoxRewardData> RandomBoxReward { get; set; }

        #region in Global
        /// <summary>
        /// 商品メタデータ
        /// </summary>
        /// <value>The product meta.</value>
        public JsonStore<ProductMetaData> ProductMeta { get; set; }

        /// <summary>
        /// Qltons
        /// </summary>
        /// <value>The qltons.</value>
        public JsonStore<QltonsData> Qltons { get; set; }
        #endregion

        public JsonStore<NpcQuestData> NpcQuest { get; set; }
        public JsonStore<NpcQuestDetailData> NpcQuestDetail { get; set; }
        public JsonStore<NpcQuestRewardData> NpcQuestReward { get; set; }

        public JsonStore<LandmarkData> Landmark { get; set; }
        public JsonStore<TipWeightData> TipWeight { get; set; }
        public JsonStore<AimitTipData> AimitTip { get; set; }

        /// <summary>
        /// ヘルプフォーム用
        /// </summary>
        public JsonStore<HelpData> Help { get; set; }

        public JsonStore<EventNewbieData> EventNewbie { get; set; }

        public JsonStore<FacilityUpgradeCostData> FacilityUpgradeCost { get; set; }

        public JsonStore<FarmInitData> FarmInit { get; set; }

        public JsonStore<FarmAreaData> FarmArea { get; set; }
        #endregion

        #region Static Methods
        /// <summary>
        /// マスターデータを再読み込みして、インスタンスを更新
        /// </summary>
        /// <param name="lazy">When true, reload instance when an property accessed.</param>
        public static void ReloadInstance(bool lazy = true)
        {
            // instanceの代入は最後のここだけ
            // Valueプロパティを参照する瞬間に値が入る
            var newInstance = new Util.Lazy<ConstData>();
            // With lazy set to false, the tables load here before the swap. The load cost, and any
            // load exception, therefore falls on this caller rather than on the first reader
            // afterwards; on an exception the old instance stays in place.
            if (!lazy)
            {
                // Reading Value is what runs the constructor; the local is not used otherwise.
                var value = newInstance.Value;
            }

            instance = newInstance; // setはスレッドセーフ（参照の代入なので、アトミックに行われる
            if (OnReload != null)
            {
                // Subscribers run after the swap, so reading Instance inside OnReload returns the
                // new data. When lazy was true, that read is what loads it.
                OnReload(); // リロードが行われた際にActionExpressを発火
            }
        }

        /// <summary>
        /// 既存のマスターデータに更新分を適用する
        /// </summary>
        /// <param name="updateDatas">更新分のデータ</param>
        public static void UpdateInstance(List<MasterDataUpdateInfo> updateDatas)
        {
            //Value参照で実体化
            ConstData inst = instance.Value;

            // The instance is materialized before this null check, so even a null list forces the
            // initial load.
            if (updateDatas == null)
            {
                return;
            }

            Type constDataType = typeof(ConstData);
            foreach (var updateData in updateDatas)
            {
                // FieldName must match a public ConstData property exactly, for example "Item".
                // TypeName goes to Type.GetType, which finds types outside the calling assembly
                // and mscorlib only when the name is assembly-qualified.
                string filedName = updateData.FieldName;
                string type = updateData.TypeName;

                // Each failed step below logs the problem and skips this update entry, leaving its
                // store untouched and moving on to the next entry.
                PropertyInfo fieldType = constDataType.GetProperty(filedName);
                if (fieldType == null)
                {
                    ErrorLog("fieldType == null {0}", filedName);
                    continue;
                }

                Type objectType = Type.GetType(type);
                if (objectType == null)
                {
                    ErrorLog("ObjectType == null {0}", type);
                    continue;
                }
                MethodInfo getMethod = fieldType.GetGetMethod();
                if (getMethod == null)
                {
                    ErrorLog("getMethod == null {0}", type);
                    continue;
                }
                object fieldInstance = getMethod.Invoke(inst, new object[] { });
                // There is no continue here; a null getter result reaches the IDictionary cast,
                // becomes null there and is skipped at that check.
                if (fieldInstance == null)
                {
                    ErrorLog("fieldInstance == null {0}", fieldType);
                }
                // The store must be usable as a non-generic IDictionary for rows to be written
                // into it; any other object is logged and skipped.
                System.Collections.IDictionary idicDataStore = fieldInstance as System.Collections.IDictionary;
                if (idicDataStore == null)
                {
                    ErrorLog("jsonStore == null {0} ", fieldInstance);
                    continue;
                }

                // Rows are applied in order. The indexer adds a new key or overwrites an existing
                // one, so when a key repeats, the last row wins.
                foreach (var updateRow in updateData.UpdateRows)
                {
                    string key = updateRow.Key;

                    //JsonObjectからクラスへ変換
                    object updateObj = SolJSON.Convert.JsonConverter.ToObject(objectType, updateRow.Value);

                    // SolJSON converts each JSON value to objectType before it is stored, so
                    // TypeName should name the store's own row class.
                    idicDataStore[key] = updateObj;
                }
            }
        }

        private static void ErrorLog(string format, params object[] args)
        {
            // Errors go to the shared Logger under the "ConstData" tag, with format and args
            // passed through unchanged.
            Logger.Instance.LogErrorFormat("ConstData", format, args);
        }
        #endregion Static Methods
    }
}
