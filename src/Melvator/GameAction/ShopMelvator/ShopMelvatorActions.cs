/*
 * Buys a companion building and collects a companion's reward. Buying validates the data and
 * placement limits, builds the facility, then creates the companion under the same object id with
 * a queue of prepared items. Collecting needs enough energy and picks a reward by one of three
 * paths: open quest needs, a special expansion material, or a weighted table. It then grants the
 * reward, spends energy, adds companion experience and schedules the next finish time. A
 * companion's first collect always takes one of the special paths.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Log;
using Melvator.Util;
using Melvator.Types;

namespace Melvator.GameAction.ShopMelvator
{
    [Melvator.Attribute.ActionInfo(Melvator.Network.RequestType.ShopMelvator_Buy, typeof(Response.ResponseObjectId), Attribute.ActionInfoOption.Default)]
    public class ShopMelvatorBuyAction : ActionBase
    {
        /// <summary>
        /// Number of entries pre-filled into a new companion's Queue.
        /// </summary>
        private const int QUEUE_COUNT = 5;

        public ShopMelvatorBuyAction(Context.BaseSessionContext context, string dataId, string locale)
            : base(context)
        {
            this.DataId = dataId;
            this.Locale = locale;
        }

        public string DataId { get; set; }
        public string Locale { get; set; }

        public override Response.ResponseBase Execute()
        {
            Response.ResponseObjectId result = new Response.ResponseObjectId();

            UserSchema user = this.Context.User;
            // The id must be a facility and must also have a level 1 companion row, because the
            // building and the companion are created together.
            if (!(Data.ConstData.Instance.Facility.ContainsKey(this.DataId))) return (Response.ResponseBase)ResultType.NotExistsData;
            Data.QltonsData melvatorData = Data.ConstData.Instance.Qltons.Find(x => x.DataId == this.DataId && x.Level == 1);
            if (melvatorData == null) return (Response.ResponseBase)ResultType.NotExistsData;
            if (user.IsFacilityLimit(this.DataId)) return (Response.ResponseBase)ResultType.ExceedCountLimit;

            // 配置物の数チェック
            int melvatorCount = 0;
            // Only placed companion buildings are counted. Ids without facility data, other
            // facility types and stored buildings are skipped, so stored companions don't use up
            // the cap.
            foreach (var f in user.Facility)
            {
                Model.FacilityModel facilityModel = f.Value;

                Data.FacilityData facilityData = null;
                if (!Data.ConstData.Instance.Facility.TryGetValue(facilityModel.DataId, out facilityData)) continue;
                if (facilityData.Type != Types.FacilityType.Melvator) continue;
                if (facilityModel.IsStored) continue;

                melvatorCount++;
            }

            int melvatorMaxCount = Data.SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);
            // With the default cap of 10, ten placed companions make an eleventh purchase return
            // MelvatorMaxLimit.
            if (melvatorCount >= melvatorMaxCount) return (Response.ResponseBase)ResultType.MelvatorMaxLimit;

            // キャラ施設建設条件チェック
            ResultType resultType = user.CheckBuyFacility(this.DataId);
            if (resultType != ResultType.OK) return (Response.ResponseBase)resultType;

            // 現在時間
            long currentTime = Timer.GetTimestamp();

            // 建物を建てる
            result.objectId = user.NewFacilityObjectId();
            Model.FacilityModel facility = new Model.FacilityModel
            {
                DataId = this.DataId,
                CreateAt = currentTime,
            };
            facility.Activate();
            // The shared facility purchase steps run before the facility is added to the user's
            // map.
            Facility.FacilityBuyAction.BuyProcess(this.Context, this.DataId, result.objectId, this.GameObject);
            user.Facility.Add(result.objectId, facility);

            // キャラのデータを作成する
            if (user.Qltons == null) user.Qltons = new Dictionary<string, Model.MelvatorModel>();
            // An existing companion entry under this id is kept as it is rather than overwritten.
            if (!user.Qltons.ContainsKey(result.objectId))
            {
                // 現在時間 + 反復時間
                long finishtime = currentTime + melvatorData.Time;
                Model.MelvatorModel melvator = new Model.MelvatorModel(currentTime, finishtime, this.DataId, this.Locale);
                // Each queue item is created with the DataId of the item before it, or an empty
                // string for the first, so CreateItem sees its predecessor. This works because
                // index i-1 is always filled before index i.
                for (int i = 0; i < QUEUE_COUNT; i++) {
                    string lastDataId = (i > 0)? melvator.Queue[i - 1].DataId : string.Empty;
                    melvator.Queue.Add(Helper.QltonsHelper.CreateItem(user, lastDataId));
                }
                user.Qltons[result.objectId] = melvator;
            }

            result.Result = ResultType.OK;
            return result;
        }
    }
    
    [Melvator.Attribute.ActionInfo(Melvator.Network.RequestType.ShopMelvator_Reward, typeof(Response.ResponseMelvatorReward), Attribute.ActionInfoOption.Default)]
    public class ShopMelvatorRewardAction : ActionBase
    {
        public ShopMelvatorRewardAction(Context.BaseSessionContext context, string objectId)
            : base(context)
        {
            this.ObjectId = objectId;
        }

        public string ObjectId { get; set; }

        public override Response.ResponseBase Execute()
        {
            Response.ResponseMelvatorReward result = new Response.ResponseMelvatorReward();
            
            UserSchema user = this.Context.User;
            Model.MelvatorModel melvator = null;
            // A null Qltons map and an unknown id both give NotExistsMelvator.
            if (user.Qltons == null || !user.Qltons.TryGetValue(this.ObjectId, out melvator)) return (Response.ResponseBase)ResultType.NotExistsMelvator;

            // スキルデータを取得
            Data.QltonsData melvatorData = Data.ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == (int)melvator.Level);
            if (melvatorData == null) return (Response.ResponseBase)ResultType.NotExistsData;

            // Energy is only checked here and is spent after the reward is granted. A failure
            // returns before anything changes.
            if (!melvator.CheckSpendEnergy(melvatorData.SpendEnergy)) return (Response.ResponseBase)ResultType.NotEnoughMelvatorEnergy;

            // 現在時間
            long currentTime = Timer.GetTimestamp();

            // An ItemNeed skill needs at least one open quest order or errand box. This check
            // guarantees that GetItemNeed has an id to pick.
            if (melvatorData.Type == Data.SkillType.ItemNeed && !IsValidItemNeedType()) return (Response.ResponseBase)ResultType.Invalid;

            Types.ObjectType objectType;
            string dataId;
            int count;
            int bonusMelvatorExp;

            // An ActionCount of zero or less marks the first collect, which forces the special
            // reward path.
            DecideReward(melvator.ActionCount <= 0, melvatorData, out objectType, out dataId, out count, out bonusMelvatorExp);
            result.Reward = new DataInfo { ObjectType = objectType, DataId = dataId, Count = count };

            // 報酬アイテムを貰う
            switch (objectType)
            {
                // A Facility reward is only reported in the response; this switch grants nothing
                // for it.
                case Types.ObjectType.Facility:
                    break;
                case Types.ObjectType.Item:
                    {
                        // The count is read before granting so that both logs can record before,
                        // change and after.
                        int originalItemCount = user.GetItemCount(dataId);
                        user.EarnItem(dataId, count, true);
                        string logMessage = string.Format("MelvatorReward {0} {1}", melvator.DataId, dataId);
                        Logger.Instance.WriteRdbChangeItemLog(this.Context, dataId, originalItemCount, count, user.GetItemCount(dataId), logMessage);

                        Data.ItemData item;
                        if (Data.ConstData.Instance.Item.TryGetValue(dataId, out item))
                        {
                            // Expansion and logging materials also get a material-change log
                            // entry.
                            if (item.Type == Types.ItemType.StorageExpansionMaterial ||
                                item.Type == Types.ItemType.LandExpansionMaterial ||
                                item.Type == Types.ItemType.Logging)
                            {
                                logMessage = string.Format("MelvatorReward {0}", melvator.DataId);
                                Logger.Instance.WriteRdbChangeMaterialLog(this.Context, dataId, originalItemCount, count, user.GetItemCount(dataId), logMessage);
                            }
                        }
                    }
                    break;
                case Types.ObjectType.Cash:
                    CashHelper.GetHelper().EarnCash(this.Context, count, CashHelper.FreeCashEarnType.MELVATOR_REWARD, null);
                    break;
                case Types.ObjectType.Currency:
                    user.EarnCurrency(dataId, count, "melvator_reward " + melvator.DataId);
                    break;
                case Types.ObjectType.Exp:
                    // EarnedLevel carries the player's level result from EarnExp back in the
                    // response.
                    result.EarnedLevel = user.EarnExp(count, this.Context, result, false);
                    break;
            }

            int originalPoint = (int)melvator.Energy;
            melvator.SpendEnergy(melvatorData.SpendEnergy);
            Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, melvatorData.Type.ToString(), "energy", originalPoint, (int)melvator.Energy);
            result.Energy = melvatorData.SpendEnergy;

            int originalPointOfExp = (int)melvator.Exp;
            // Companion experience is the row's base gain plus the bonus from the reward row. The
            // quest-need and special paths add no bonus.
            int totalExp = melvatorData.EarnExp + bonusMelvatorExp;
            if (totalExp > 0)
            {
                melvator.EarnExp(totalExp, melvatorData.Exp);
                Logger.Instance.WriteRdbQltons(this.Context, this.ObjectId, (int)melvator.Level, melvatorData.Type.ToString(), "exp", originalPointOfExp, (int)melvator.Exp);
            }
            result.Exp = totalExp;

            // 次回終了時刻
            melvator.FinishAt = currentTime + melvatorData.Time;
            melvator.ActionCount++;

            result.Result = ResultType.OK;
            return result;
        }

        /// <summary>
        /// Returns true as soon as one incomplete adventure quest order or one incomplete errand
        /// box is found; null lists and null entries are skipped. It uses the same filters as
        /// GetItemNeed, so true means GetItemNeed collects at least one id.
        /// </summary>
        bool IsValidItemNeedType()
        {
            UserSchema user = this.Context.User;

            // クエストの必要アイテムがあればそれを取得対象として含める
            if(user.AdvQuest != null && user.AdvQuest.Orders != null)
            {
                for(int i = 0; i < user.AdvQuest.Orders.Count; ++i)
                {
                    Struct.AdvQuestPartInfo info = user.AdvQuest.Orders[i];
                    if (info == null || info.IsCompleted) continue;

                    return true;
                }
            }

            // おつかいの必要アイテムがあればそれを取得対象として含める
            if(user.NpcQuest != null)
            {
                for(int i = 0; i < user.NpcQuest.Count; ++i)
                {
                    Model.NpcQuestModel model = user.NpcQuest[i];
                    if (model == null || model.Box == null) continue;

                    for(int j = 0; j < model.Box.Count; ++j)
                    {
                        Model.BoxInfo boxInfo = model.Box[j];
                        if (boxInfo == null || boxInfo.Completed) continue;

                        return true;
                    }
                }
            }

            return false;
        }

        void DecideReward(bool isFirstAction, Data.QltonsData data, out Types.ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp)
        {
            UserSchema user = this.Context.User;

            // 特殊報酬（クエストアイテム）
            bool isQuestReward = isFirstAction;
            // After the first collect, only the item skill types can roll for the special path,
            // with Power[0] as a percent chance. With Power[0] = 30, rolls below 30 win. A missing
            // or non-positive Power[0] never wins.
            if (!isQuestReward)
            {
                switch (data.Type)
                {
                    case Data.SkillType.ItemObstacle:
                    case Data.SkillType.ItemLand:
                    case Data.SkillType.ItemStorage:
                    case Data.SkillType.ItemNeed:
                    case Data.SkillType.ItemLS:
                    case Data.SkillType.ItemOLS:
                        isQuestReward = data.Power != null && data.Power.Count > 0 && data.Power[0] > 0
                            && (user.RandomNext(0, 100) < (int)data.Power[0]);
                        break;
                }
            }

            if(isQuestReward == true)
            {
                // ItemNeed draws from open quest needs; every other special type goes to the
                // expansion material helper with a count of 1.
                if(data.Type == Data.SkillType.ItemNeed)
                {
                    GetItemNeed(user, data, out objectType, out dataId, out count, out bonusMelvatorExp);
                }
                else
                {
                    GetItemSpecial(user, data, out objectType, out dataId, out count, out bonusMelvatorExp);
                }
            }
            else
            {
                GetItemNormal(user, data, out objectType, out dataId, out count, out bonusMelvatorExp);
            }
        }

        void GetItemNeed(UserSchema user, Data.QltonsData data, out Types.ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp)
        {
            List<string> lackItemList = new List<string>();
            List<string> itemList = new List<string>();

            // クエストの必要アイテムがあればそれを取得対象として含める
            if(user.AdvQuest != null && user.AdvQuest.Orders != null)
            {
                for(int i = 0; i < user.AdvQuest.Orders.Count; ++i)
                {
                    Struct.AdvQuestPartInfo info = user.AdvQuest.Orders[i];
                    if (info == null || info.IsCompleted) continue;

                    // An entry goes to lackItemList when the user holds fewer than the required
                    // count, and to itemList otherwise. The same id can be added more than once
                    // across orders and boxes, which raises its chance of being picked.
                    List<string> findList = (user.GetItemCount(info.DataId) < info.Count) ? lackItemList : itemList;
                    findList.Add(info.DataId);
                }
            }

            // おつかいの必要アイテムがあればそれを取得対象として含める
            if(user.NpcQuest != null)
            {
                for(int i = 0; i < user.NpcQuest.Count; ++i)
                {
                    Model.NpcQuestModel model = user.NpcQuest[i];
                    if (model == null || model.Box == null) continue;

                    for(int j = 0; j < model.Box.Count; ++j)
                    {
                        Model.BoxInfo boxInfo = model.Box[j];
                        if (boxInfo == null || boxInfo.Completed) continue;

                        List<string> findList = (user.GetItemCount(boxInfo.DataId) < boxInfo.Count) ? lackItemList : itemList;
                        findList.Add(boxInfo.DataId);
                    }
                }
            }

            // アイテムを取得
            objectType = Types.ObjectType.Item;
            bonusMelvatorExp = 0;
            // Items the user still lacks are preferred; a covered need is picked only when every
            // open need is already met. The check in Execute ensures the chosen list is not empty.
            List<string> itemNeedList = (lackItemList.Count > 0) ? lackItemList : itemList;
            int listIndex = user.RandomNext(0, itemNeedList.Count);
            dataId = itemNeedList[listIndex];

            // Power[1] sets the highest count, and a missing or non-positive value means 1. With
            // Power[1] = 3, the count comes from RandomNext(1, 4), which gives 1 to 3 under the
            // same exclusive upper bound that the index draw above relies on.
            int maxCount = ((data.Power != null) && (data.Power.Count > 1) && ((int)data.Power[1] > 0)) ? (int)data.Power[1] : 1;
            count = user.RandomNext(1, maxCount + 1);
        }

        void GetItemSpecial(UserSchema user, Data.QltonsData data, out Types.ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp)
        {
            dataId = Helper.ExpandMaterialHelper.GetExpandMaterialMelvator(user, data.Type, out objectType, false);
            count = 1;
            bonusMelvatorExp = 0;
        }

        void GetItemNormal(UserSchema user, Data.QltonsData data, out Types.ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp)
        {
            // Each reward row for this companion's DataId is added with its Weight. Select returns
            // one row id, and the full row is then fetched by that id.
            Helper.WeightedSelector<string> selector = new Helper.WeightedSelector<string>(user);
            List<Data.MelvatorRewardData> melvatorRewardDataList = Data.ConstData.Instance.MelvatorReward.FindAll(x => x.MelvatorId == data.DataId);
            for (int i = 0; i < melvatorRewardDataList.Count; i++) {
                selector.Add(melvatorRewardDataList[i].Id, melvatorRewardDataList[i].Weight);
            }
            string id = selector.Select();
            Data.MelvatorRewardData melvatorRewardData = Data.ConstData.Instance.MelvatorReward[id];

            objectType = melvatorRewardData.RewardType;
            dataId = melvatorRewardData.RewardId;
            // Experience rewards and the one listed id take their count from the energy cost
            // instead of RewardCount; a SpendEnergy of 4 gives a count of 20.
            if (objectType == Types.ObjectType.Exp)
            {
                count = data.SpendEnergy * 5;
            }
            else
            {
                if (dataId == "10100000")
                {
                    count = data.SpendEnergy * 5;
                }
                else
                {
                    count = melvatorRewardData.RewardCount;
                }
            }
            
            // The row's Exp is passed back as bonus companion experience, which Execute adds to
            // the base EarnExp.
            bonusMelvatorExp = melvatorRewardData.Exp;
        }
    }
}
