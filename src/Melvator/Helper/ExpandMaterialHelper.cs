/*
 * Chooses the expansion material id a user earns, from ConstData tables and the user's level,
 * items and counters. Each public entry first gates the reward, then picks an expansion type from
 * the weight rows of the user's level tier. It either returns an obstacle item id directly or
 * ranks the three materials needed for the next expansion by how many the user owns and draws one
 * with rank-based odds. Draws use RandomHelper.Instance for the HappySecond category or when
 * isRunOnServer is true, and user.RandomNext otherwise.
 */
namespace Melvator.Helper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.Schema;
    using Melvator.Types;
    using Melvator.Util;

    public static class ExpandMaterialHelper
    {
        #region Private - 확장자재 (아이템 종류로 제공) Area

        /// <summary>
        /// Returns one of the three material ids needed for the next warehouse or land expansion.
        /// It returns null when the level or area row is missing, when GetData yields no
        /// probability row, or when there are not exactly three materials.
        /// </summary>
        private static string GetExpandMaterialByProb
          (UserSchema user, ExpandMaterialType type, bool isRunOnServer)
        {
            List<KeyValuePair<string, int>> ownItemCount = 
              new List<KeyValuePair<string, int>>();

            Dictionary<string, int> needItemCount = 
              new Dictionary<string, int>();

            ExpandMaterialProbData expandMaterialProbData = null;
            
            switch (type)
            {
                case ExpandMaterialType.QltonhouseExpand:
                case ExpandMaterialType.WarehouseExpand:
                    // QltonhouseExpand reads the level of the Define.MelvatorHouseId warehouse and
                    // WarehouseExpand reads that of Define.StorageId; both then use the same
                    // settings table.
                    int warehouseLevel = 
                      user.Warehouse[type == ExpandMaterialType.QltonhouseExpand ? 
                        Define.MelvatorHouseId : Define.StorageId].Level;

                    WarehouseSettingData setting = 
                      ConstData.Instance.WarehouseSetting.Find(
                        x => x.Level == warehouseLevel);

                    if (setting == null) return null;

                    // UpgradeMaterialIds and UpgradeMaterialCount are read as parallel lists. A
                    // repeated id adds two owned entries but only one needed entry, which then
                    // fails the count match in HasEnoughMaterials.
                    for (int i = 0; i < setting.UpgradeMaterialIds.Count; i++)
                    {
                        string dataId = setting.UpgradeMaterialIds[i];
                        int itemCount = user.GetItemCount(dataId);

                        ownItemCount.Add(new KeyValuePair<string, int>(
                          dataId, itemCount));

                        needItemCount[dataId] = setting.UpgradeMaterialCount[i];
                    }

                    expandMaterialProbData = GetData(warehouseLevel, 
                      true, ownItemCount, needItemCount);
                    break;

                case ExpandMaterialType.LandExpand:
                    // The row looked up is the next area: with 4 areas already expanded it is Id
                    // "5", and that number is also the probability level.
                    int id = user.Area.ExpandedAreas.Count + 1;

                    FarmAreaUnlockData unlock =
                      ConstData.Instance.FarmAreaUnlock.Find(
                        x => x.Id == id.ToString());

                    if (unlock == null) return null;

                    for (int i = 0; i < unlock.Materials.Count; i++)
                    {
                        string dataId = unlock.Materials[i].DataId;
                        int itemCount = user.GetItemCount(dataId);

                        ownItemCount.Add(new KeyValuePair<string, int>(
                          dataId, itemCount));

                        needItemCount[dataId] = unlock.Materials[i].Count;
                    }

                    expandMaterialProbData = GetData(id, false, ownItemCount, needItemCount);
                    break;
            }

            if (expandMaterialProbData == null || ownItemCount == null ||
                ownItemCount.Count != 3) return null;

            // Sorts by owned count, highest first, breaking ties by id, so slot 0 is the material
            // held most and the result does not depend on table order.
            ownItemCount.Sort((x, y) =>
            {
                int countSort = y.Value.CompareTo(x.Value);
                if (countSort != 0) return countSort;

                return x.Key.CompareTo(y.Key);
            });

            // Land rows supply LL and LM, storage rows SL and SM; small takes the rest of 100, for
            // example 50 and 30 leave 20.
            int large = (type == ExpandMaterialType.LandExpand) ?
              expandMaterialProbData.LL : expandMaterialProbData.SL;

            int medium = (type == ExpandMaterialType.LandExpand) ?
              expandMaterialProbData.LM : expandMaterialProbData.SM;

            int small = 100 - large - medium;

            List<int> eachProbability = GetEachProbability(ownItemCount, large, medium, small);

            // The total is not always 100, because tied shares round down; all-equal holdings give
            // 99.
            int totalProb = eachProbability[0] + eachProbability[1] + eachProbability[2];

            int result = isRunOnServer ? RandomHelper.Instance.Next(0, totalProb) :
                user.RandomNext(0, totalProb);

            // The three slots form cumulative ranges: with 50, 30 and 20, draws 0 to 49 pick slot
            // 0, 50 to 79 pick slot 1 and 80 to 99 pick slot 2.
            if (result < eachProbability[0]) return ownItemCount[0].Key;

            if (result < eachProbability[0] + eachProbability[1]) return ownItemCount[1].Key;



            return ownItemCount[2].Key;
        }

        /// <summary>
        /// Merges shares where holdings tie, so tied materials get equal odds. With 50/30/20, a tie
        /// in the top two gives 40, 40, 20 and a tie in the bottom two gives 50, 25, 25. The
        /// all-equal test must run first, since all-equal holdings also satisfy both pair tests.
        /// </summary>
        private static List<int> GetEachProbability(List<KeyValuePair<string, int>> ownItemCount, int large, int medium, int small)
        {
            if (ownItemCount[0].Value == ownItemCount[1].Value && ownItemCount[0].Value == ownItemCount[2].Value) return new List<int> { 33, 33, 33 };
            if (ownItemCount[0].Value == ownItemCount[1].Value) return new List<int> { (100 - small) / 2, (100 - small) / 2, small };
            if (ownItemCount[1].Value == ownItemCount[2].Value) return new List<int> { large, (100 - large) / 2, (100 - large) / 2 };
            return new List<int> { large, medium, small };
        }

        /// <summary>
        /// Rows usable for the kind (SL+SM above 0 for storage, LL+LM above 0 for land) sort first,
        /// then by Level from highest down. A user who already holds every needed amount gets
        /// list[0]. Otherwise the row keyed by dataLevel is returned if it is usable for the kind,
        /// and list[0] is the fallback.
        /// </summary>
        private static ExpandMaterialProbData
          GetData(int dataLevel, bool isStorage,
          List<KeyValuePair<string, int>> ownItemCount,
          Dictionary<string, int> needItemCount)
        {
            List<ExpandMaterialProbData> list =
              ConstData.Instance.ExpandMaterialProb.Values.ToList<ExpandMaterialProbData>();

            if (list.Count <= 0) return null;

            list.Sort((x, y) =>
            {
                bool xOk = isStorage ? ((x.SL + x.SM) > 0) : ((x.LL + x.LM) > 0);
                bool yOk = isStorage ? ((y.SL + y.SM) > 0) : ((y.LL + y.LM) > 0);

                if (xOk != yOk) return xOk ? -1 : 1;

                return y.Level.CompareTo(x.Level);
            });

            if (HasEnoughMaterials(ownItemCount, needItemCount)) return list[0];

            ExpandMaterialProbData retVal;
            if (ConstData.Instance.ExpandMaterialProb.TryGetValue(dataLevel, out retVal))
            {
                if (isStorage && ((retVal.SL + retVal.SM) > 0) ||
                  !isStorage && ((retVal.LL + retVal.LM) > 0)) return retVal;
            }

            return list[0];
        }

        /// <summary>
        /// False on null input or when the two collections have different entry counts; otherwise
        /// each owned amount must reach the amount needed for its id.
        /// </summary>
        private static bool HasEnoughMaterials(List<KeyValuePair<string, int>> ownItemCount,
          Dictionary<string, int> needItemCount)
        {
            if (ownItemCount == null || needItemCount == null ||
               ownItemCount.Count != needItemCount.Count) return false;

            for (int i = 0; i < ownItemCount.Count; i++)
            {
                string key = ownItemCount[i].Key;
                int val = ownItemCount[i].Value;

                if (needItemCount.ContainsKey(key))
                    if (val < needItemCount[key]) return false;
            }

            return true;
        }

        /// <summary>
        /// An ObstacleRemove result is returned only if user.CheckEarnItem accepts one of that
        /// item, and its reason text is discarded. Every other type goes to the material draw,
        /// which uses the server generator only for HappySecond.
        /// </summary>
        private static string GetExpandMaterial(UserSchema user,
          ExpandMaterialCategory category)
        {
            ExpandMaterialType type;
            string obstacleItemId;
            GetData(user, category, out type, out obstacleItemId);

            if (type == ExpandMaterialType.ObstacleRemove)
            {
                string reason = string.Empty;
                return user.CheckEarnItem(obstacleItemId, 1, out reason, true) ? obstacleItemId : null;
            }

            return GetExpandMaterialByProb(user, type, category == ExpandMaterialCategory.HappySecond);
        }

        /// <summary>
        /// The level tier is the highest row Level that does not exceed the user's level, with 1 as
        /// the floor. For example, with rows at levels 1, 10 and 20, a level-15 user uses the
        /// level-10 rows. If no range contains the seed, type stays ObstacleRemove and the id stays
        /// null.
        /// </summary>
        private static void GetData(UserSchema user,
          ExpandMaterialCategory category,
          out ExpandMaterialType type, out string obstacleItemId)
        {
            type = ExpandMaterialType.ObstacleRemove;
            obstacleItemId = null;

            // 카테고리
            List<ExpandMaterialWeightData> possibleExpandList =
              ConstData.Instance.ExpandMaterialWeight.FindAll(
                x => x.Category == category);

            int level = 1;
            foreach (var item in possibleExpandList)
            {
                if (user.Info.Level >= item.Level)
                    level = Math.Max(level, item.Level);
            }

            List<ExpandMaterialWeightData> expandTables =
              possibleExpandList.FindAll(x => x.Level == level);

            // Ordering by Id fixes the cumulative ranges, so a given seed always maps to the same
            // row.
            expandTables = expandTables.OrderBy(x => x.Id).ToList();

            int totalWeight = 0;
            foreach (var item in expandTables) totalWeight += item.Weight;

            int weightSeed = (category == ExpandMaterialCategory.HappySecond)
                ? RandomHelper.Instance.Next(0, totalWeight)
                : user.RandomNext(0, totalWeight);

            int targetWeight = 0;
            for (int i = 0; i < expandTables.Count; i++)
            {
                ExpandMaterialWeightData item = expandTables[i];
                // Each row owns the range from targetWeight up to targetWeight + Weight: with
                // weights 60 and 40, seeds 0 to 59 pick the first row and 60 to 99 the second.
                if (targetWeight <= weightSeed && weightSeed < targetWeight + item.Weight)
                {
                    type = item.Type;
                    obstacleItemId = item.ItemId;
                    break;
                }

                targetWeight += item.Weight;
            }
        }

        /// <summary>
        /// Uses the ExpandMaterialBasic row for the user's level, or the highest-level row if that
        /// level has none; no row at all means false. BProb applies to Basic and HSProb to any
        /// other category. A value of 2.5 becomes 250 and passes for draws 0 to 249 out of 10000.
        /// </summary>
        private static bool IsLevelProbabilityOk(UserSchema user, ExpandMaterialCategory category)
        {
            ExpandMaterialBasicData basic = null;
            if (!ConstData.Instance.ExpandMaterialBasic.TryGetValue((int)user.Info.Level, out basic))
                basic = ConstData.Instance.ExpandMaterialBasic.Values.OrderByDescending(x => x.Level).FirstOrDefault();
            if (basic == null) return false;

            float prob = (category == ExpandMaterialCategory.Basic) ?
              basic.BProb : basic.HSProb;
            int val = (int)(prob * 100);

            return (category == ExpandMaterialCategory.HappySecond)
              ? RandomHelper.Instance.Next(0, 10000) < val
              : user.RandomNext(0, 10000) < val;
        }
        #endregion

        #region Public
        /// <summary>
        /// productionTime is added to the accumulator before any check, so the time is kept even
        /// when a later check returns null.
        /// </summary>
        public static string GetExpandMaterialBasic(UserSchema user, int productionTime)
        {
            user.EarnExpandMaterialTotalTimeValue += productionTime;

            // The setting is a percent parsed with the invariant culture. The daily cap is that
            // share of today's gathers, rounded down; for example, 5 with 40 gathers allows 2
            // awards.
            float maxProbabilityPerDay =
              float.Parse(ConstData.Instance.Setting[
                "ExpandMaterialMaxProbabilityPerDay"].Value, System.Globalization.CultureInfo.InvariantCulture) * 0.01f;

            int remains = (int)Math.Floor(user.GatherCountOnToday * maxProbabilityPerDay);
            if (user.EarnExpandMaterialCountOnToday >= remains) return null;

            // 레벨로 Basic 확률 가져오기
            ExpandMaterialBasicData basic = null;
            if (!ConstData.Instance.ExpandMaterialBasic.TryGetValue((int)user.Info.Level, out basic))
                basic = ConstData.Instance.ExpandMaterialBasic.Values.OrderByDescending(x => x.Level).FirstOrDefault();
            if (basic == null) return null;

            // Basic 생산 시간(초) 체크
            if (user.EarnExpandMaterialTotalTimeValue < basic.Time) return null;
            // Consumes basic.Time, or the whole production when that is longer. With Time 600, an
            // accumulator of 800 drops to 200. This happens before the chance roll, so a failed
            // roll still uses up the time.
            user.EarnExpandMaterialTotalTimeValue -= Math.Max(basic.Time, productionTime);

            if (!IsLevelProbabilityOk(user, ExpandMaterialCategory.Basic))
                return null;

            string result = GetExpandMaterial(user,
              ExpandMaterialCategory.Basic);
            // Only an actual award counts toward the daily cap.
            if (result != null) ++user.EarnExpandMaterialCountOnToday;

            return result;
        }

        /// <summary>
        /// Requires key 100 in the user's TutorialStep. The chance roll, the type roll and the
        /// material draw all use RandomHelper.Instance here.
        /// </summary>
        public static string GetExpandMaterialHappySecond(BaseSessionContext context)
        {
            if (!context.User.TutorialStep.ContainsKey(100)) return null;

            if (!IsLevelProbabilityOk(context.User, ExpandMaterialCategory.HappySecond))
                return null;

            return GetExpandMaterial(context.User,
              ExpandMaterialCategory.HappySecond);
        }

        /// <summary>
        /// Each listed skill type selects a set of Melvator-category expansion types; any other
        /// skill type leaves the index empty and returns null. objectType becomes Currency only for
        /// MelvatorPoint rows.
        /// </summary>
        public static string GetExpandMaterialMelvator(UserSchema user, SkillType skillType,
          out ObjectType objectType, bool isRunOnServer)
        {
            objectType = ObjectType.Item;
            string weightTableIndex = string.Empty;
            switch (skillType)
            {
                case SkillType.ItemObstacle:
                    weightTableIndex = GetWeightTableIndex(user, isRunOnServer, x => x.Category == ExpandMaterialCategory.Melvator && x.Type == ExpandMaterialType.ObstacleRemove);
                    break;
                case SkillType.ItemLand:
                    weightTableIndex = GetWeightTableIndex(user, isRunOnServer, x => x.Category == ExpandMaterialCategory.Melvator && x.Type == ExpandMaterialType.LandExpand);
                    break;
                case SkillType.ItemStorage:
                    weightTableIndex = GetWeightTableIndex(user, isRunOnServer, x => x.Category == ExpandMaterialCategory.Melvator && (x.Type == ExpandMaterialType.QltonhouseExpand || x.Type == ExpandMaterialType.WarehouseExpand));
                    break;
                case SkillType.ItemLS:
                    weightTableIndex = GetWeightTableIndex(user, isRunOnServer, x => x.Category == ExpandMaterialCategory.Melvator && (x.Type == ExpandMaterialType.QltonhouseExpand || x.Type == ExpandMaterialType.WarehouseExpand || x.Type == ExpandMaterialType.LandExpand));
                    break;
                case SkillType.ItemOLS:
                    weightTableIndex = GetWeightTableIndex(user, isRunOnServer, x => x.Category == ExpandMaterialCategory.Melvator && (x.Type == ExpandMaterialType.ObstacleRemove || x.Type == ExpandMaterialType.QltonhouseExpand || x.Type == ExpandMaterialType.WarehouseExpand || x.Type == ExpandMaterialType.LandExpand));
                    break;
                case SkillType.Adv:
                    weightTableIndex = GetWeightTableIndex(user, isRunOnServer, x => x.Category == ExpandMaterialCategory.Melvator && (x.Type == ExpandMaterialType.QltonhouseExpand || x.Type == ExpandMaterialType.WarehouseExpand || x.Type == ExpandMaterialType.LandExpand || x.Type == ExpandMaterialType.ObstacleRemove || x.Type == ExpandMaterialType.MelvatorPoint));
                    break;
            }

            if (string.IsNullOrEmpty(weightTableIndex)) return null;

            ExpandMaterialWeightData weightTable = ConstData.Instance.ExpandMaterialWeight[weightTableIndex];
            if (weightTable.Type == ExpandMaterialType.MelvatorPoint) objectType = ObjectType.Currency;
            // These two types return the row's ItemId as is, without the CheckEarnItem test that
            // GetExpandMaterial applies to obstacles.
            if (weightTable.Type == ExpandMaterialType.ObstacleRemove || weightTable.Type == ExpandMaterialType.MelvatorPoint) return weightTable.ItemId;

            return GetExpandMaterialByProb(user, weightTable.Type, isRunOnServer);
        }

        /// <summary>
        /// Applies the same level-tier rule as the private GetData, then returns the Id from a
        /// weighted pick. When isRunOnServer is false, the selector is built with the user.
        /// </summary>
        private static string GetWeightTableIndex(UserSchema user, bool isRunOnServer, Predicate<ExpandMaterialWeightData> predicate)
        {
            List<ExpandMaterialWeightData> possibleExpandList = ConstData.Instance.ExpandMaterialWeight.FindAll(predicate);

            int level = 1;
            foreach (var item in possibleExpandList)
            {
                if (user.Info.Level >= item.Level)
                    level = Math.Max(level, item.Level);
            }

            possibleExpandList = possibleExpandList.FindAll(x => x.Level == level);

            WeightedSelector<string> weightedSelector = isRunOnServer ? new WeightedSelector<string>() : new WeightedSelector<string>(user);
            foreach (var item in possibleExpandList) weightedSelector.Add(item.Id, item.Weight);

            return weightedSelector.Select();
        }
        #endregion
    }
}
