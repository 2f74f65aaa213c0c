/*
 * Holds one player's saved game state and the rules that change it: experience and levels, main
 * and daily achievements, quests and event quests, farm placement, currencies, warehouse items,
 * decorations, and a saved random generator. Many methods read master tables from
 * ConstData.Instance, and several raise GameEvent notifications. CheckMission is the shared hub:
 * level-ups and game-money gains call it, and it passes one progress signal on to achievements,
 * daily achievements, quests, the weekly event quest and the newbie event. EarnItem, SpendItem and
 * SpendCurrency change balances without raising events, while the Event methods only raise events,
 * so a caller that wants both must call both. Facility keys come from FacilityCounter, so new
 * facilities get their key through NewFacilityObjectId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator;
using Melvator.GameEvent;
using Melvator.Context;
using Melvator.Response;
using Melvator.Types;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Util;
using Melvator.Data;
using Melvator.Log;
using Melvator.Cache;
using Melvator.Helper;
using Melvator.Farm;

namespace Melvator.Schema
{
    public class UserSchema
    {
        /// <summary>
        /// Not written to JSON. When set, each level crossed in EarnExp writes an RDB level-up log
        /// through it. EarnCurrency and SpendCurrency pass it to the currency history log, and
        /// EarnExp skips its level-up log when it is null.
        /// </summary>
        [JsonIgnore]
        public BaseSessionContext SessionContext;

        /// <summary>
        /// Gives each collection an empty instance and each counter zero, so a new user works
        /// before any save is loaded. The harvest, cowork, event and adventure slots start null,
        /// which the checks below treat as nothing active.
        /// </summary>
        public UserSchema()
        {
            Key = 0L;
            LoginCount = 0;
            LoginCountToday = 0;
            LastLoginTime = 0L;
            IsLazyDownloadDone = false;

            Info = new UserInfoModel();
            Status = new UserStatusModel();
            Recommend = new RecommendModel();
            CashDiscount = new CashDiscountInfo();
            BoughtCashDiscountIds = new HashSet<int>();
            Area = new AreaModel();
            Warehouse = new Dictionary<string, WarehouseModel>();
            BoardQuest = new Dictionary<string, BoardQuestModel>();
            BoardQuestAuxiliary = new BoardQuestAuxiliaryInfo();
            Facility = new Dictionary<string, FacilityModel>();
            Achievement = new Dictionary<string, AchievementModel>();
            AchievementDaily = new Dictionary<string, AchievementModel>();
            AchievementDailyLevel = 0;
            WarehouseExpand = new Dictionary<string, int>();
            UserShopExpand = 0;
            UserShopExpandByFollow = 0;
            NpcRoadsideShop = new Dictionary<string, List<UserShopModel>>();
            SocialScoreUpdatedDay = 0;
            VisitedUserDaily = new List<string>();
            GachaDecoBuyCount = new Dictionary<string, Dictionary<string, int>>();
            GachaBuyManyCount = new Dictionary<string, int>();
            GachaBoughtInfos = new Dictionary<string, GachaBoughtInfo>();
            GachaDuplicationCheckList = new List<string>();
            GachaCompleteReward = new HashSet<string>();
            GatherCountOnToday = 0;
            EarnExpandMaterialCountOnToday = 0;
            EarnExpandMaterialCountByHappySecondsOnToday = 0;
            LastRefreshedDay = 0;
            TutorialStep = new Dictionary<int, int>();
            CurrentCowork = null;
            CurrentHarvest = null;
            EventQuest = null;
            EventQuestMonthly = null;
            EventQuestWeekly = null;
            EventNewbie = null;
            AdvQuest = null;
            GiftSendCountOnToday = 0;
            GiftBoxExchangeMaxCountPerDay = 0;
            HappySecondsBuyCountOnToday = 0;
            HappySecondsRemainCountOnToday = 0;
            HappySecondsTouchCountOnToday = new Dictionary<string, int>();
            RoadsideShopCountPerDay = new Dictionary<string, int>();
            Quests = new Dictionary<string, QuestModel>();
            NpcQuest = new List<NpcQuestModel>();
            InvitedKakaoUser = new Dictionary<string, long>();
            LoginRewardDay = 0;
            HasLoginReward = false;
            // A user built here starts with LoginRewardDay 0 and LoginRewardType.NewUser. A loaded
            // save that lacks those keys gets the attribute defaults instead, which are 1 and
            // Normal.
            LoginRewardType = LoginRewardType.NewUser;
            LoginMonthlyRewardGroup = 0;
            LoginMonthlyRewardStartDay = 0;
            LoginMonthlyRewardCount = 0;
            HasLoginMonthlyReward = false;
            AdvDockRepairStartTime = 0L;
            AdvDockRepiarIsComplete = false;
            EventNewYearCompleteCount = 0;
            EventNewYear = new Dictionary<int, int>();
            Qltons = new Dictionary<string, MelvatorModel>();
            MineRepairComplete = false;
            Market = new List<MarketModel>();
            MarketRefreshedTime = 0L;

            // Snapshots the shared RandomHelper generator as Base64 text. From here on RandomNext
            // works on copies restored from this string, so this user's draws no longer advance
            // RandomHelper.Instance.
            RandomWrapperState = RandomSave(RandomHelper.Instance);
        }

        #region Prototypes

        public long Key { get; set; }
        public int LoginCount { get; set; }
        public int LoginCountToday { get; set; }
        /// <summary>
        /// EarnExp and EarnLevelUpBonus compare this with 11314. Values at or below it take the
        /// path that writes reward items into the response and raises the level-up add-quest event.
        /// Higher values add board quest slots directly.
        /// </summary>
        public int ClientVersion { get; set; }
        public long LastLoginTime { get; set; }
        public bool IsLazyDownloadDone { get; set; }
        public OSType OsType { get; set; }
        public SocialInfo SocialInfo { get; set; }

        public string UserId { get; set; }
        public UserInfoModel Info { get; set; }
        public UserStatusModel Status { get; set; }
        public RecommendModel Recommend { get; set; }
        public CashDiscountInfo CashDiscount { get; set; }
        public HashSet<int> BoughtCashDiscountIds { get; set; }
        public AreaModel Area { get; set; }
        public Dictionary<string, WarehouseModel> Warehouse { get; set; }
        public Dictionary<string, BoardQuestModel> BoardQuest { get; set; }
        public BoardQuestAuxiliaryInfo BoardQuestAuxiliary { get; set; }
        public Dictionary<string, FacilityModel> Facility { get; set; }
        /// <summary>
        /// Last number handed out by NewFacilityObjectId. In this class it only goes up, so a save
        /// must keep it, or new keys could clash with keys already in Facility.
        /// </summary>
        public int FacilityCounter { get; set; }
        /// <summary>
        /// Each key is an obstacle data id, optionally followed by an underscore and a suffix that
        /// IsLandable cuts off. Each value holds the col/row origins of that obstacle's copies. The
        /// constructor does not create it, so it can be null, and IsLandable then sees no
        /// obstacles.
        /// </summary>
        public Dictionary<string, HashSet<KeyValuePair<int, int>>> Obstacles { get; set; }
        public int BoardQuestClearCount { get; set; }

        /// <summary>
        /// Progress per achievement id. Count is the mission progress so far, and Level is how many
        /// thresholds have been reached. Collected gets one entry per level reached, and
        /// GetHouseLevel and GetAchievementDailyStates count its true entries as taken rewards.
        /// </summary>
        public Dictionary<string, AchievementModel> Achievement { get; set; }
        public Dictionary<string, AchievementModel> AchievementDaily { get; set; }

        /// <summary>
        /// Chooses which daily achievement rows apply. Only rows whose BeginLevel to EndLevel
        /// range, both ends included, contains this value are checked or counted.
        /// </summary>
        public int AchievementDailyLevel { get; set; }

        public Dictionary<string, List<UserShopModel>> NpcRoadsideShop { get; set; }

        /// <summary>
        /// With DefaultValueHandling.Populate, Newtonsoft.Json gives a member its DefaultValue when
        /// the saved JSON has no key for it. A save without this key therefore loads with zero
        /// here.
        /// </summary>
        [DefaultValue(0), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int UserShopExpand { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int UserShopExpandByFollow { get; set; }

        /// <summary>
        /// Per-warehouse bonus added to the WarehouseSetting capacity in CheckEarnItem and
        /// CheckWarehouseCapacity. Because the DefaultValue is null, a save lacking this key sets
        /// it to null instead of keeping the constructor's empty dictionary. The same holds for
        /// every Populate member below whose default is null.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Dictionary<string, int> WarehouseExpand { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public List<string> VisitedUserDaily { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<MarketModel> Market { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public long MarketRefreshedTime { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Dictionary<string, Dictionary<string, int>> GachaDecoBuyCount { get; set; }
		
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public Dictionary<string, int> GachaBuyManyCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public Dictionary<string, GachaBoughtInfo> GachaBoughtInfos { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<string> GachaDuplicationCheckList { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public HashSet<string> GachaCompleteReward { get; set; }

        /// <summary>
        /// The constructor does not set this, so it is null on a new user until something assigns
        /// it; GiftCoinList below behaves the same way.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<DataInfo> GiftBoxItem { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<GiftCoinInfo> GiftCoinList { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Dictionary<int, int> TutorialStep { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public HarvestInfo CurrentHarvest { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public CoworkInfo CurrentCowork { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public EventQuestInfo EventQuest { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public EventQuestMonthlyInfo EventQuestMonthly { get; set; }

        /// <summary>
        /// The only event quest that CheckMission moves forward. When it is null, no weekly event
        /// is active and CheckEventQuest returns at once.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public EventQuestWeeklyInfo EventQuestWeekly { get; set; }

        /// <summary>
        /// CheckEventNewbie() creates this when the player's level falls inside the configured
        /// newbie range. CheckEventNewbie(type, paramId, count) then adds mission progress to it.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public EventNewbieInfo EventNewbie { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public AdvInfo AdvQuest { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int LastRefreshedDay { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int LastRefreshedOffsetDay { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int SocialScoreUpdatedDay { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int GatherCountOnToday { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int EarnExpandMaterialCountOnToday { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int EarnExpandMaterialTotalTimeValue { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int EarnExpandMaterialCountByHappySecondsOnToday { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int GiftSendCountOnToday { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int GiftBoxExchangeMaxCountPerDay { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int HappySecondsAddCountOnToday { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int HappySecondsBuyCountOnToday { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int HappySecondsRemainCountOnToday { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Dictionary<string, int> HappySecondsTouchCountOnToday { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public Dictionary<string, int> RoadsideShopCountPerDay { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int TreasureBoxTryOnToday { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Dictionary<string, QuestModel> Quests { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public List<NpcQuestModel> NpcQuest { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public Dictionary<string, long> InvitedKakaoUser { get; set; }

        /// <summary>
        /// Populate loads a missing key as 1, while the constructor starts a new user at 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1)]
        public int LoginRewardDay { get; set; }

        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool HasLoginReward { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(LoginRewardType.Normal)]
        public LoginRewardType LoginRewardType { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int LoginMonthlyRewardStartDay { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int LoginMonthlyRewardGroup { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int LoginMonthlyRewardCount { get; set; }

        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool HasLoginMonthlyReward { get; set; }

        /// <summary>
        /// A save lacking this key loads with 1, while the constructor sets 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1)]
        public long AdvDockRepairStartTime { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool AdvDockRepiarIsComplete { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int FollowCount { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public int FollowerCount { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public long FollowerMaxId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public long GiftBoxListMaxId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public Dictionary<int, int> EventNewYear { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(0)]
        public int EventNewYearCompleteCount { get; set; }

        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public Dictionary<string, MelvatorModel> Qltons { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool MineRepairComplete { get; set; }

        /// <summary>
        /// Base64 text of a RandomWrapper saved with BinaryFormatter. Each RandomNext call restores
        /// it, draws one value and writes the new state back, so the sequence carries on across
        /// saves and loads.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public string RandomWrapperState { get; set; }
        #endregion

        #region Obsoletes

        [Obsolete]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(null)]
        public Dictionary<GiftBoxType, List<DataInfo>> GiftBoxContent { get; set; }

        #endregion

        #region EarnExp, CheckMission

        /// <summary>
        /// Chooses the context by client version. Older clients get none, so the add-quest event
        /// path in EarnExp is skipped. Newer clients get User.Instance.Context so board quest slots
        /// can be added. Neither branch passes a response or asks for level rewards in one.
        /// </summary>
        public int EarnExp(int exp)
        {
            if (ClientVersion <= 11314) // 旧コード
            {
                return EarnExp(exp, null, null, false);
            }
            else
            {
                return EarnExp(exp, User.Instance.Context, null, false);
            }
        }

        /// <summary>
        /// Adds experience, carries the player through as many levels as the total covers, pays
        /// each level's bonus, then reports the levels gained to missions and board quests. It
        /// returns the number of levels gained, which is 0 when experience did not cross a
        /// threshold or the level table is incomplete.
        /// </summary>
        public int EarnExp(int exp, BaseSessionContext context, ResponseBase response, bool isNeedToSetLevelRewardResponse = true)
        {
            JsonStore<PlayerData> Player = ConstData.Instance.Player;
            // Both the current and the next level must exist in the Player table. At max level, or
            // if the table has a gap, no experience is added at all and 0 is returned.
            if (!Player.ContainsKey((int)Info.Level) || !Player.ContainsKey((int)Info.Level + 1))
            {
                return 0;
            }
            Info.Exp = (int)Info.Exp + exp;
            int prevLevel = (int)Info.Level;
            int earnLevel = 0;
            PlayerData playerData = Player[(int)Info.Level];

            // Player[L].Exp is the experience needed to leave level L. Example: level 5 with
            // Player[5].Exp 100 and Exp 90 gains 30, making Exp 120. One pass subtracts 100,
            // leaving Exp 20 at level 6, and the loop ends if Player[6].Exp is above 20.
            while (playerData.Exp <= (int)Info.Exp)
            {
                Info.Exp = (int)Info.Exp - playerData.Exp;
                Info.Level = (int)Info.Level + 1;
                earnLevel++;

                // Bonuses are paid per level crossed and in order, so a gain of several levels
                // pays every level in between.
                EarnLevelUpBonus((int)Info.Level, isNeedToSetLevelRewardResponse, response);

                if (SessionContext != null)
                {
                    Logger.Instance.WriteRdbLevelUp(SessionContext);
                }

                // Reaching a level with no table entry ends the loop, and the leftover experience
                // stays at that level.
                if (!Player.TryGetValue((int)Info.Level, out playerData)) { break; }
            }
            if (earnLevel > 0)
            {
                // Missions receive the number of levels gained as one count, not one call per
                // level.
                CheckMission(MissionType.LevelUp, null, earnLevel);
                CheckMission(MissionType.LevelCount, null, earnLevel);
                // This runs once, after all levels are gained. With the default range of 3 to 4, a
                // jump from level 2 straight to 5 never creates the newbie event.
                CheckEventNewbie();

                // Old clients get new board quests through the OnLevelupAddQuest event, which
                // needs both a context and a response. Newer clients have slots added directly,
                // based on the level before this gain.
                if (ClientVersion <= 11314) // 旧コード
                {
                    if (context != null && response != null)
                    {
                        EventEarnLevelAddData(context, response, earnLevel, prevLevel);
                    }
                }
                else
                {
                    AddBoardQuestSlot(context, prevLevel);
                }
            }
            return earnLevel;
        }

        public bool CheckRecommendItem()
        {
            return false;
        }

        /// <summary>
        /// Creates the newbie event once the current level lies within the setting range, which
        /// defaults to 3 to 4 with both ends included. An event that already exists is never
        /// replaced, even if it is complete.
        /// </summary>
        void CheckEventNewbie()
        {
            var newbieMinLevel = SettingData.GetSettingValueAsInteger("EventNewbieMinLevel", 3);
            var newbieMaxLevel = SettingData.GetSettingValueAsInteger("EventNewbieMaxLevel", 4);
            if ((int)Info.Level < newbieMinLevel || (int)Info.Level > newbieMaxLevel) { return; }
            if (EventNewbie != null) { return; }
            EventNewbie = new EventNewbieInfo();
        }

        /// <summary>
        /// Only broadcasts; no state changes. A zero or negative value for either argument skips
        /// that event.
        /// </summary>
        public void EventEarnExp(object sender, int earnExp, int earnLevel = 0)
        {
            if (earnExp > 0)
            {
                GameEvent.GameEvent.OnExp(sender, new ExpEventArgs(earnExp));
            }
            if (earnLevel > 0)
            {
                GameEvent.GameEvent.OnLevel(new LevelEventArgs(earnLevel));
            }
        }

        /// <summary>
        /// Forwards the level-up to OnLevelupAddQuest handlers, such as the static
        /// AddBoardQuestSlot below. Nothing is raised without both a context and a response.
        /// </summary>
        public void EventEarnLevelAddData(BaseSessionContext context, ResponseBase response, int levelUpCount, int prevLevel)
        {
            if (context == null || response == null) { return; }
            GameEvent.GameEvent.OnLevelupAddQuest(this, new AddBoardQuestEventArgs(context, response, levelUpCount, prevLevel));
        }

        /// <summary>
        /// Pays the rewards for reaching one level. Items unlocked at that level are granted or
        /// flagged as new, the level's bonus items are added, and its bonus facilities are put into
        /// storage.
        /// </summary>
        void EarnLevelUpBonus(int level, bool isNeedToSetLevelRewardResponse, ResponseBase response) // レベルアップ報酬
        {
            PlayerData playerData;
            // A level missing from the Player table grants nothing, not even its unlocked items.
            if (!ConstData.Instance.Player.TryGetValue(level, out playerData)) { return; }

            // Each vegetable or feed item unlocked at this level gives this many free units, 6 by
            // default.
            var freeCropCount = SettingData.GetSettingValueAsInteger("FreeCountByUnlockLevel", 6);
            // Scans the whole item table, because unlock levels are stored on items and not on the
            // level row.
            foreach (KeyValuePair<string, ItemData> item in ConstData.Instance.Item)
            {
                if (item.Value.UnlockLevel != level) { continue; }
                var warehouse = FindWarehouse(item.Value.Id);
                // Items whose type has no warehouse are neither granted nor listed as new.
                if (warehouse == null) { continue; }
                if (item.Value.Type == ItemType.Vegetable || item.Value.Type == ItemType.LivestockFeed)
                {
                    if (ClientVersion <= 11314 && isNeedToSetLevelRewardResponse && response != null) // 旧コード
                    {
                        response.SetEarnItem(item.Value.Id, freeCropCount);
                    }
                    // ignoreCapacity is true, so the grant lands even in a full warehouse.
                    EarnItem(item.Value.Id, freeCropCount, true);
                }
                if (item.Value.Type == ItemType.Food || item.Value.Type == ItemType.Fruit || item.Value.Type == ItemType.LivestockProduct)
                {
                    // Created on first use so the Add below never runs on null.
                    if (BoardQuestAuxiliary.NewItems == null)
                    {
                        BoardQuestAuxiliary.NewItems = new List<string>();
                    }
                    // Food, fruit and livestock products are not granted here; their ids are only
                    // added to BoardQuestAuxiliary.NewItems.
                    BoardQuestAuxiliary.NewItems.Add(item.Value.Id);
                }
            }

            if (playerData.BonusItems != null)
            {
                foreach (CountData bonusItem in playerData.BonusItems)
                {
                    var warehouse = FindWarehouse(bonusItem.DataId);
                    if (warehouse != null)
                    {
                        if (ClientVersion <= 11314 && isNeedToSetLevelRewardResponse && response != null) // 旧コード
                        {
                            response.SetEarnItem(bonusItem.DataId, bonusItem.Count);
                        }
                        EarnItem(bonusItem.DataId, bonusItem.Count, true);
                    }
                }
            }

            // Each bonus facility enters Facility as a stored instance with no map position (-1,
            // -1) and a fresh key from NewFacilityObjectId.
            if (playerData.BonusFacilityIds != null)
            {
                foreach (string dataId in playerData.BonusFacilityIds)
                {
                    FacilityModel newFacility = new FacilityModel();
                    newFacility.DataId = dataId;
                    newFacility.IsStored = true;
                    newFacility.SetColRow(-1, -1, true);
                    Facility.Add(NewFacilityObjectId(), newFacility);
                }
            }
        }

        /// <summary>
        /// The player is at max level when the table has no entry for the next level, the same test
        /// that makes EarnExp return 0.
        /// </summary>
        public bool IsMaxLevel()
        {
            PlayerData nextPlayerData;
            return !ConstData.Instance.Player.TryGetValue((int)Info.Level + 1, out nextPlayerData);
        }
        #endregion

        #region CheckMission
        /// <summary>
        /// Sends one progress signal, in this order, to main achievements, daily achievements,
        /// quests, the weekly event quest and the newbie event. Each target filters on type and
        /// paramId by itself, and count defaults to 1.
        /// </summary>
        public void CheckMission(MissionType type, string paramId, int count = 1)
        {
            CheckAchievement(type, paramId, count);
            CheckAchievementDaily(type, paramId, count);
            CheckQuest(type, paramId, count);
            CheckEventQuest(type, paramId, count);
            CheckEventNewbie(type, paramId, count);
        }
        #endregion

        #region Achievement

        /// <summary>
        /// Sends current achievement progress again for every MissionType without changing any
        /// count. Events are only produced on the PRODUCTION_GLOBAL deploy target.
        /// </summary>
        public void CheckAllAchievement()
        {
            foreach (MissionType type in Enum.GetValues(typeof(MissionType)))
            {
                CheckAchievementIncrement(type);
            }
        }

        /// <summary>
        /// Re-raises increment events for one type using the stored Count, and leaves Count, Level
        /// and Collected as they are.
        /// </summary>
        void CheckAchievementIncrement(MissionType type)
        {
            JsonStore<AchievementData> achievementStore = ConstData.Instance.Achievement;
            // Rows are found through the store's "Type" index. With no index, or no entry for this
            // type, there is nothing to do.
            if (achievementStore.Index == null || !achievementStore.Index.ContainsKey("Type") ||
                !achievementStore.Index["Type"].ContainsKey(type))
            {
                return;
            }

            List<string> achievementList = achievementStore.Index["Type"][type];
            foreach (string id in achievementList)
            {
                AchievementData achievementData = achievementStore[id];
                // Each row's own Type is checked again, so an index entry pointing at a row of
                // another type is ignored.
                if (achievementData.Type != type) { continue; }

                AchievementModel achievementModel = GetAchievement(id);
                // Achievements already at their last level (Level equals the number of levels) are
                // skipped.
                if (achievementData.Levels.Count <= achievementModel.Level) { continue; }

                if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL)
                {
                    // One event per level, highest first, each carrying Count times that level's
                    // Scale cut to an int. For example, Count 7 with Scale 0.5 sends 3.
                    for (int j = achievementData.Levels.Count - 1; j >= 0; j--)
                    {
                        GameEvent.GameEvent.OnAchievementIncrement(null, new AchievementIncrementEventArgs(id, achievementData.Levels[j].Code, (int)(achievementModel.Count * achievementData.Levels[j].Scale)));
                    }
                }
            }
        }

        /// <summary>
        /// Adds count to every matching main achievement and moves it up through every threshold
        /// the new total reaches. It returns the ids that levelled up, with one entry per level
        /// gained, or null when none did.
        /// </summary>
        public List<string> CheckAchievement(MissionType type, string paramId, int count)
        {
            JsonStore<AchievementData> achievementStore = ConstData.Instance.Achievement;
            if (achievementStore.Index == null || !achievementStore.Index.ContainsKey("Type") ||
                !achievementStore.Index["Type"].ContainsKey(type))
            {
                return null;
            }

            List<string> ret = null;
            List<string> achievementList = achievementStore.Index["Type"][type];
            foreach (string id in achievementList)
            {
                AchievementData achievementData = achievementStore[id];
                if (achievementData.Type != type) { continue; }
                // A row without ParamId matches any paramId. A row with one matches only that
                // exact value, so a null paramId from CheckMission reaches only rows without a
                // ParamId.
                if (!String.IsNullOrEmpty(achievementData.ParamId) && achievementData.ParamId != paramId) { continue; }

                AchievementModel achievementModel = GetAchievement(id);
                if (achievementData.Levels.Count <= achievementModel.Level) { continue; }

                // Progress is added before thresholds are checked, so one large count can clear
                // several levels at once.
                achievementModel.Count += count;

                if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL)
                {
                    for (int j = achievementData.Levels.Count - 1; j >= 0; j--)
                    {
                        GameEvent.GameEvent.OnAchievementIncrement(null, new AchievementIncrementEventArgs(id, achievementData.Levels[j].Code, (int)(achievementModel.Count * achievementData.Levels[j].Scale)));
                    }
                }

                // Starts at the first level not yet reached and stops at the first threshold not
                // met. Example: thresholds 10 and 50, Count 8, count 45 gives 53. Both thresholds
                // are met, so Level goes from 0 to 2, Collected gains two false entries, and the
                // id appears in ret twice.
                for (int i = achievementModel.Level; i < achievementData.Levels.Count; ++i)
                {
                    int minimumCount = achievementData.Levels[i].Count;
                    if (type == MissionType.DailyAchievement)
                    {
                        // For DailyAchievement missions, each threshold is replaced by the number
                        // of daily rows minus one, across the whole daily store and regardless of
                        // level band.
                        minimumCount = ConstData.Instance.AchievementDaily.Count - 1;
                    }
                    if (minimumCount <= achievementModel.Count)
                    {
                        if (ret == null)
                        {
                            ret = new List<string>();
                        }
                        ret.Add(id);
                        achievementModel.Level += 1;
                        if (achievementData.Levels.Count >= achievementModel.Level)
                        {
                            achievementModel.Collected.Add(false);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // GetAchievement already stored this instance, so this only stores the same
                // reference again.
                Achievement[id] = achievementModel;
            }
            // Completion events are raised after all rows are processed, one per level gained, so
            // a double level-up raises two events for the same id.
            if (ret != null)
            {
                foreach (var item in ret)
                {
                    Melvator.GameEvent.GameEvent.OnAchievementComplete(null, new AchievementEventArgs(item, Types.AchievementType.Main));
                }
            }

            return ret;
        }

        /// <summary>
        /// Daily version of CheckAchievement. It also handles a missing store, checks only rows
        /// inside the AchievementDailyLevel band, skips rows without levels, and raises no
        /// increment events. It returns the ids that levelled up, one entry per level, or null.
        /// </summary>
        public List<string> CheckAchievementDaily(MissionType type, string paramId, int count)
        {
            JsonStore<AchievementDailyData> achievementStore = ConstData.Instance.AchievementDaily;
            if (achievementStore == null || achievementStore.Index == null || !achievementStore.Index.ContainsKey("Type") ||
                !achievementStore.Index["Type"].ContainsKey(type))
            {
                return null;
            }

            List<string> ret = null;
            List<string> achievementList = achievementStore.Index["Type"][type];
            foreach (string id in achievementList)
            {
                AchievementDailyData achievementData = achievementStore[id];
                if (achievementData.Type != type) { continue; }
                // Rows outside the current band are left out, both from progress and from
                // completion.
                if (achievementData.BeginLevel > AchievementDailyLevel || achievementData.EndLevel < AchievementDailyLevel) { continue; }
                if (!String.IsNullOrEmpty(achievementData.ParamId) && achievementData.ParamId != paramId) { continue; }

                AchievementModel achievementModel = GetAchievementDaily(id);

                if (achievementData.Levels == null) { continue; }
                if (achievementData.Levels.Count <= achievementModel.Level) { continue; }

                achievementModel.Count += count;

                for (int i = achievementModel.Level; i < achievementData.Levels.Count; ++i)
                {
                    int minimumCount = achievementData.Levels[i].Count;
                    if (type == MissionType.DailyAchievement)
                    {
                        // For DailyAchievement missions, the threshold is the number of daily rows
                        // in the current band minus one, taken from GetAchievementDailyTotal.
                        minimumCount = GetAchievementDailyTotal();
                    }
                    if (minimumCount <= achievementModel.Count)
                    {
                        if (ret == null)
                        {
                            ret = new List<string>();
                        }
                        ret.Add(id);
                        achievementModel.Level += 1;
                        if (achievementData.Levels.Count >= achievementModel.Level)
                        {
                            achievementModel.Collected.Add(false);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                AchievementDaily[id] = achievementModel;
            }
            
            if (ret != null)
            {
                foreach (var item in ret)
                {
                    Melvator.GameEvent.GameEvent.OnAchievementComplete(null, new AchievementEventArgs(item, Types.AchievementType.Daily));
                }
            }

            return ret;
        }

        /// <summary>
        /// Counts the daily rows whose band contains AchievementDailyLevel and subtracts one. Eight
        /// rows in the band give 7.
        /// </summary>
        public int GetAchievementDailyTotal()
        {
            var list = ConstData.Instance.AchievementDaily.FindAll(x => x.BeginLevel <= AchievementDailyLevel && x.EndLevel >= AchievementDailyLevel);
            var count = list.Count() - 1; // -1はログインボーナスカウントを除外するため
            return count;
        }

        /// <summary>
        /// Returns, for the current band, the total number of levels, the number of levels reached
        /// (Collected entries) and the number of rewards taken (true entries). Example: two rows
        /// with 3 levels each, one row with Collected [true, false], gives 6, 2 and 1. Rows the
        /// user has no progress for add only to the total.
        /// </summary>
        public void GetAchievementDailyStates(out int questTotalCount, out int completedCount, out int rewardAcceptedCount)
        {
            var list = ConstData.Instance.AchievementDaily.FindAll(x => x.BeginLevel <= AchievementDailyLevel && x.EndLevel >= AchievementDailyLevel);
            questTotalCount = completedCount = rewardAcceptedCount = 0;
            if (list == null)
            {
                return;
            }

            for (int j = 0; j < list.Count; j++)
            {
                if (list[j] == null ||
                    list[j].Levels == null)
                {
                    continue;
                }
                questTotalCount += list[j].Levels.Count;

                string id = list[j].Id;
                if (!AchievementDaily.ContainsKey(id))
                {
                    continue;
                }
                completedCount += AchievementDaily[id].Collected.Count;

                for (int k = 0, kMax = AchievementDaily[id].Collected.Count; k < kMax; k++)
                {
                    if (AchievementDaily[id].Collected[k])
                    {
                        ++rewardAcceptedCount;
                    }
                }
            }
        }

        /// <summary>
        /// House level is 1 plus the number of taken main-achievement rewards divided by the
        /// MyHouseExp setting (40 by default), kept between 1 and 10. For example, 85 taken rewards
        /// give 85 / 40 = 2, so level 3, and 400 or more give 10.
        /// </summary>
        public int GetHouseLevel()
        {
            int levelUpStep = SettingData.GetSettingValueAsInteger("MyHouseExp", 40);
            int collectedAchievement = 0;
            foreach (var achievement in Achievement)
            {
                for (int i = 0, iMax = achievement.Value.Collected.Count; i < iMax; i++)
                {
                    if (achievement.Value.Collected[i])
                    {
                        collectedAchievement += 1;
                    }
                }
            }

            int houseLevel = collectedAchievement / levelUpStep + 1;
            if (houseLevel < 1)
            {
                houseLevel = 1;
            }
            else if (houseLevel > 10)
            {
                houseLevel = 10;
            }
            return houseLevel;
        }

        /// <summary>
        /// Adds up the levels reached across achievements that exist in both the master store and
        /// the user's dictionary. Ids the master store no longer lists are not counted.
        /// </summary>
        public int GetCompleteAchievementsCount()
        {
            int count = 0;

            var stores = ConstData.Instance.Achievement;
            foreach (var store in stores)
            {
                if (!Achievement.ContainsKey(store.Key))
                {
                    continue;
                }
                var achievement = Achievement[store.Key];
                if (achievement == null)
                {
                    continue;
                }
                count += achievement.Level;
            }

            return count;
        }

        /// <summary>
        /// Total number of levels over every master achievement, the upper limit of
        /// GetCompleteAchievementsCount.
        /// </summary>
        public int GetAllAchievementsLevelCount()
        {
            int count = 0;

            var stores = ConstData.Instance.Achievement;
            foreach (var store in stores)
            {
                count += store.Value.Levels.Count;
            }

            return count;
        }

        /// <summary>
        /// True when any main or daily achievement has a reached level whose reward has not been
        /// taken, that is, a false entry in Collected.
        /// </summary>
        public bool HasCollectibleAchievement()
        {
            foreach (var achievement in Achievement)
            {
                if (achievement.Value.Collected.IndexOf(false) >= 0)
                {
                    return true;
                }
            }

            foreach (var achievement in AchievementDaily)
            {
                if (achievement.Value.Collected.IndexOf(false) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the progress record for id, creating the dictionary and an empty record if
        /// needed. The returned object is the stored one, so changes to it persist.
        /// </summary>
        public AchievementModel GetAchievement(string id)
        {
            if (Achievement == null)
            {
                Achievement = new Dictionary<string, AchievementModel>();
            }
            if (!Achievement.ContainsKey(id))
            {
                Achievement.Add(id, new AchievementModel());
            }

            return Achievement[id];
        }

        /// <summary>
        /// Daily version of GetAchievement with the same create-on-demand behaviour.
        /// </summary>
        public AchievementModel GetAchievementDaily(string id)
        {
            if (AchievementDaily == null)
            {
                AchievementDaily = new Dictionary<string, AchievementModel>();
            }
            if (!AchievementDaily.ContainsKey(id))
            {
                AchievementDaily.Add(id, new AchievementModel());
            }

            return AchievementDaily[id];
        }

        /// <summary>
        /// Sets anniversary achievements to an absolute day value instead of adding to it. Levels
        /// are raised through the thresholds as in CheckAchievement, but no events are raised and
        /// nothing is returned.
        /// </summary>
        public void CheckAnniversary(int day)
        {
            MissionType type = MissionType.Anniversary;

            JsonStore<AchievementData> achievementStore = ConstData.Instance.Achievement;
            if (achievementStore.Index == null || !achievementStore.Index.ContainsKey("Type") ||
                !achievementStore.Index["Type"].ContainsKey(type))
            {
                return;
            }

            List<string> achievementList = achievementStore.Index["Type"][type];
            foreach (string id in achievementList)
            {
                AchievementData achievementData = achievementStore[id];
                if (achievementData.Type != type)
                {
                    continue;
                }

                AchievementModel achievementModel = GetAchievement(id);
                if (achievementData.Levels.Count <= achievementModel.Level)
                {
                    continue;
                }

                // Count only moves forward. A day at or below the stored count changes nothing, so
                // repeated or older days are ignored.
                if (achievementModel.Count >= day)
                {
                    continue;
                }

                achievementModel.Count = day;

                for (int i = achievementModel.Level; i < achievementData.Levels.Count; ++i)
                {
                    int minimumCount = achievementData.Levels[i].Count;
                    if (minimumCount <= achievementModel.Count)
                    {
                        achievementModel.Level += 1;
                        if (achievementData.Levels.Count >= achievementModel.Level)
                        {
                            achievementModel.Collected.Add(false);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                Achievement[id] = achievementModel;
            }
        }

        #endregion

        #region Quest
        /// <summary>
        /// Offers the first quest of each quest type the player does not hold yet and is eligible
        /// for. For a type already held, it raises the quest event again when the quest's unlock
        /// level equals the current level. The key of each type in the master index becomes the key
        /// in Quests.
        /// </summary>
        public void CreateQuest()
        {
            Dictionary<object, List<string>> questIndex = ConstData.Instance.Quest.Index["Type"];
            foreach (KeyValuePair<object, List<String>> typeList in questIndex)
            {
                string type = typeList.Key.ToString();
                List<string> questList = typeList.Value;
                // An empty quest list ends the whole pass with return, so types after it in
                // enumeration order are not looked at in that call.
                if (questList.Count == 0)
                {
                    return;
                }

                // Typeから受けているクエストを探し、なければ初段のクエストを追加する
                if (!Quests.ContainsKey(type))
                {
                    if (!ConstData.Instance.Quest.ContainsKey(questList[0]))
                    {
                        continue;
                    }
                    QuestData questData = ConstData.Instance.Quest[questList[0]];
                    // A type's first quest is offered only once the player's level has reached its
                    // UnlockLevel.
                    if (questData.UnlockLevel > (int)Info.Level)
                    {
                        continue;
                    }

                    // 依存クエストの達成チェック
                    if (CheckPrevQuest(questData.Type) == false) { continue; }

                    // クエスト受注
                    QuestModel quest = new QuestModel(questList[0], questData.Missions.Count);
                    // Quests is keyed by type, so each type holds at most one current quest.
                    Quests.Add(type, quest);
                    Melvator.GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(type, questData.Id, true, false, false));
                }
                else
                {
                    QuestModel quest = Quests[type];
                    if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
                    {
                        continue;
                    }

                    QuestData questData = ConstData.Instance.Quest[quest.Id];
                    // For a quest already held, the event is repeated only when its UnlockLevel
                    // equals the current level exactly; a higher or lower level skips it.
                    if (questData.UnlockLevel != (int)Info.Level)
                    {
                        continue;
                    }

                    // 依存クエストの達成チェック
                    if (CheckPrevQuest(questData.Type) == false) { continue; }

                    Melvator.GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(type, questData.Id, true, false, false));
                }
            }
        }

        /// <summary>
        /// Main4 stays blocked while a Main quest is held and its reward not taken, and Main3
        /// likewise waits on Main2. A missing prerequisite entry does not block, and every other
        /// type passes.
        /// </summary>
        public bool CheckPrevQuest(string questType)
        {
            if (questType == "Main4")
            {
                if (Quests.ContainsKey("Main") && !Quests["Main"].RewardReceived) { return false; }
            }
            if (questType == "Main3")
            {
                if (Quests.ContainsKey("Main2") && !Quests["Main2"].RewardReceived) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Applies one progress signal to every mission of every held quest that is unlocked and
        /// not blocked by CheckPrevQuest. Missions filter by type and by ParamId as in the
        /// achievement checks. Progress is clamped to the mission's target, and a quest event
        /// reports whether that mission reached it.
        /// </summary>
        public void CheckQuest(MissionType type, string paramId, int count)
        {
            if (Quests == null)
            {
                return;
            }

            foreach (KeyValuePair<string, QuestModel> questModel in Quests)
            {
                if (questModel.Value == null || questModel.Value.MissionsCount == null ||
                    !ConstData.Instance.Quest.ContainsKey(questModel.Value.Id))
                {
                    continue;
                }

                QuestData questData = ConstData.Instance.Quest[questModel.Value.Id];
                if (questData == null || questData.UnlockLevel > (int)Info.Level) { continue; }

                // 依存クエストの達成チェック
                if (CheckPrevQuest(questData.Type) == false) { continue; }

                if (questData.Missions == null) { continue; }

                for (int j = 0; j < questData.Missions.Count; j++)
                {
                    QuestMissionData questMissionData = questData.Missions[j];
                    if (questMissionData == null || questMissionData.Type != type)
                    {
                        continue;
                    }

                    if (!String.IsNullOrEmpty(questMissionData.ParamId) && !questMissionData.ParamId.Equals(paramId))
                    {
                        continue;
                    }

                    // Pads MissionsCount with zeros so that index j exists. With 1 stored entry
                    // and j = 3, the loop runs three times and leaves 4 entries.
                    for (int diffCount = j - questModel.Value.MissionsCount.Count + 1; diffCount > 0; diffCount--)
                    {
                        questModel.Value.MissionsCount.Add(0);
                    }

                    // A mission already at its target is left alone and raises no further event.
                    if (questModel.Value.MissionsCount[j] == questMissionData.Count)
                    {
                        continue;
                    }

                    // Item-request missions without a ParamId are skipped. Otherwise the stored
                    // value is first set to the current warehouse count, then count is still added
                    // below before the clamp. Facility and livestock counts follow the same
                    // pattern.
                    if (questMissionData.Type == MissionType.ItemRequest)
                    {
                        if (String.IsNullOrEmpty(questMissionData.ParamId))
                        {
                            continue;
                        }
                        questModel.Value.MissionsCount[j] = GetItemCount(questMissionData.ParamId);
                    }
                    if (questMissionData.Type == MissionType.FacilityCount || questMissionData.Type == MissionType.LivestockCount)
                    {
                        if (String.IsNullOrEmpty(questMissionData.ParamId))
                        {
                            continue;
                        }
                        questModel.Value.MissionsCount[j] = GetFacilityCount(questMissionData.ParamId);
                    }

                    FacilityModel model = null;
                    // A repair mission counts as met when the first facility with that data id has
                    // a level above zero or has started producing.
                    if (questMissionData.Type == MissionType.RepairFacility &&
                        !String.IsNullOrEmpty(questMissionData.ParamId) &&
                        IsFacilityExist(questMissionData.ParamId, out model))
                    {
                        if (model.Level > 0 || model.ProducingAt > 0)
                        {
                            questModel.Value.MissionsCount[j] = questMissionData.Count;
                        }
                    }

                    // LevelCount missions store the current level itself; every other type adds
                    // count.
                    if (questMissionData.Type == MissionType.LevelCount)
                    {
                        questModel.Value.MissionsCount[j] = (int)Info.Level;
                    }
                    else
                    {
                        questModel.Value.MissionsCount[j] += count;
                    }
                    // Progress never goes above the target, so the equality test below and in the
                    // earlier skip stays exact.
                    if (questModel.Value.MissionsCount[j] > questMissionData.Count)
                    {
                        questModel.Value.MissionsCount[j] = questMissionData.Count;
                    }

                    bool isQuestClear = questModel.Value.MissionsCount[j] == questMissionData.Count;
                    Melvator.GameEvent.GameEvent.OnQuest(null, new QuestEventArgs(questModel.Key, questData.Id, false, isQuestClear, isQuestClear));
                }
            }
        }

        /// <summary>
        /// Decides whether the quest held for type is finished. Item, facility, livestock and level
        /// missions are measured against live state, the others against stored progress. With
        /// useCheat and the cheat view enabled it returns true at once.
        /// </summary>
        public bool CheckQuestComplete(string type, bool useCheat = false)
        {
            if (useCheat && SystemOption.EnableCheatView)
            {
                return true; // チートビューの場合
            }
            if (!Quests.ContainsKey(type))
            {
                return false;
            }

            QuestModel quest = Quests[type];
            if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                return false;
            }

            QuestData questData = ConstData.Instance.Quest[quest.Id];
            // If the stored mission list and the master list differ in length, the quest counts as
            // unfinished until CheckQuest or GetQuestMissionCount has padded it.
            if (quest.MissionsCount.Count != questData.Missions.Count)
            {
                return false;
            }

            for (int i = 0; i < questData.Missions.Count; i++)
            {
                int count = quest.MissionsCount[i];
                QuestMissionData questMissionData = questData.Missions[i];

                // Live values replace stored progress for these types, so selling items or moving
                // facilities can take a quest out of the finished state.
                if (questMissionData.Type == MissionType.ItemRequest)
                {
                    if (String.IsNullOrEmpty(questMissionData.ParamId))
                    {
                        return false;
                    }
                    count = GetItemCount(questMissionData.ParamId);
                }
                else if (questMissionData.Type == MissionType.FacilityCount || questMissionData.Type == MissionType.LivestockCount)
                {
                    if (String.IsNullOrEmpty(questMissionData.ParamId))
                    {
                        return false;
                    }
                    count = GetFacilityCount(questMissionData.ParamId);
                }
                else if (questMissionData.Type == MissionType.LevelCount)
                {
                    count = (int)Info.Level;
                }
                else if (questMissionData.Type == MissionType.MelvatorTutorial)
                {
                    return false;  // 即時完了しない
                }

                // Every mission must reach its target; the first one that falls short ends the
                // check with false.
                if (questMissionData.Count > count)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the progress to show for one mission, reading live state for item, facility,
        /// livestock and level missions and stored progress for the rest. It returns 0 when the
        /// type, quest or index is unknown.
        /// </summary>
        public int GetQuestMissionCount(string type, int index)
        {
            if (!Quests.ContainsKey(type))
            {
                return 0;
            }

            QuestModel quest = Quests[type];
            if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                return 0;
            }

            QuestData questData = ConstData.Instance.Quest[quest.Id];
            if (questData.Missions.Count <= index)
            {
                return 0;
            }

            // Appends at most one zero, which covers the common case of the list being one entry
            // short.
            if (quest.MissionsCount.Count <= index)
            {
                quest.MissionsCount.Add(0);
            }

            QuestMissionData questMissionData = questData.Missions[index];
            if (questMissionData.Type == MissionType.ItemRequest)
            {
                if (String.IsNullOrEmpty(questMissionData.ParamId))
                {
                    return 0;
                }
                return GetItemCount(questMissionData.ParamId);
            }
            if (questMissionData.Type == MissionType.FacilityCount || questMissionData.Type == MissionType.LivestockCount)
            {
                if (String.IsNullOrEmpty(questMissionData.ParamId))
                {
                    return 0;
                }
                return GetFacilityCount(questMissionData.ParamId);
            }
            if (questMissionData.Type == MissionType.LevelCount)
            {
                return (int)Info.Level;
            }
            return quest.MissionsCount[index];
        }

        /// <summary>
        /// True when the given quest starts with missionType and some held quest, whose reward is
        /// not taken yet, also starts with that type. The given quest's id is not compared, so any
        /// held quest of that mission type counts.
        /// </summary>
        public bool HasQuestMission(QuestData questData, MissionType missionType)
        {
            if (questData == null || questData.Missions == null || questData.Missions.Count == 0 || questData.Missions[0].Type != missionType) { return false; }
            foreach (KeyValuePair<string, QuestModel> quests in Quests)
            {
                QuestModel quest = quests.Value;
                if (!ConstData.Instance.Quest.ContainsKey(quest.Id)) { continue; }

                QuestData currentQuestData = ConstData.Instance.Quest[quest.Id];
                if (currentQuestData.Missions.Count == 0) { continue; }

                QuestMissionData questMissionData = currentQuestData.Missions[0];
                if (questMissionData.Type == missionType && !quest.RewardReceived) { return true; }
            }
            return false;
        }
        #endregion

        #region EventQuest

        /// <summary>
        /// Moves the current step of the weekly event quest forward when its mission matches the
        /// signal, then raises a "weekly" event.
        /// </summary>
        void CheckEventQuest(MissionType type, string paramId, int count)
        {
            if (EventQuestWeekly == null) { return; }
            int step = EventQuestWeekly.GetCurrentStep();
            // A step index beyond either the mission list or the completion flags means there is
            // nothing left to move forward.
            if (EventQuestWeekly.Missions.Count <= step || EventQuestWeekly.IsCompleted.Count <= step) { return; }
            QuestMissionData questMissionData = EventQuestWeekly.Missions[step];
            if (questMissionData.Type != type) { return; }
            if (!String.IsNullOrEmpty(questMissionData.ParamId) && !questMissionData.ParamId.Equals(paramId)) { return; }
            EventQuestWeekly.OnProgress(step, count);

            // shouldFireEvent is true only while the step is done but not yet flagged as
            // completed, so the completion signal stops once IsCompleted is set for that step.
            bool shouldFireEvent = EventQuestWeekly.IsComplete(step) && !EventQuestWeekly.IsCompleted[step];
            Melvator.GameEvent.GameEvent.OnEventQuest(null, new QuestEventArgs("weekly", null, false, shouldFireEvent, false));
        }

        /// <summary>
        /// Adds progress to the newbie event's current mission and raises a "newbie" event that
        /// reports whether its target is met.
        /// </summary>
        void CheckEventNewbie(MissionType type, string paramId, int count)
        {
            if (EventNewbie == null || EventNewbie.IsCompleted) { return; }
            EventNewbieData eventNewbieData;
            // The row checked is the one at Step + 1. Rows that are not Mission rows, and a
            // missing row, take no progress.
            if (!ConstData.Instance.EventNewbie.TryGetValue(EventNewbie.Step + 1, out eventNewbieData) || eventNewbieData.Type != NewbieDataType.Mission) { return; }
            if (eventNewbieData.MissionType != type) { return; }
            if (!String.IsNullOrEmpty(eventNewbieData.DataId) && eventNewbieData.DataId != paramId) { return; }
            EventNewbie.Count += count;

            // Progress is clamped to the row's target, so isComplete below becomes true exactly at
            // the target.
            if (EventNewbie.Count > eventNewbieData.Count)
            {
                EventNewbie.Count = eventNewbieData.Count;
            }

            bool isComplete = EventNewbie.Count >= eventNewbieData.Count;
            Melvator.GameEvent.GameEvent.OnEventQuest(null, new QuestEventArgs("newbie", null, false, isComplete, false));
        }

        #endregion

        #region Farm

        /// <summary>
        /// An area can be expanded when its id is numeric, it has an unlock row, it is not expanded
        /// yet, and every bridge whose id range covers it is repaired. Example: a bridge with
        /// AreaIdMin 3 and AreaIdMax 6 must be repaired before area "4" can open.
        /// </summary>
        public bool IsExpandableArea(string areaId)
        {
            int intAreaId;
            if (!Int32.TryParse(areaId, out intAreaId))
            {
                return false;
            }
            FarmAreaUnlockData farmAreaUnlockData;
            if (!ConstData.Instance.FarmAreaUnlock.TryGetValue(areaId, out farmAreaUnlockData))
            {
                return false;
            }
            if (Area.ExpandedAreas.Contains(areaId))
            {
                return false;
            }
            foreach (KeyValuePair<string, FarmBridgeData> keyValuePair in ConstData.Instance.FarmBridge)
            {
                if (keyValuePair.Value == null) { continue; }

                string bridgeDataId = keyValuePair.Key;
                FarmBridgeData farmBridgeData = keyValuePair.Value;
                if (farmBridgeData.AreaIdMin <= intAreaId && intAreaId <= farmBridgeData.AreaIdMax)
                {
                    if (!Area.IsRepairedBridge(bridgeDataId))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Increments the counter before returning it, so a counter of 0 produces "1". Keys stay
        /// unique only while the saved counter is at least every numeric key already used.
        /// </summary>
        public string NewFacilityObjectId()
        {
            FacilityCounter += 1;
            return FacilityCounter.ToString();
        }

        /// <summary>
        /// Counts placed facilities only; stored ones are left out.
        /// </summary>
        public int GetFacilityCount(string dataId)
        {
            return GetFacilityCount(dataId, false);
        }

        /// <summary>
        /// With countStored false, stored instances are skipped. With true, every instance with the
        /// data id is counted.
        /// </summary>
        public int GetFacilityCount(string dataId, bool countStored)
        {
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (!countStored)
                {
                    if (keyValuePair.Value.IsStored) { continue; }
                }
                if (keyValuePair.Value.DataId == dataId) { count += 1; }
            }
            return count;
        }

        /// <summary>
        /// Counts only the stored instances of the data id, the opposite of GetFacilityCount with
        /// countStored false.
        /// </summary>
        public int GetFacilityStoreCount(string dataId)
        {
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (keyValuePair.Value.DataId == dataId && keyValuePair.Value.IsStored) { count += 1; }
            }
            return count;
        }

        /// <summary>
        /// Finds the landmark row for a facility model whose master type is Landmark. Level 0 is
        /// read as level 1, so a facility not yet upgraded still matches the first landmark row.
        /// </summary>
        public bool TryGetLandmarkData(FacilityModel model, out LandmarkData landmarkData)
        {
            FacilityData facilityData = null;
            landmarkData = null;

            if (model == null ||
                !ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData) || facilityData.DecoType != DecoType.Landmark)
            {
                return false;
            }

            // Unlike the objectId overload below, a level of 0 or less is looked up as 1.
            int level = model.Level > 0 ? model.Level : 1;
            landmarkData = ConstData.Instance.Landmark.Find(t => t.DataId == model.DataId && t.Level == level);

            if (landmarkData == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same lookup by object key, but it uses the model's level exactly as stored, so a level-0
        /// facility matches only a level-0 landmark row.
        /// </summary>
        public bool TryGetLandmarkData(string objectId, out LandmarkData landmarkData)
        {
            landmarkData = null;
            FacilityModel model = null;
            FacilityData facilityData = null;

            if (!String.IsNullOrEmpty(objectId) &&
                Facility.TryGetValue(objectId, out model) &&
                ConstData.Instance.Facility.TryGetValue(model.DataId, out facilityData) && facilityData.DecoType == DecoType.Landmark)
            {
                landmarkData = ConstData.Instance.Landmark.Find(t => t.DataId == model.DataId && t.Level == model.Level);
            }

            if (landmarkData == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first stored instance of the data id in enumeration order, or false with an
        /// empty key and a null model.
        /// </summary>
        public bool TryGetStoredFacility(string dataId, out string objectId, out FacilityModel model)
        {
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (keyValuePair.Value.DataId == dataId && keyValuePair.Value.IsStored)
                {
                    objectId = keyValuePair.Key;
                    model = keyValuePair.Value;
                    return true;
                }
            }
            objectId = String.Empty;
            model = null;
            return false;
        }

        /// <summary>
        /// Counts placed (not stored) instances of the data id, the same as GetFacilityCount with
        /// countStored false.
        /// </summary>
        public int HowManyInstalled(string dataId)
        {
            int numInstalled = 0;
            foreach (KeyValuePair<string, FacilityModel> model in Facility)
            {
                if (dataId.Equals(model.Value.DataId) && !model.Value.IsStored)
                {
                    numInstalled += 1;
                }
            }
            return numInstalled;
        }

        /// <summary>
        /// True when each listed data id has at least one placed instance; an empty list returns
        /// true. Duplicate ids in the list need only one instance between them.
        /// </summary>
        public bool AreInstalled(List<string> dataIds)
        {
            HashSet<string> facilities = new HashSet<string>();
            foreach (KeyValuePair<string, FacilityModel> model in Facility)
            {
                if (!String.IsNullOrEmpty(model.Value.DataId) && !model.Value.IsStored)
                {
                    facilities.Add(model.Value.DataId);
                }
            }

            for (int i = 0; i < dataIds.Count; ++i)
            {
                if (!facilities.Contains(dataIds[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The count excludes stored instances, so putting a facility into storage frees a slot
        /// under the limit.
        /// </summary>
        public bool IsFacilityLimit(string dataId)
        {
            int facilityCount;
            int limit;
            FindSalesInfo(dataId, out facilityCount, out limit);
            if (limit == 0)
            {
                return false; // 無限
            }
            if (facilityCount < limit)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the build experience of the sales tier the placed count falls into. Facilities
        /// with Level above 0 are counted, and the tiers' MaxCount values are added up until they
        /// cover that count. Example: tiers of 1, 2 and 3 with BuildExp 10, 20 and 30 and a count
        /// of 2: the running total is 1, then 3, so 20 is returned.
        /// </summary>
        public int GetFacilityExp(string facilityId)
        {
            if (!ConstData.Instance.Facility.ContainsKey(facilityId))
            {
                return 0;
            }
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (keyValuePair.Value.DataId == facilityId && keyValuePair.Value.Level > 0) { count += 1; }
            }

            int total = 0;
            List<SalesInformationData> salesInformationDataList = ConstData.Instance.SalesInformation.FindAll(x => x.ObjectId == facilityId);
            if (salesInformationDataList == null)
            {
                return 0;
            }
            foreach (SalesInformationData salesInformationData in salesInformationDataList)
            {
                total += salesInformationData.MaxCount;
                if (count <= total)
                {
                    return salesInformationData.BuildExp;
                }
            }
            return 0;
        }

        /// <summary>
        /// Gives the unlock level of the tier FindSalesInfo picks, or -1 when the facility has no
        /// tiers. The picked tier may already be unlocked.
        /// </summary>
        public int GetFacilityNextUnlockLevel(string facilityId)
        {
            SalesInformationData salesInformationData = FindSalesInfo(facilityId);
            if (salesInformationData == null)
            {
                return -1;
            }
            return salesInformationData.UnlockLevel;
        }

        /// <summary>
        /// Convenience overloads that leave stored instances out of the current count.
        /// </summary>
        public SalesInformationData FindSalesInfo(string facilityId)
        {
            int facilityCount;
            int limit;
            return FindSalesInfo(facilityId, false, out facilityCount, out limit);
        }

        public SalesInformationData FindSalesInfo(string facilityId, out int current, out int limit)
        {
            return FindSalesInfo(facilityId, false, out current, out limit);
        }

        /// <summary>
        /// Picks the sales tier that applies to the next purchase. current is the owned count, and
        /// limit is the sum of MaxCount over the unlocked tiers walked before the first locked one.
        /// Example: tiers (unlock 1, max 2) and (unlock 10, max 3) at level 5 with 2 owned. Tier
        /// one gives limit 2, but 2 is not below 2; tier two is locked, so it is returned with
        /// limit 2, which CheckBuyFacility reports as the count maximum.
        /// </summary>
        public SalesInformationData FindSalesInfo(string facilityId, bool isCountStored, out int current, out int limit)
        {
            current = GetFacilityCount(facilityId, isCountStored);
            limit = 0;

            if (!ConstData.Instance.Facility.ContainsKey(facilityId))
            {
                return null;
            }

            List<SalesInformationData> salesInformationDataList = ConstData.Instance.SalesInformation.FindAll(x => x.ObjectId == facilityId);
            if (salesInformationDataList.Count == 0)
            {
                return null;
            }

            SalesInformationData ret = null;
            for (int i = 0; i < salesInformationDataList.Count; ++i)
            {
                SalesInformationData data = salesInformationDataList[i];
                if (data == null) { continue; }

                // The first locked tier ends the walk. If no earlier tier was chosen, it is
                // returned so the caller can show its UnlockLevel.
                if (data.UnlockLevel > (int)Info.Level)
                {
                    if (ret == null)
                    {
                        ret = data;
                    }
                    break;
                }
                // limit keeps growing over every unlocked tier, even after a tier has been chosen,
                // so it reflects the full unlocked allowance.
                limit += data.MaxCount;

                if (ret == null)
                {
                    // The first tier with room left is chosen. A running limit of 0 means the
                    // tiers so far have no cap, so that tier is chosen too.
                    if (current < limit || limit == 0)
                    {
                        ret = data;
                    }
                }
            }

            // When every unlocked tier is full and none is locked, the last tier is returned, and
            // the caller's limit test reports the maximum.
            if (ret == null)
            {
                ret = salesInformationDataList[salesInformationDataList.Count - 1];
            }

            return ret;
        }

        public ResultType CheckBuyFacility(string dataId)
        {
            HashSet<CurrencyType> types;
            Dictionary<string, Int32> lackMaterial;
            return CheckBuyFacility(dataId, out types, out lackMaterial);
        }

        /// <summary>
        /// Checks a purchase in a fixed order: master data, count limit, unlock level, green
        /// points, then prices. It returns the first failure found. types receives every currency
        /// the price uses, and lackMaterial the amount missing for each currency id.
        /// </summary>
        public ResultType CheckBuyFacility(string dataId, out HashSet<CurrencyType> types, out Dictionary<string, Int32> lackMaterial)
        {
            types = new HashSet<CurrencyType>();
            lackMaterial = new Dictionary<string, Int32>();

            int current;
            int limit;
            SalesInformationData data = FindSalesInfo(dataId, out current, out limit);
            if (data == null) { return ResultType.NotExistsData; }
            if (limit > 0 && limit <= current) { return ResultType.FacilityCountMax; }
            if (data.UnlockLevel > (int)Info.Level) { return ResultType.UnlockLevel; }

            FacilityData facilityData;
            if (!ConstData.Instance.Facility.TryGetValue(data.ObjectId, out facilityData)) { return ResultType.NotExistsData; }
            // A negative GreenPoint uses up points. The free amount, placed total minus used from
            // GetDP, must cover it. Example: total 20, used 15, cost -6 gives 5 < 6, so
            // NotEnoughGreenPoint.
            if (facilityData.GreenPoint < 0)
            {
                int total, use;
                GetDP(out total, out use);
                if (total - use < Math.Abs(facilityData.GreenPoint))
                {
                    return ResultType.NotEnoughGreenPoint;
                }
            }

            if (data.PriceInfo != null)
            {
                for (int i = 0; i < data.PriceInfo.Count; ++i)
                {
                    SalesPrice salesPrice = data.PriceInfo[i];
                    if (!types.Contains(salesPrice.Currency))
                    {
                        types.Add(salesPrice.Currency);
                    }

                    switch (salesPrice.Currency)
                    {
                        case CurrencyType.GameMoney:
                            if (!CheckCurrency("10100000", salesPrice.Price))
                            {
                                // The missing amount is the price minus the current balance,
                                // stored under the currency id used for game money in this class.
                                lackMaterial["10100000"] = salesPrice.Price - (int)Info.GameMoney;
                            }
                            break;
                        case CurrencyType.Cash:
                            // Cash is checked through CashHelper and not through CheckCurrency.
                            if (!CashHelper.GetHelper().CheckCash(this, salesPrice.Price))
                            {
                                lackMaterial["10200000"] = salesPrice.Price - Info.Cash;
                            }
                            break;
                        case CurrencyType.MelvatorPoint:
                            if (!CheckCurrency(salesPrice.Id, salesPrice.Price))
                            {
                                // Melvator points are kept per currency id, so the shortage is
                                // keyed by the price row's own id.
                                int has = Info.MelvatorPoint.ContainsKey(salesPrice.Id) ? Info.MelvatorPoint[salesPrice.Id] : 0;
                                lackMaterial[salesPrice.Id] = salesPrice.Price - has;
                            }
                            break;
                    }
                }

                // Two or more shortages give the general NotEnoughCurrency. A single shortage is
                // reported by its currency type, which is looked up from the key in the currency
                // table.
                if (lackMaterial.Count > 0)
                {
                    if (lackMaterial.Count >= 2)
                    {
                        return ResultType.NotEnoughCurrency;
                    }

                    CurrencyData currencyData;
                    string key = lackMaterial.Keys.FirstOrDefault();
                    if (ConstData.Instance.Currency.TryGetValue(key, out currencyData))
                    {
                        if (currencyData.Type == CurrencyType.Cash)
                        {
                            return ResultType.NotEnoughCash;
                        }
                        else if (currencyData.Type == CurrencyType.GameMoney)
                        {
                            return ResultType.NotEnoughGameMoney;
                        }
                        else if (currencyData.Type == CurrencyType.MelvatorPoint)
                        {
                            return ResultType.NotEnoughMelvatorPoint;
                        }
                    }
                }
            }

            return ResultType.OK;
        }

        /// <summary>
        /// Builds a sales row for a data id that has none: a Deco item with no unlock level, no
        /// count cap, no build experience and a single Cash price of 0.
        /// </summary>
        public static SalesInformationData newDummySalesInfomationData(string dataId)
        {
            return new SalesInformationData() {
                Id = dataId,
                ShopType = ShopType.Deco,
                ObjectId = dataId,
                UnlockLevel = 0,
                MaxCount = 0,
                PriceInfo = new List<SalesPrice>() { new SalesPrice() { Currency = CurrencyType.Cash, Price = 0 } },
                BuildExp = 0,
                OpenDate = null,
                CloseDate = null
            };
        }

        /// <summary>
        /// Returns the placed facility covering the cell, or null.
        /// </summary>
        public FacilityModel GetFacilityAt(int col, int row)
        {
            string objectId = string.Empty;
            return GetFacilityAt(col, row, out objectId);
        }

        public FacilityModel GetFacilityAt(int col, int row, out string objectId)
        {
            objectId = string.Empty;
            // Coordinates below zero, or above FarmColSize or FarmRowSize, return null without
            // scanning.
            if (col < 0 || row < 0 || col - 1 >= Define.FarmColSize || row - 1 >= Define.FarmRowSize)
            {
                return null;
            }
            foreach (KeyValuePair<string, FacilityModel> model in Facility)
            {
                FacilityModel current = model.Value;
                if (current.IsStored) { continue; }

                FacilityData facilityData = null;
                if (!ConstData.Instance.Facility.TryGetValue(current.DataId, out facilityData)) { continue; }

                int width = facilityData.ColSize;
                int height = facilityData.RowSize;
                // A rotated facility swaps its column and row sizes before the overlap test.
                if (current.Rotate)
                {
                    width = facilityData.RowSize;
                    height = facilityData.ColSize;
                }

                // The cell is tested as a 1x1 rectangle, and the first facility covering it in
                // enumeration order wins.
                if (IsIntersect(col, row, 1, 1, current.Col, current.Row, width, height))
                {
                    objectId = model.Key;
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the key of the first instance with the data id, stored or placed, or null when
        /// there is none.
        /// </summary>
        public string GetFacilityObjectId(string dataId)
        {
            foreach (var kv in Facility)
            {
                if (kv.Value != null && kv.Value.DataId == dataId)
                {
                    return kv.Key;
                }
            }
            return null;
        }

        public bool IsLandable(int col, int row, int colSize, int rowSize, string objectId, FacilityData data)
        {
            return IsLandable(col, row, colSize, rowSize, objectId, null, data);
        }

        /// <summary>
        /// Decides whether a colSize x rowSize footprint can go at (col, row). objectId is the
        /// facility being moved, which is ignored as an obstacle, as are the keys in
        /// exceptObjectId. When data is given, occupancy is read from the client tile map. The
        /// model-based scan below runs only when data is null.
        /// </summary>
        public bool IsLandable(int col, int row, int colSize, int rowSize, string objectId, HashSet<string> exceptObjectId, FacilityData data)
        {  // 配置
            if (!IsLandableArea(col, row, colSize, rowSize))
            {
                return false;
            }

            // Obstacles only need the area check and may be placed over anything else.
            if (data != null && data.Type == FacilityType.Obstacle)
            {
                return true;
            }

            if (data != null)
            {
                return IsLandableClient(col, row, colSize, rowSize, objectId, exceptObjectId, data);
            }


            // Marks cells of the footprint already shared with a floor or decoration, so that
            // IsOverlapable can refuse a second sharer on the same cell.
            bool[,] checks = new bool[colSize, rowSize];
            foreach (KeyValuePair<string, FacilityModel> model in Facility)
            {
                FacilityModel current = model.Value;

                if (exceptObjectId != null && exceptObjectId.Contains(model.Key))
                {
                    continue;
                }

                FacilityData facilityData = null;
                if (!ConstData.Instance.Facility.TryGetValue(current.DataId, out facilityData)) { continue; }

                // The facility being moved, deleted facilities and stored facilities take up no
                // cells.
                if (model.Key == objectId || model.Value.DeletedAt > 0L || model.Value.IsStored) { continue; }

                if (facilityData.Type == FacilityType.Livestock || facilityData.Type == FacilityType.Melvator)
                {
                    // 家畜は交差しても配置可能
                }
                else
                {

                    // Footprints of existing facilities are swapped when rotated, as in
                    // GetFacilityAt.
                    int width = current.Rotate ? facilityData.RowSize : facilityData.ColSize;
                    int height = current.Rotate ? facilityData.ColSize : facilityData.RowSize;
                    if (IsIntersect(col, row, colSize, rowSize, current.Col, current.Row, width, height))
                    {
                        // In this branch data is null, so IsOverlapable returns false and any
                        // intersection with a non-livestock facility blocks placement.
                        if (!IsOverlapable(ref checks, col, colSize, row, rowSize, model.Value, facilityData, data))
                        {
                            return false;
                        }
                    }
                }
            }

            if (Obstacles != null)
            {
                FacilityData obstacle = null;
                foreach (KeyValuePair<string, HashSet<KeyValuePair<Int32, Int32>>> kv in Obstacles)
                {
                    if (kv.Value == null) { continue; }

                    // Only the text before the first underscore is looked up, so several keys can
                    // share one obstacle type and its size.
                    string dataId = kv.Key.Split(new[] { '_' })[0];
                    if (!ConstData.Instance.Facility.TryGetValue(dataId, out obstacle)) { continue; }

                    HashSet<KeyValuePair<Int32, Int32>> posList = kv.Value;
                    foreach (KeyValuePair<Int32, Int32> pos in posList)
                    {
                        Int32 col1 = pos.Key, row1 = pos.Value;
                        // Obstacle footprints use the master size without rotation.
                        if (IsIntersect(col, row, colSize, rowSize, col1, row1, obstacle.ColSize, obstacle.RowSize))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the map itself: the footprint must lie on the farm, must not touch an unrepaired
        /// bridge, and must not touch a cell of an area that is not expanded yet.
        /// </summary>
        bool IsLandableArea(int col, int row, int colSize, int rowSize)
        {
            // The last covered column is col + colSize - 1 and must be below FarmColSize; rows
            // work the same way. With a size of 100, col 98 and width 2 ends on 99 and passes,
            // while col 99 and width 2 ends on 100 and fails.
            if (col < 0 || row < 0 || col - 1 + colSize >= Define.FarmColSize || row - 1 + rowSize >= Define.FarmRowSize)
            {
                return false;
            }

            foreach (KeyValuePair<string, FarmBridgeData> keyValuePair in ConstData.Instance.FarmBridge)
            {
                string bridgeDataId = keyValuePair.Key;
                FarmBridgeData farmBridgeData = keyValuePair.Value;

                if (Area.IsRepairedBridge(bridgeDataId))
                {
                    continue;
                }
                // Repaired bridges were skipped above, so only unrepaired bridge areas block.
                if (IsIntersect(col, row, colSize, rowSize, farmBridgeData.AreaCol, farmBridgeData.AreaRow, farmBridgeData.AreaColSize, farmBridgeData.AreaRowSize))
                {
                    return false;
                }
            }

            foreach (KeyValuePair<string, FarmAreaData> keyValuePair in ConstData.Instance.FarmArea)
            {
                string farmAreaDataId = keyValuePair.Key;
                FarmAreaData farmAreaData = keyValuePair.Value;
                if (Area.ExpandedAreas != null && Area.ExpandedAreas.Contains(farmAreaDataId))
                {
                    continue;
                }
                // Area positions are single cells, so each is tested as a 1x1 rectangle.
                foreach (AreaPositionData areaPositionData in farmAreaData.Positions)
                {
                    if (IsIntersect(col, row, colSize, rowSize, areaPositionData.Col, areaPositionData.Row, 1, 1))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reports the first area, in enumeration order, that is not expanded yet and has a cell
        /// inside the footprint. When there is none, areaId is empty.
        /// </summary>
        public bool IsOnUnexpandedArea(int col, int row, int colSize, int rowSize, out string areaId)
        {
            foreach (KeyValuePair<string, FarmAreaData> keyValuePair in ConstData.Instance.FarmArea)
            {
                areaId = keyValuePair.Key;
                FarmAreaData farmAreaData = keyValuePair.Value;
                if (Area.ExpandedAreas != null && Area.ExpandedAreas.Contains(areaId))
                {
                    continue;
                }
                foreach (AreaPositionData areaPositionData in farmAreaData.Positions)
                {
                    if (IsIntersect(col, row, colSize, rowSize, areaPositionData.Col, areaPositionData.Row, 1, 1))
                    {
                        return true;
                    }
                }
            }
            areaId = String.Empty;
            return false;
        }

        /// <summary>
        /// Checks placement against the live tile map of Farm.Farm.Instance instead of saved
        /// models. Every tile in the footprint must be valid, and any occupant that
        /// isExceptFacility does not excuse blocks the placement. A missing tile map rejects every
        /// placement.
        /// </summary>
        public bool IsLandableClient(int col, int row, int colSize, int rowSize, string objectId, HashSet<string> exceptObjectId, FacilityData data)
        {
            TileMgr tileMgr = Farm.Farm.Instance.Terrain.Tiles;
            if (tileMgr == null)
            {
                return false;
            }

            for (int xi = col; xi < col + colSize; xi++)
            {
                for (int yi = row; yi < row + rowSize; yi++)
                {
                    if (!tileMgr.IsValidTile(xi, yi))
                    {
                        return false;
                    }

                    // 貯蔵中の施設・削除の際のカーソル対象外の施設は除外
                    Tile tile = tileMgr.GetTileByIndex(xi, yi);
                    // When a floor is being placed, an existing floor blocks, while a facility on
                    // top blocks only if it is not a Deco, FruitBush, FruitTree or Treasure.
                    if (data.DecoType == DecoType.Floor)
                    {
                        if (tile.Floor != null)
                        {
                            if (!isExceptFacility(tile.Floor, exceptObjectId, objectId))
                            {
                                return false;
                            }
                        }
                        if (tile.Facility != null)
                        {
                            FacilityType type = tile.Facility.Data.Type;
                            bool isSkip = type == FacilityType.Deco || type == FacilityType.FruitBush || type == FacilityType.FruitTree || type == FacilityType.Treasure;  // 装飾品はスキップ、それ以外は施設を優先してチェック

                            if (!isSkip && !isExceptFacility(tile.Facility, exceptObjectId, objectId))
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // When anything else is placed, an existing facility blocks, and a floor
                        // blocks unless the item placed is one of those decoration types.
                        if (tile.Facility != null)
                        {
                            if (!isExceptFacility(tile.Facility, exceptObjectId, objectId))
                            {
                                return false;
                            }
                        }
                        if (tile.Floor != null)
                        {
                            FacilityType type = data.Type;
                            bool isSkip = type == FacilityType.Deco || type == FacilityType.FruitBush || type == FacilityType.FruitTree || type == FacilityType.Treasure;  // 装飾品はスキップ、それ以外は床を優先してチェック
                            if (!isSkip && !isExceptFacility(tile.Floor, exceptObjectId, objectId))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True means the occupant does not block. That holds when it is missing, excluded, unknown
        /// to the master table, the object being moved, deleted or stored.
        /// </summary>
        public bool isExceptFacility(Farm.Facility facility, HashSet<string> exceptObjectId, string floatingObjectId)
        {
            if (facility == null)
            {
                return true;  // スキップ
            }
            if (exceptObjectId != null && exceptObjectId.Contains(facility.ObjectId))
            {
                return true;
            }
            if (!ConstData.Instance.Facility.ContainsKey(facility.DataId))
            {
                return true;
            }
            if (facility.ObjectId == floatingObjectId)
            {
                return true;
            }
            if (facility.Model.DeletedAt > 0L)
            {
                return true;
            }
            if (facility.Model.IsStored)
            {
                return true;
            }

            return false; // 他の施設と干渉してしまうとき
        }

        /// <summary>
        /// Lets a floor and a decoration-type facility share cells. Each shared cell is marked in
        /// checks, whose indices are relative to the footprint's origin, and a cell that is already
        /// marked or lies outside the footprint refuses placement. This keeps each cell to at most
        /// one floor/decoration pairing.
        /// </summary>
        public bool IsOverlapable(ref bool[,] checks, int col, int colSize, int row, int rowSize, FacilityModel model, FacilityData curntData, FacilityData landFacilityData)
        {
            if (landFacilityData == null || curntData == null)
            {
                return false;
            }

            // Two floors, or two things that are not floors, may never overlap.
            if ((landFacilityData.DecoType != DecoType.Floor && curntData.DecoType != DecoType.Floor) ||
                (landFacilityData.DecoType == DecoType.Floor && curntData.DecoType == DecoType.Floor))
            {
                return false;
            }

            // どちらが床かを判定
            var overlapData = landFacilityData.DecoType == DecoType.Floor ? curntData : landFacilityData;

            // Only fruit bushes, fruit trees, decorations and treasures may sit on a floor, or
            // have a floor placed under them.
            bool isTarget = overlapData.Type == FacilityType.FruitBush ||
                            overlapData.Type == FacilityType.FruitTree ||
                            overlapData.Type == FacilityType.Deco ||
                            overlapData.Type == FacilityType.Treasure;

            if (!isTarget)
            {
                return false;
            }

            int minCol, maxCol, minRow, maxRow;
            // Only the cells both rectangles cover are marked.
            GetCollideRect(col, row, colSize, rowSize, model, curntData, out minCol, out minRow, out maxCol, out maxRow);
            for (int j = minCol; j <= maxCol; j++)
            {
                for (int k = minRow; k <= maxRow; k++)
                {
                    int cindex = j - col;
                    int rindex = k - row;

                    // Cells of the shared rectangle that fall outside the checks grid count as a
                    // refusal.
                    if (cindex < 0 || checks.GetLength(0) <= cindex ||
                        checks.GetLength(1) <= rindex || 0 > rindex)
                    {
                        return false;
                    }

                    if (checks[cindex, rindex])
                    {
                        return false;
                    }
                    else
                    {
                        checks[cindex, rindex] = true;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Computes the shared rectangle of a footprint and an existing facility, with all bounds
        /// inclusive, using the existing facility's size without rotation. Example: (2,3) size 3x2
        /// covers cols 2 to 4 and rows 3 to 4; (4,1) size 2x3 covers cols 4 to 5 and rows 1 to 3;
        /// the result is col 4 to 4 and row 3 to 3.
        /// </summary>
        private void GetCollideRect(int facility1Col, int facility1Row, int facility1ColSize, int facility1RowSize, FacilityModel facility2, FacilityData facility2Data, out int minCol, out int minRow, out int maxCol, out int maxRow)
        {
            int facility1LastColOffset = facility1ColSize - 1;
            int facility1LastRowOffset = facility1RowSize - 1;
            int facility2LastColOffset = facility2Data.ColSize - 1;
            int facility2LastRowOffset = facility2Data.RowSize - 1;

            minCol = facility1Col < facility2.Col ? facility2.Col : facility1Col;
            maxCol = facility1Col + facility1LastColOffset > facility2.Col + facility2LastColOffset ? facility2.Col + facility2LastColOffset : facility1Col + facility1LastColOffset;
            minRow = facility1Row < facility2.Row ? facility2.Row : facility1Row;
            maxRow = facility1Row + facility1LastRowOffset > facility2.Row + facility2LastRowOffset ? facility2.Row + facility2LastRowOffset : facility1Row + facility1LastRowOffset;
        }

        /// <summary>
        /// Rectangles are given as origin and size in cells, with inclusive ends, so touching edges
        /// do not count. (0,0) size 2x2 and (2,0) size 1x1 do not intersect, because col 2 is past
        /// the last column 1.
        /// </summary>
        bool IsIntersect(int col1, int row1, int colSize1, int rowSize1, int col2, int row2, int colSize2, int rowSize2)
        {
            return !(col2 > col1 + colSize1 - 1 || col2 + colSize2 - 1 < col1 || row2 > row1 + rowSize1 - 1 || row2 + rowSize2 - 1 < row1);
        }

        /// <summary>
        /// Counts stored and placed instances alike, and stops at the first match.
        /// </summary>
        public bool IsFacilityExist(string dataId)
        {
            foreach (KeyValuePair<string, FacilityModel> model in Facility)
            {
                if (model.Value.DataId.Equals(dataId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like the overload above, it also returns the first matching model, stored or placed.
        /// </summary>
        public bool IsFacilityExist(string dataId, out FacilityModel model)
        {
            model = null;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (keyValuePair.Value.DataId.Equals(dataId))
                {
                    model = keyValuePair.Value;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region StoreableItem

        /// <summary>
        /// Empty string when the id is empty or unknown, or when no warehouse accepts its type.
        /// </summary>
        public string FindWarehouseId(string itemId)
        {
            ItemData itemData;
            if (String.IsNullOrEmpty(itemId) || !ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return String.Empty;
            }

            return FindWarehouseId(itemData.Type);
        }

        /// <summary>
        /// Returns the first warehouse whose accepted item types include itemType, in store order.
        /// </summary>
        public string FindWarehouseId(ItemType itemType)
        {
            JsonStore<WarehouseData> store = ConstData.Instance.Warehouse;
            foreach (KeyValuePair<string, WarehouseData> keyValuePair in store)
            {
                if (keyValuePair.Value == null || keyValuePair.Value.ContainableItemTypes == null)
                {
                    continue;
                }
                if (keyValuePair.Value.ContainableItemTypes.Contains(itemType))
                {
                    return keyValuePair.Key;
                }
            }

            return String.Empty;
        }

        public WarehouseModel FindWarehouse(string itemId)
        {
            ItemData itemData;
            if (!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return null;
            }

            return FindWarehouse(itemData.Type);
        }

        /// <summary>
        /// Unlike FindWarehouseId, this walks the whole store and keeps the result of the last
        /// matching warehouse. If that warehouse is missing from the user's Warehouse, the result
        /// is null even when an earlier match existed.
        /// </summary>
        public WarehouseModel FindWarehouse(ItemType itemType)
        {
            WarehouseModel warehouse = null;
            JsonStore<WarehouseData> store = ConstData.Instance.Warehouse;
            foreach (KeyValuePair<string, WarehouseData> keyValuePair in store)
            {
                if (!keyValuePair.Value.ContainableItemTypes.Contains(itemType))
                {
                    continue;
                }
                Warehouse.TryGetValue(keyValuePair.Key, out warehouse);
            }

            return warehouse;
        }

        /// <summary>
        /// Adds to the balance that the currency's type points at and writes a history log row with
        /// the before and after values. Unknown ids do nothing. Game money also updates the
        /// lifetime total and mission progress.
        /// </summary>
        public void EarnCurrency(string dataId, int amount, string log = "")
        {
            if (!ConstData.Instance.Currency.ContainsKey(dataId)) { return; }
            CurrencyData currencyData = ConstData.Instance.Currency[dataId];
            int prev = 0, after = 0;
            switch (currencyData.Type)
            {
                case CurrencyType.GameMoney:
                    prev = (int)Info.GameMoney;
                    Info.GameMoney = (int)Info.GameMoney + amount;
                    after = (int)Info.GameMoney;
                    Status.TotalGameMoney += amount;
                    // Game-money gains are the only currency gain that advances missions, under
                    // the fixed id this class uses for game money.
                    CheckMission(MissionType.GameMoneyGather, "10100000", amount);
                    break;
                case CurrencyType.Cash:
                    // Cash is not changed here. The call is only logged as an error, and the
                    // history row below still records zero before and after.
                    Logger.Instance.LogErrorFormat("EarnCurrency", "call with CurrencyType.Cash {0} {1} {2}", dataId, amount, log);
                    break;
                case CurrencyType.FairyDrop:
                    prev = Info.FairyDrop;
                    Info.FairyDrop = Info.FairyDrop + amount;
                    after = Info.FairyDrop;
                    break;
                case CurrencyType.GachaTicket:
                    prev = Info.GachaTicket;
                    Info.GachaTicket = Info.GachaTicket + amount;
                    after = Info.GachaTicket;
                    break;
                case CurrencyType.GiftCoin:
                    prev = Info.GiftCoin;
                    Info.GiftCoin = Info.GiftCoin + amount;
                    after = Info.GiftCoin;
                    break;
                case CurrencyType.SlotTicket:
                    prev = Info.SlotTicket;
                    Info.SlotTicket = Info.SlotTicket + amount;
                    after = Info.SlotTicket;
                    break;
                case CurrencyType.MelvatorPoint:
                    // A Melvator point id seen for the first time starts at 0 before the gain.
                    if (!Info.MelvatorPoint.ContainsKey(dataId))
                    {
                        Info.MelvatorPoint[dataId] = 0;
                    }
                    prev = Info.MelvatorPoint[dataId];
                    Info.MelvatorPoint[dataId] = Info.MelvatorPoint[dataId] + amount;
                    after = Info.MelvatorPoint[dataId];
                    break;
                case CurrencyType.CashShopBonusTicket:
                    prev = Info.CashShopBonusTicket;
                    Info.CashShopBonusTicket = Info.CashShopBonusTicket + amount;
                    after = Info.CashShopBonusTicket;
                    break;
            }
            // The final flag records whether the player has ever paid, taken from a non-zero
            // FirstPaidAt.
            Logger.Instance.WriteRdbCurrencyHistoryLog(SessionContext, currencyData.Type, dataId, log, prev, amount, 0, 0, after, !(Info.FirstPaidAt == 0L));
        }

        /// <summary>
        /// Null lists and null entries are skipped, and each entry goes through EarnCurrency with
        /// an empty log text.
        /// </summary>
        public void EarnCurrency(List<DataInfo> list)
        {
            if (list == null) { return; }
            for (int i = 0; i < list.Count; ++i)
            {
                DataInfo data = list[i];
                if (data == null) { continue; }
                EarnCurrency(data.DataId, data.Count, string.Empty);
            }
        }

        /// <summary>
        /// Only raises the event; balances are unchanged.
        /// </summary>
        public void EventEarnCurrency(object sender, string dataId, int amount, bool showDropItem = true)
        {
            Melvator.GameEvent.GameEvent.OnCurrencyEarn(sender, new CurrencyEventArgs(dataId, amount, showDropItem));
        }

        public void EventEarnCurrency(object sender, List<DataInfo> list)
        {
            if (list == null) { return; }
            for (int i = 0; i < list.Count; ++i)
            {
                DataInfo data = list[i];
                if (data == null) { continue; }
                EventEarnCurrency(sender, data.DataId, data.Count, true);
            }
        }

        /// <summary>
        /// Spends each price row of a sales entry, mapping Cash and GameMoney to this class's fixed
        /// ids and Melvator points to the row's own id. Other currency types get an empty id, which
        /// CheckCurrency rejects. The result is true whenever the price list is not empty, whatever
        /// the individual spends did.
        /// </summary>
        public bool SpendCurrency(SalesInformationData data, string log = "")
        {
            if (data == null || data.PriceInfo == null || data.PriceInfo.Count <= 0)
            {
                return false;
            }
            for (int i = 0; i < data.PriceInfo.Count; ++i)
            {
                SalesPrice priceData = data.PriceInfo[i];
                string dataId = string.Empty;
                switch (priceData.Currency)
                {
                    case CurrencyType.Cash:
                        dataId = "10200000";
                        break;
                    case CurrencyType.GameMoney:
                        dataId = "10100000";
                        break;
                    case CurrencyType.MelvatorPoint:
                        dataId = priceData.Id;
                        break;
                }
                SpendCurrency(dataId, priceData.Price, log);
            }

            return true;
        }

        /// <summary>
        /// Spends only after CheckCurrency confirms the balance, so it never drives a balance
        /// negative. It returns false for unknown ids, short balances and Cash.
        /// </summary>
        public bool SpendCurrency(string dataId, int amount, string log = "")
        {
            if (!CheckCurrency(dataId, amount))
            {
                return false;
            }
            CurrencyData currencyData = ConstData.Instance.Currency[dataId];
            int prev = 0, after = 0;
            switch (currencyData.Type)
            {
                case CurrencyType.GameMoney:
                    prev = (int)Info.GameMoney;
                    Info.GameMoney = (int)Info.GameMoney - amount;
                    after = (int)Info.GameMoney;
                    break;
                case CurrencyType.Cash:
                    // Cash cannot be spent here. Even with enough balance it is logged as an error
                    // and false is returned without a history row.
                    Logger.Instance.LogErrorFormat("SpendCurrency", "call with CurrencyType.Cash {0} {1} {2}", dataId, amount, log);
                    return false;
                case CurrencyType.FairyDrop:
                    prev = Info.FairyDrop;
                    Info.FairyDrop = Info.FairyDrop - amount;
                    after = Info.FairyDrop;
                    break;
                case CurrencyType.GachaTicket:
                    prev = Info.GachaTicket;
                    Info.GachaTicket = Info.GachaTicket - amount;
                    after = Info.GachaTicket;
                    break;
                case CurrencyType.GiftCoin:
                    prev = Info.GiftCoin;
                    Info.GiftCoin = Info.GiftCoin - amount;
                    after = Info.GiftCoin;
                    break;
                case CurrencyType.SlotTicket:
                    prev = Info.SlotTicket;
                    Info.SlotTicket = Info.SlotTicket - amount;
                    after = Info.SlotTicket;
                    break;
                case CurrencyType.MelvatorPoint:
                    prev = Info.MelvatorPoint[dataId];
                    Info.MelvatorPoint[dataId] = Info.MelvatorPoint[dataId] - amount;
                    after = Info.MelvatorPoint[dataId];
                    break;
                case CurrencyType.CashShopBonusTicket:
                    prev = Info.CashShopBonusTicket;
                    Info.CashShopBonusTicket = Info.CashShopBonusTicket - amount;
                    after = Info.CashShopBonusTicket;
                    break;
            }
            // The history row records the change as -amount.
            Logger.Instance.WriteRdbCurrencyHistoryLog(SessionContext, currencyData.Type, dataId, log, prev, -amount, 0, 0, after, !(Info.FirstPaidAt == 0L));
            return true;
        }

        /// <summary>
        /// Stops at the first failed entry. Entries already spent stay spent, so callers should run
        /// CheckCurrency on the whole list first.
        /// </summary>
        public bool SpendCurrency(List<DataInfo> list)
        {
            if (list == null) { return false; }
            for (int i = 0; i < list.Count; ++i)
            {
                DataInfo data = list[i];
                if (data == null) { continue; }
                if (!SpendCurrency(data.DataId, data.Count, string.Empty))
                {
                    return false;
                }
            }
            return true;
        }

        public void EventSpendCurrency(object sender, string dataId, int amount)
        {
            Melvator.GameEvent.GameEvent.OnCurrencySpend(sender, new CurrencyEventArgs(dataId, amount, false));
        }

        /// <summary>
        /// Only raises spend events, one per entry, skipping null entries.
        /// </summary>
        public void EventSpendCurrency(object sender, List<CountData> list)
        {
            if (list == null) { return; }
            for (int i = 0; i < list.Count; ++i)
            {
                CountData data = list[i];
                if (data == null) { continue; }
                EventSpendCurrency(sender, data.DataId, data.Count);
            }
        }

        /// <summary>
        /// True when the balance of the currency's type is at least amount. Unknown ids and
        /// unhandled types return false, and a Melvator point id with no entry counts as 0.
        /// </summary>
        public bool CheckCurrency(string dataId, int amount)
        {
            if (!ConstData.Instance.Currency.ContainsKey(dataId)) { return false; }
            CurrencyData currencyData = ConstData.Instance.Currency[dataId];
            switch (currencyData.Type)
            {
                case CurrencyType.GameMoney:
                    return (int)Info.GameMoney >= amount;
                case CurrencyType.Cash:
                    return Info.Cash >= amount;
                case CurrencyType.FairyDrop:
                    return Info.FairyDrop >= amount;
                case CurrencyType.GachaTicket:
                    return Info.GachaTicket >= amount;
                case CurrencyType.GiftCoin:
                    return Info.GiftCoin >= amount;
                case CurrencyType.SlotTicket:
                    return Info.SlotTicket >= amount;
                case CurrencyType.MelvatorPoint:
                    int has = Info.MelvatorPoint.ContainsKey(dataId) ? Info.MelvatorPoint[dataId] : 0;
                    return has >= amount;
                case CurrencyType.CashShopBonusTicket:
                    return Info.CashShopBonusTicket >= amount;
            }
            return false;
        }

        /// <summary>
        /// A null list returns false, null entries are skipped, and an empty list returns true.
        /// </summary>
        public bool CheckCurrency(List<CountData> list)
        {
            if (list == null) { return false; }
            for (int i = 0; i < list.Count; ++i)
            {
                CountData data = list[i];
                if (data == null) { continue; }
                if (!CheckCurrency(data.DataId, data.Count))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the balance for the currency's type. Unknown ids and unhandled types return
        /// 100100, not zero.
        /// </summary>
        public Int32 GetCurrency(string dataId)
        {
            if (!ConstData.Instance.Currency.ContainsKey(dataId)) { return 100100; }
            CurrencyData currencyData = ConstData.Instance.Currency[dataId];
            switch (currencyData.Type)
            {
                case CurrencyType.GameMoney:
                    return (Int32)Info.GameMoney;
                case CurrencyType.Cash:
                    return (Int32)Info.Cash;
                case CurrencyType.FairyDrop:
                    return (Int32)Info.FairyDrop;
                case CurrencyType.GachaTicket:
                    return (Int32)Info.GachaTicket;
                case CurrencyType.GiftCoin:
                    return Info.GiftCoin;
                case CurrencyType.SlotTicket:
                    return (Int32)Info.SlotTicket;
                case CurrencyType.MelvatorPoint:
                    int has = Info.MelvatorPoint.ContainsKey(dataId) ? Info.MelvatorPoint[dataId] : 0;
                    return has;
                case CurrencyType.CashShopBonusTicket:
                    return Info.CashShopBonusTicket;
            }
            return 100100;
        }

        /// <summary>
        /// Adds count of an item to its warehouse after mapping the id through ItemMapping. Unless
        /// ignoreCapacity is set, a gain that would go over capacity is refused with false and
        /// nothing stored.
        /// </summary>
        public bool EarnItem(string itemId, int count, bool ignoreCapacity = false)
        {
            itemId = GetItemId(itemId);

            if (!ignoreCapacity)
            {
                string capacityFullWarehouseId; // ダミー
                // 容量オーバーならこちら
                if (!CheckEarnItem(itemId, count, out capacityFullWarehouseId))
                {
                    return false;
                }
            }

            // The warehouse is looked up by id from FindWarehouseId, so the item's type must be
            // accepted by a warehouse the user has.
            string warehouseId = FindWarehouseId(itemId);
            WarehouseModel warehouse = Warehouse[warehouseId];

            if (!warehouse.Storage.ContainsKey(itemId))
            {
                warehouse.Storage.Add(itemId, count);
            }
            else
            {
                warehouse.Storage[itemId] += count;
            }
            return true;
        }

        /// <summary>
        /// Convenience overloads of the item event; the first shows the drop and the gauge, and
        /// none shows the bonus.
        /// </summary>
        public void EventEarnItem(object sender, string itemId, int count)
        {
            EventEarnItem(sender, itemId, count, true, true, false);
        }

        public void EventEarnItem(object sender, string itemId, int count, bool showDropItem, bool showGauge = true)
        {
            EventEarnItem(sender, itemId, count, showDropItem, showGauge, false);
        }

        public void EventEarnItem(object sender, string itemId, int count, bool showDropItem, bool showGauge, bool showBonus)
        {
            Melvator.GameEvent.GameEvent.OnItemEarn(sender, new ItemEventArgs(itemId, count, showDropItem, showGauge, showBonus));
        }

        /// <summary>
        /// Checks whether count more units fit in the item's warehouse. Capacity comes from the
        /// WarehouseSetting row for that warehouse's level, plus any WarehouseExpand bonus.
        /// Expansion materials skip the check unless PassCheckCapacityForExpandMaterial is false.
        /// Example: capacity 50, bonus 10 and 55 stored: 5 more fits, 6 does not.
        /// </summary>
        public bool CheckEarnItem(string itemId, int count, out string capacityFullWarehouseId, bool PassCheckCapacityForExpandMaterial = true)
        {
            capacityFullWarehouseId = String.Empty;
            if (IsExpandMaterial(itemId) && PassCheckCapacityForExpandMaterial)
            {
                return true;
            }

            string warehouseId = FindWarehouseId(itemId);
            if (String.IsNullOrEmpty(warehouseId))
            {
                return false;
            }

            // Set as soon as the warehouse is known, so it holds an id even when the result is
            // true; callers should only use it after a false.
            capacityFullWarehouseId = warehouseId;

            WarehouseModel warehouse = Warehouse[warehouseId];
            if (warehouse == null)
            {
                return false;
            }

            WarehouseSettingData warehouseSettingData = ConstData.Instance.WarehouseSetting.Find(delegate (WarehouseSettingData x)
            {
                return x.FacilityId == warehouseId && x.Level == warehouse.Level;
            });
            if (warehouseSettingData == null)
            {
                return false;
            }

            int expand = 0;
            if (WarehouseExpand.ContainsKey(warehouseId))
            {
                expand = (int)WarehouseExpand[warehouseId];
            }
            if (warehouse.GetTotalCount() + count > warehouseSettingData.Capacity + expand)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Totals the incoming items per warehouse, leaving out expansion materials and items with
        /// no warehouse, then checks each total against capacity.
        /// </summary>
        public bool CheckEarnItemList(Dictionary<string, int> iteminfos, out string capacityFullWarehouseId)
        {
            capacityFullWarehouseId = String.Empty;
            Dictionary<string, int> pushiteminfos = new Dictionary<string, int>(); // キーは倉庫ID
            foreach (KeyValuePair<string, int> keyvalue in iteminfos)
            {
                if (IsExpandMaterial(keyvalue.Key))
                {
                    continue;
                }

                string key = FindWarehouseId(keyvalue.Key);
                if (String.IsNullOrEmpty(key))
                {
                    continue;
                }

                if (pushiteminfos.ContainsKey(key))
                {
                    pushiteminfos[key] += keyvalue.Value;
                }
                else
                {
                    pushiteminfos.Add(key, keyvalue.Value);
                }
            }

            return CheckWarehouseCapacity(pushiteminfos, out capacityFullWarehouseId);
        }

        /// <summary>
        /// Same as the dictionary version but with parallel lists. Lists of different length are
        /// refused outright.
        /// </summary>
        public bool CheckEarnItemList(List<string> iteminfos, List<Int32> countinfos, out string capacityFullWarehouseId)
        {
            capacityFullWarehouseId = String.Empty;
            if (iteminfos.Count != countinfos.Count) { return false; }

            Dictionary<string, int> pushiteminfos = new Dictionary<string, int>(); // キーは倉庫ID
            for (int i = 0; i < iteminfos.Count; ++i)
            {
                if (IsExpandMaterial(iteminfos[i]))
                {
                    continue;
                }

                string key = FindWarehouseId(iteminfos[i]);
                if (String.IsNullOrEmpty(key))
                {
                    continue;
                }

                if (pushiteminfos.ContainsKey(key))
                {
                    pushiteminfos[key] += countinfos[i];
                }
                else
                {
                    pushiteminfos.Add(key, countinfos[i]);
                }
            }

            return CheckWarehouseCapacity(pushiteminfos, out capacityFullWarehouseId);
        }

        /// <summary>
        /// Storage and land expansion materials are the items that may skip capacity checks.
        /// </summary>
        bool IsExpandMaterial(string itemid)
        {
            ItemData itemData;
            if (String.IsNullOrEmpty(itemid) || !ConstData.Instance.Item.TryGetValue(itemid, out itemData))
            {
                return false;
            }

            return itemData.Type == ItemType.StorageExpansionMaterial || itemData.Type == ItemType.LandExpansionMaterial;
        }

        /// <summary>
        /// Each warehouse must fit its whole incoming total. On failure the out value names the
        /// warehouse that is full; on success it holds the last warehouse checked.
        /// </summary>
        public bool CheckWarehouseCapacity(Dictionary<string, int> pushiteminfos, out string capacityFullWarehouseId)
        {
            capacityFullWarehouseId = String.Empty;
            foreach (KeyValuePair<string, int> keyvalue in pushiteminfos)
            {
                string warehouseId = keyvalue.Key;

                capacityFullWarehouseId = warehouseId;

                if (String.IsNullOrEmpty(warehouseId))
                {
                    continue;
                }

                WarehouseModel warehouse = Warehouse[warehouseId];

                if (warehouse == null)
                {
                    return false;
                }
                WarehouseSettingData warehouseSettingData = ConstData.Instance.WarehouseSetting.Find(delegate (WarehouseSettingData x)
                {
                    return x.FacilityId == warehouseId && x.Level == warehouse.Level;
                });
                if (warehouseSettingData == null)
                {
                    return false;
                }
                int expand = 0;
                if (WarehouseExpand.ContainsKey(warehouseId))
                {
                    expand = (int)WarehouseExpand[warehouseId];
                }

                int count = keyvalue.Value;
                if (warehouse.GetTotalCount() + count > warehouseSettingData.Capacity + expand)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps the id, checks the stock, then takes count away from it. A count of 0 returns true
        /// without touching the warehouse.
        /// </summary>
        public bool SpendItem(string itemId, int count)
        {
            ItemMappingData itemMapping;
            if (ConstData.Instance.ItemMapping.TryGetValue(itemId, out itemMapping))
            {
                itemId = itemMapping.IdMapped;
            }

            if (!CheckSpendItem(itemId, count))
            {
                return false;
            }
            if (count > 0)
            {
                WarehouseModel warehouse = FindWarehouse(itemId);
                warehouse.Storage[itemId] -= count;
            }
            return true;
        }

        public void EventSpendItem(object sender, string itemId, int count)
        {
            Melvator.GameEvent.GameEvent.OnItemSpend(sender, new ItemEventArgs(itemId, count));
        }

        /// <summary>
        /// True when the item's warehouse holds at least count of the mapped id. An item that was
        /// never stored counts as 0, and an item with no warehouse returns false.
        /// </summary>
        public bool CheckSpendItem(string itemId, int count)
        {
            itemId = GetItemId(itemId);

            WarehouseModel warehouse = FindWarehouse(itemId);
            if (warehouse == null)
            {
                return false;
            }
            int has = warehouse.Storage.ContainsKey(itemId) ? warehouse.Storage[itemId] : 0;
            return has >= count;
        }

        /// <summary>
        /// Ids in the currency table are checked as currencies and all other ids as items; the
        /// first shortage returns false.
        /// </summary>
        public bool CheckMaterials(List<CountData> materials)
        {
            foreach (CountData countData in materials)
            {
                if (ConstData.Instance.Currency.ContainsKey(countData.DataId))
                {
                    if (!CheckCurrency(countData.DataId, countData.Count))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!CheckSpendItem(countData.DataId, countData.Count)) { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// Spends without checking first and ignores each spend's result, so callers should run
        /// CheckMaterials before it. Currencies and items are told apart the same way as in
        /// CheckMaterials.
        /// </summary>
        public void SpendMaterials(List<CountData> materials, BaseSessionContext context = null, string log = null)
        {
            foreach (CountData countData in materials)
            {
                if (ConstData.Instance.Currency.ContainsKey(countData.DataId))
                {
                    SpendCurrency(countData.DataId, countData.Count, log);
                }
                else
                {
                    SpendItem(countData.DataId, countData.Count);
                }
            }
        }

        /// <summary>
        /// Raises the spend events matching SpendMaterials, one per entry.
        /// </summary>
        public void EventSpendMaterials(object sender, List<CountData> materials)
        {
            foreach (CountData countData in materials)
            {
                if (ConstData.Instance.Currency.ContainsKey(countData.DataId))
                {
                    GameEvent.GameEvent.OnCurrencySpend(sender, new CurrencyEventArgs(countData.DataId, countData.Count, true));
                }
                else
                {
                    GameEvent.GameEvent.OnItemSpend(sender, new ItemEventArgs(countData.DataId, countData.Count));
                }
            }
        }

        /// <summary>
        /// Stored count of the mapped item, or 0 when it has no warehouse or no entry.
        /// </summary>
        public int GetItemCount(string itemId)
        {
            itemId = GetItemId(itemId);

            WarehouseModel warehouse = FindWarehouse(itemId);
            if (warehouse == null || !warehouse.Storage.ContainsKey(itemId))
            {
                return 0;
            }

            return warehouse.Storage[itemId];
        }

        /// <summary>
        /// Returns the mapped id when ItemMapping has one, otherwise the id unchanged.
        /// </summary>
        public string GetItemId(string itemId)
        {
            ItemMappingData itemMappingData;
            if (ConstData.Instance.ItemMapping.TryGetValue(itemId, out itemMappingData))
            {
                itemId = itemMappingData.IdMapped;
            }

            return itemId;
        }

        #endregion

        #region ProducingInfoList

        /// <summary>
        /// Each entry in a facility's Producing list that equals the item id counts as one unit in
        /// production.
        /// </summary>
        public int GetProducingItemCount(string itemId)
        {
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                foreach (string producing in keyValuePair.Value.Producing)
                {
                    if (producing == itemId)
                    {
                        count += 1;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// A crop is free when the player is at or below the FreeCropUserLevel setting (15 by
        /// default) and has none growing and none stored.
        /// </summary>
        public bool CheckFreeCrop(string dataId)
        {
            int freeCropUserLevel = SettingData.GetSettingValueAsInteger("FreeCropUserLevel", 15);
            if ((int)Info.Level <= freeCropUserLevel
                && GetProducingItemCount(dataId) == 0
                && GetItemCount(dataId) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Single-item wrapper around the list version.
        /// </summary>
        public bool CheckWillRemain(string itemId, int count, bool checkVegetableOnly, out string vegetableId)
        {
            List<CountData> materials = new List<CountData>();
            materials.Add(new CountData() { DataId = itemId, Count = count });

            vegetableId = String.Empty;
            return CheckWillRemain(materials, checkVegetableOnly, out vegetableId);
        }

        /// <summary>
        /// Returns false, and names the item, at the first material for which stock plus items in
        /// production is no more than the amount needed. With checkVegetableOnly set, only
        /// vegetables are checked after the stock test.
        /// </summary>
        public bool CheckWillRemain(List<CountData> materials, bool checkVegetableOnly, out string vegetableId)
        {
            vegetableId = String.Empty;

            foreach (CountData countData in materials)
            {
                string id = countData.DataId;
                int countResult = GetItemCount(countData.DataId);

                // The stock test is strict, so holding exactly the amount needed goes on to the
                // production test.
                if (countResult > countData.Count)
                {
                    // 手持ち数が足りていれば無視
                    continue;
                }

                if (!ConstData.Instance.Item.ContainsKey(id)) { continue; }
                ItemData itemData = ConstData.Instance.Item[id];

                // 野菜以外のチェックなら無視
                if (checkVegetableOnly && itemData.Type != ItemType.Vegetable) { continue; }

                int producingCount = GetProducingItemCount(id);
                // Example: need 3, hold 3 and grow 0 gives 3 <= 3, so false. Hold 2 and grow 2
                // gives 4, which passes.
                if (producingCount + countResult <= countData.Count)
                {
                    // 手持ち数＋栽培予約数が満たないなら足りません
                    vegetableId = countData.DataId;
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region EarnDeco

        /// <summary>
        /// Adds count stored instances of a decoration and returns their new keys. Unknown data ids
        /// return an empty sequence, and one decoration event is raised per call, however many were
        /// added.
        /// </summary>
        public IEnumerable<string> EarnDeco(string dataId, int count)
        {
            if (!ConstData.Instance.Facility.ContainsKey(dataId)) { return Enumerable.Empty<string>(); }
            FacilityData facilityData = ConstData.Instance.Facility[dataId];
            List<string> facilityObjectIds = new List<string>();

            for (int i = 0; i < count; ++i)
            {
                //  StoredFacilityが判定を通らない為、念のためにセットしておく
                FacilityModel facilityModel = new FacilityModel();
                facilityModel.IsStored = true;
                facilityModel.DataId = dataId;
                facilityModel.SetColRow(-1, -1, false);
                facilityModel.Rotate = false;
                facilityModel.CreateAt = Timer.GetTimestamp();
                facilityModel.SlotCount = 0;
                // Items with no build time are activated at once.
                if (facilityData.BuildTime == 0)
                {
                    facilityModel.Activate();
                }
                // Keys come from NewFacilityObjectId so they never clash with existing facilities.
                string objectId = NewFacilityObjectId();
                Facility.Add(objectId, facilityModel);
                facilityObjectIds.Add(objectId);
            }

            GameEvent.GameEvent.OnDecoEarn(null, new CommonEventArgs(dataId));
            return facilityObjectIds;
        }

        /// <summary>
        /// Compares count with the number of stored instances only; placed ones cannot be spent.
        /// </summary>
        public bool CheckSpendDeco(string dataId, int count)
        {
            int hasCount = 0;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (keyValuePair.Value.IsStored && keyValuePair.Value.DataId == dataId)
                {
                    hasCount += 1;
                }
            }
            return hasCount >= count;
        }

        /// <summary>
        /// Removes up to count stored instances, the first ones in enumeration order. Zero or
        /// negative counts do nothing.
        /// </summary>
        public void SpendDeco(string dataId, int count)
        {
            if (count <= 0)
            {
                return;
            }
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                if (keyValuePair.Value.IsStored && keyValuePair.Value.DataId == dataId)
                {
                    keys.Add(keyValuePair.Key);
                    if (keys.Count >= count)
                    {
                        break;
                    }
                }
            }
            // Keys are gathered first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            foreach (string key in keys)
            {
                Facility.Remove(key);
            }
        }
        #endregion

        #region GetDP

        /// <summary>
        /// Adds up green points of placed facilities, including any landmark bonus. Positive sums
        /// go to total and negative sums to use. Example: a facility at -5 with a landmark bonus of
        /// +8 adds 3 to total.
        /// </summary>
        public void GetDP(out int total, out int use)
        {
            total = use = 0;
            FacilityData facilityData;
            foreach (KeyValuePair<string, FacilityModel> model in Facility)
            {
                FacilityModel current = model.Value;
                if (current.IsStored) { continue; }
                if (!ConstData.Instance.Facility.TryGetValue(current.DataId, out facilityData)) { continue; }

                // 景観を満たしている場合は、景観ポイントを加算してあげる
                LandmarkData landmarkData = null;
                int greenPoint = facilityData.GreenPoint;
                if (TryGetLandmarkData(model.Value, out landmarkData))
                {
                    greenPoint += landmarkData.GreenPoint;
                }

                if (greenPoint >= 0)
                {
                    total += Math.Abs(greenPoint);
                }
                else
                {
                    use += Math.Abs(greenPoint);
                }
            }
        }


        #endregion

        #region GetCountByFacilityType

        /// <summary>
        /// Counts Melvator-type facilities, stored or placed, skipping entries with no data id or
        /// no master row.
        /// </summary>
        public int GetMelvatorCount()
        {
            FacilityData facilityData = null;
            int count = 0;
            foreach (KeyValuePair<string, FacilityModel> item in Facility)
            {
                if (item.Value == null || String.IsNullOrEmpty(item.Value.DataId) || !ConstData.Instance.Facility.TryGetValue(item.Value.DataId, out facilityData)) { continue; }
                if (facilityData.Type == FacilityType.Melvator)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Counts decorations, stored or placed.
        /// </summary>
        public int GetDecoCount()
        {
            int current = 0;
            foreach (KeyValuePair<string, FacilityModel> keyValuePair in Facility)
            {
                FacilityData facilityData;
                if (!ConstData.Instance.Facility.TryGetValue(keyValuePair.Value.DataId, out facilityData)) { continue; }

                if (facilityData.Type == FacilityType.Deco)
                {
                    current += 1;
                }
            }
            return current;
        }
        #endregion

        #region Login

        /// <summary>
        /// Marks adventure orders finished from help requests. Each HelpParamValue reads as
        /// "advId:orderIndex", for example "12:3" sets Orders[3].IsCompleted when quest.AdvId is
        /// 12. Extra parts after the second are ignored, and entries that are malformed, for
        /// another adventure, or out of range are skipped.
        /// </summary>
        public static void UpdateAdvCompleteStatus(AdvInfo quest, List<UserHelpRequestInfo> updateValue)
        {
            if (quest == null) { return; }
            if (updateValue == null) { return; }

            IEnumerable<UserHelpRequestInfo> list = updateValue.Where(n => n.HelpRequestType == HelpRequestType.Adventure);
            if (list == null || list.Count() <= 0)
            {
                return;
            }

            foreach (UserHelpRequestInfo userHelpRequestInfo in list)
            {
                if (String.IsNullOrEmpty(userHelpRequestInfo.UserId)) { continue; }
                if (String.IsNullOrEmpty(userHelpRequestInfo.HelpParamValue)) { continue; }
                string[] splitValue = userHelpRequestInfo.HelpParamValue.Split(new[] { ':' });
                if (splitValue.Length < 2) { continue; }

                int advId = 0;
                int ordersKey = 0;
                if (!int.TryParse(splitValue[0], out advId)) { continue; }
                if (!int.TryParse(splitValue[1], out ordersKey)) { continue; }

                if (quest.AdvId != advId)
                {
                    continue;
                }

                if (quest.Orders == null || quest.Orders.Count <= ordersKey)
                {
                    continue;
                }

                AdvQuestPartInfo advQuestPartInfo = quest.Orders[ordersKey];
                advQuestPartInfo.IsCompleted = true;
            }
        }

        /// <summary>
        /// Marks NPC quest boxes finished from help requests. Each HelpParamValue must have exactly
        /// three parts, "groupId:questIndex:boxIndex". The quest at questIndex must carry that
        /// group id before its box is marked.
        /// </summary>
        public static void UpdateNpcQuestStatus(List<NpcQuestModel> npcQuest, List<UserHelpRequestInfo> updateValue)
        {
            if (npcQuest == null || npcQuest.Count <= 0 || updateValue == null)
            {
                return;
            }

            foreach (UserHelpRequestInfo userHelpRequestInfo in updateValue)
            {
                if (userHelpRequestInfo == null ||
                    userHelpRequestInfo.HelpRequestType != HelpRequestType.NpcQuest ||
                    String.IsNullOrEmpty(userHelpRequestInfo.UserId) ||
                    String.IsNullOrEmpty(userHelpRequestInfo.HelpParamValue))
                {
                    continue;
                }

                string[] splitValue = userHelpRequestInfo.HelpParamValue.Split(new[] { ':' });
                if (splitValue.Length != 3) { continue; }

                int npcQuestGroupId = 0;
                int npcQuestCompletedNo = 0;
                int npcQuestBoxNo = 0;
                if (!int.TryParse(splitValue[0], out npcQuestGroupId) ||
                    !int.TryParse(splitValue[1], out npcQuestCompletedNo) ||
                    !int.TryParse(splitValue[2], out npcQuestBoxNo))
                {
                    continue;
                }

                if (npcQuestCompletedNo >= npcQuest.Count)
                {
                    continue;
                }

                NpcQuestModel quest = npcQuest[npcQuestCompletedNo];
                if (quest.Id != npcQuestGroupId || quest.Box == null || npcQuestBoxNo >= quest.Box.Count)
                {
                    continue;
                }

                BoxInfo boxInfo = quest.Box[npcQuestBoxNo];
                boxInfo.Completed = true;
            }
        }
        #endregion

        #region BoardQuest

        /// <summary>
        /// Event handler form, with a sender and an argument object. When the level allows more
        /// board quest slots than the user has, it adds them from the user's factories, and on
        /// success returns the whole board quest dictionary in the response.
        /// </summary>
        public static void AddBoardQuestSlot(object sender, AddBoardQuestEventArgs param)
        {
            if (param.Response == null || param.Context.User == null) { return; }
            var slotCount = BoardQuestHelper.GetSlotCount(param.Context.User.Info.Level);
            var currentSlotCount = param.Context.User.BoardQuest.Count;
            if (slotCount - currentSlotCount <= 0) { return; }

            var stackFactoryIdList = GetUseFactoryIdList(param.Context.User);

            var isAdded = BoardQuestHelper.AddSlot(param.Context, param.PrevLevel, stackFactoryIdList, slotCount);
            if (isAdded == false) { return; }

            param.Response.BoardQuestList = param.Context.User.BoardQuest;
        }

        /// <summary>
        /// Instance form used by newer clients. It adds missing slots the same way but has no
        /// response to fill, and ignores whether anything was added.
        /// </summary>
        void AddBoardQuestSlot(BaseSessionContext context, int prevLevel)
        {
            if (context == null) { return; }
            var slotCount = BoardQuestHelper.GetSlotCount(Info.Level);
            var currentSlotCount = BoardQuest.Count;
            if (slotCount - currentSlotCount <= 0) { return; }

            var stackFactoryIdList = GetUseFactoryIdList(this);
            BoardQuestHelper.AddSlot(context, prevLevel, stackFactoryIdList, slotCount);
        }

        /// <summary>
        /// Groups the keys of Factory-type facilities, stored or placed, by data id. It returns
        /// null for a null user.
        /// </summary>
        public static Dictionary<string, List<string>> GetUseFactoryIdList(UserSchema user)
        {
            if (user == null) { return null; }

            var stackFactoryIdList = new Dictionary<string, List<string>>();

            foreach (KeyValuePair<string, FacilityModel> facility in user.Facility)
            {
                if (facility.Value == null) { continue; }
                var dataId = facility.Value.DataId;

                FacilityData facilityData = null;
                if (!(ConstData.Instance.Facility.TryGetValue(dataId, out facilityData))) { continue; }
                if (facilityData == null) { continue; }

                if (facilityData.Type == FacilityType.Factory)
                {
                    List<string> stackFactoryObjectIds = null;
                    if (!stackFactoryIdList.TryGetValue(facility.Value.DataId, out stackFactoryObjectIds))
                    {
                        stackFactoryObjectIds = new List<string>();
                        stackFactoryIdList.Add(facility.Value.DataId, stackFactoryObjectIds);
                    }
                    if (stackFactoryObjectIds == null) { continue; }
                    stackFactoryObjectIds.Add(facility.Key);
                }
            }

            return stackFactoryIdList;
        }
        #endregion


        #region Random

        /// <summary>
        /// Saves the generator with BinaryFormatter and returns the bytes as Base64, so the state
        /// fits in a JSON string.
        /// </summary>
        public string RandomSave(RandomWrapper random)
        {
            var binaryFormatter = new BinaryFormatter();
            using (var memoryStream = new MemoryStream())
            {
                binaryFormatter.Serialize(memoryStream, random);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Reverse of RandomSave. Type names are resolved through
        /// CustomSerializationBinderHelper.Instance, and a result of another type comes back as
        /// null.
        /// </summary>
        public RandomWrapper RandomRestore(string state)
        {
            var binaryFormatter = new BinaryFormatter();
            binaryFormatter.Binder = CustomSerializationBinderHelper.Instance;
            var bytes = Convert.FromBase64String(state);
            using (var memoryStream = new MemoryStream(bytes))
            {
                var random = binaryFormatter.Deserialize(memoryStream) as RandomWrapper;
                return random;
            }
        }
        /// <summary>
        /// Each draw restores the saved state, takes one value and saves the new state, so a second
        /// call continues the sequence instead of repeating the value.
        /// </summary>
        public int RandomNext()
        {

            var random = RandomRestore(RandomWrapperState);
            var ret = random.Next();
            RandomWrapperState = RandomSave(random);

            return ret;
        }

        /// <summary>
        /// Same round trip as RandomNext(), drawing below max.
        /// </summary>
        public int RandomNext(int max)
        {
            var random = RandomRestore(RandomWrapperState);
            var ret = random.Next(max);
            RandomWrapperState = RandomSave(random);

            return ret;
        }

        /// <summary>
        /// Same round trip, drawing from min up to but not including max.
        /// </summary>
        public int RandomNext(int min, int max)
        {
            var random = RandomRestore(RandomWrapperState);
            var ret = random.Next(min, max);
            RandomWrapperState = RandomSave(random);

            return ret;
        }

        #endregion
    }
}
