/*
 * Handles one tutorial step request against the session's user. Execute first rejects disallowed
 * steps and records the step in the user's TutorialStep map. It then looks up a public method on
 * this class named after the step's TutorialStep enum value and invokes it by reflection. When no
 * such method exists it returns OK. The step handlers change the user's facilities, items, Qltons
 * and quests. MelvatorFeed also places a facility on the shared farm terrain and updates the farm
 * UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Context;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction {
    [ActionInfo(RequestType.Tutorial, typeof(ResponseBase), ActionInfoOption.Default)]
    public class TutorialAction: ActionBase {
        /// <summary>
        /// Stores the requested step, whether the player chose to skip, and the locale that is
        /// later passed to the created MelvatorModel.
        /// </summary>
        public TutorialAction(BaseSessionContext context, int step, bool isSkip,string locale)
            : base(context) {
            Step = step;
            IsSkip = isSkip;
            Locale = locale;
        }
        public int Step {
            get;
            set;
        }
        public bool IsSkip {
            get;
            set;
        }
        public string Locale {
            get;
            set;
        }

        /// <summary>
        ///     Creates the board quest for red qltons used in the tutorial.
        /// </summary>
        /// <param name="user"></param>
        /// <returns>Id of quest</returns>
        public static int CreateRedMelvatorBoardQuest(UserSchema user) {
            // The fixed key 3 is stored as the string "3", so calling this again replaces any
            // board quest already held under that key; the same 3 is returned as the quest id.
            var nameKey = 3;
            var boardquest = new BoardQuestModel();
            boardquest.NameKey1 = 1;
            boardquest.NameKey2 = 1;
            boardquest.RewardExp = 10;
            boardquest.RewardGameMoney = 10;
            boardquest.Orders = new List<BoardQuestOrderModel>();
            boardquest.Orders.Add(new BoardQuestOrderModel() {
                DataId = "red1", Count = 1
            });
            user.BoardQuest[nameKey.ToString()] = boardquest;
            return nameKey;
        }

        [RunOnServer(RunOnServerType.DependsOnParamater)]
        public override ResponseBase Execute() {
            if (IsSkip) {
                return Skip();
            }
            var user = Context.User;

            // Step 10010 is rejected outright, before anything is recorded.
            if (Step == 10010) {
                return ResultType.Invalid;
            }
            // A step above 15 that is already recorded is rejected, so those handlers run once per
            // user; steps 1 to 15 may run again.
            if (user.TutorialStep.ContainsKey(Step) && Step > 15) {
                return ResultType.Invalid;
            }
            // The step is marked done before dispatch, so it counts as completed even when no
            // handler method exists.
            user.TutorialStep[Step] = 1;
            // A step number with no TutorialStep name formats as its digits, which can never match
            // a method name, so the request ends with OK.
            var methodName = ((TutorialStep)Step).ToString();
            var method = GetType().GetMethod(methodName);
            if (method == null) {
                return ResultType.OK;
            }
            // Invoke passes no arguments, so only parameterless handlers can be dispatched this
            // way.
            return (ResponseBase)method.Invoke(this, null);
        }
        public override ResponseBase ExecuteLocal() {
            return Execute();
        }
        /// <summary>
        /// Skip ignores the normal step checks and returns RunOnServer whether or not anything
        /// changed.
        /// </summary>
        public ResponseBase Skip() {
            var user = Context.User;

            // update tutorial step
            if (Step >= 1 && Step <= 15) {
                // Marks every step from 1 to 15 that is missing or 0; entries already nonzero stay
                // as they are. A step outside 1 to 15 changes nothing.
                for (var i = 1; i <= 15; i++) {
                    if (!user.TutorialStep.ContainsKey(i) || user.TutorialStep[i] == 0) {
                        user.TutorialStep[i] = 1;
                    }
                }
            }

            return ResultType.RunOnServer;
        }
        
        /// <summary>
        /// Makes chicken production finish at once. The first producing item's production time is
        /// taken off ProducingAt, so 1000 with a time of 300 becomes 700. Idle chickens and items
        /// unknown to ConstData are skipped.
        /// </summary>
        public ResponseBase FeedingChickens() {
            foreach (var x in Context.User.Facility) {
                if (x.Value.DataId != Define.ChickenId) {
                    continue;
                }

                if (x.Value.Producing.Count == 0) {
                    continue;
                }
                ItemData d;
                if (ConstData.Instance.Item.TryGetValue(x.Value.Producing[0], out d)) {
                    x.Value.ProducingAt -= d.ProductionTime;
                }
            }

            return ResultType.OK;
        }     
        /// <summary>
        /// Completes the first feed factory's construction by moving CreateAt back by its build
        /// time. The break stops after one factory; if the factory data is missing, no facility
        /// changes.
        /// </summary>
        public ResponseBase BuildingFeedMill() {
            var ret = new ResponseBase();
            foreach (var x in Context.User.Facility) {
                if (x.Value.DataId != Define.FeedFactoryId) {
                    continue;
                }
                FacilityData d;
                if (ConstData.Instance.Facility.TryGetValue(Define.FeedFactoryId, out d)) {
                    x.Value.CreateAt -= d.BuildTime;
                    break;
                }
            }
            ret.Result = ResultType.OK;
            return ret;
        }
        public ResponseBase ProduceChickenFeed() {
            return new ResponseBase() {
                Result = ResultType.OK
            };
        }
        public ResponseBase AddingFields() {
            return ResultType.OK;
        }
        public ResponseBase BuildingOven() {

            return ResultType.OK;
        }
        public ResponseBase RoadsideShopAds() {
            Context.User.EarnItem("20100020",  1, true);
            Context.User.EventEarnItem(GameObject, "20100020", 1, false, false);
            return ResultType.OK;
        }
        /// <summary>
        /// Removing the record for step 120 lets that step pass the repeat check in Execute again.
        /// </summary>
        public ResponseBase RoadsideShopPrepare() {
            Context.User.TutorialStep.Remove(120);
            Context.User.EarnItem("20100010", 1, true);
            Context.User.EventEarnItem(GameObject, "20100010", 1, false, false);
            return ResultType.OK;
        }
        
        /// <summary>
        /// Unlike RoadsideShopPrepare, this grants the item without raising the earn event.
        /// </summary>
        public  ResponseBase RoadsideShop() {
            Context.User.EarnItem("20100010", 1, true);
            return ResultType.OK;
        }
        public ResponseBase Adv() {
            return ResultType.OK;
        }
        /// <summary>
        /// Advances the tutorial quest, then gives a user with no Qltons a first Melvator facility
        /// with a filled queue and tutorial items.
        /// </summary>
        public ResponseBase MelvatorFeed() {
            var user = Context.User;

            // complete quest
            CompleteQuest(user);

            // The setup runs only for a null or empty Qltons map, so a repeat call adds no second
            // facility.
            if (user.Qltons == null || user.Qltons.Count <= 0) {
                var facilityId = "30001";
                var now = Timer.GetTimestamp();
                // One new object id keys the facility, its farm placement and its Qltons entry.
                var haveMelvatorFactory = user.NewFacilityObjectId();
                var model = new FacilityModel() {
                    DataId = facilityId, CreateAt = now
                };
                model.Activate();
                user.Facility.Add(haveMelvatorFactory, model);
                // The facility is placed at position 20, 0 only if the terrain does not already
                // hold this id. The UI counters update only when the facility's data is found.
                if (!Farm.Farm.Instance.Terrain.Facilities.ContainsKey(haveMelvatorFactory)) {
                    var facility = Farm.Farm.Instance.CreateFacility(haveMelvatorFactory, model);
                    Farm.Farm.Instance.Terrain.AddFacility(haveMelvatorFactory, facility, 20, 0);
                    FacilityData facilityData = null;
                    if (ConstData.Instance.Facility.TryGetValue(facilityId, out facilityData)) {
                        UI.Screen.FarmUI.Instance.bottom.UpdateInstalledMelvator(1);
                        UI.Screen.FarmUI.Instance.bottom.UpdateDP(1, facilityData.GreenPoint);
                    }
                }
                if (user.Qltons == null) {
                    user.Qltons = new Dictionary<string, MelvatorModel>();
                }
                // Uses the level-1 entry for this facility; its Time sets the end timestamp and
                // its EarnExp sets Exp.
                var data = ConstData.Instance.Qltons.Find(x => {
                            return x.DataId == facilityId && x.Level == 1;
                        });
                var end = now + data.Time;
                var qltons = new MelvatorModel(now, end, facilityId, Locale);
                // Builds five queue items. Each is created from the previous item's DataId, and
                // the first is created from an empty id.
                for (var i = 0; i < 5; i++) {
                    var prevFoodId = i > 0 ? qltons.Queue[i - 1].DataId : string.Empty;
                    qltons.Queue.Add(QltonsHelper.CreateItem(user, prevFoodId));
                }
                qltons.Exp = data.EarnExp;

                // The item id comes from a setting and falls back to the given default; three of
                // it are granted.
                var tutorialItem = SettingData.GetSettingValue("MelvatorTutorialEarnItem", "30300040").Trim();
                user.EarnItem(tutorialItem, 3, true);
                user.Qltons[haveMelvatorFactory] = qltons;
            }
            // A full sync is requested whether or not the setup above ran.
            Context.FullSync = true;
            return ResultType.OK;
        }

        /// <summary>
        ///     Complete user's tutorial quest and move on to the next quest.
        /// </summary>
        /// <param name="user"></param>
        private void CompleteQuest(UserSchema user) {
            var questId = string.Empty;
            QuestModel quest = null;
            QuestData data = null;
            foreach (var x in user.Quests) {
                if (
                    ConstData.Instance.Quest.TryGetValue(x.Value.Id, out data) &&
                    data.Missions != null && data.Missions.Count > 0 &&
                    data.Missions[0].Type == MissionType.MelvatorTutorial
                ) {
                    questId = x.Key;
                    quest = x.Value;
                    break;
                }
            }
            // Stops when no tutorial quest matches, or when it has no next id.
            if (quest == null || data == null || string.IsNullOrEmpty(data.NextId)) {
                return;
            }

            QuestData nextData = null;
            if (!ConstData.Instance.Quest.TryGetValue(data.NextId, out nextData)) {
                return;
            }

            // Passes over any following quests that contain BoardQuestComplete or AdvComplete
            // missions. The chain ends, leaving nextData null, when no next id or no data for it
            // is found.
            while (user.HasQuestMission(nextData, MissionType.BoardQuestComplete) || user.HasQuestMission(nextData, MissionType.AdvComplete)) {
                if (string.IsNullOrEmpty(nextData.NextId) || !ConstData.Instance.Quest.ContainsKey(nextData.NextId)) {
                    nextData = null;
                } else {
                    nextData = ConstData.Instance.Quest[nextData.NextId];
                }
            }

            var followCount = SettingData.GetSettingValueAsInteger("SocialMaxFollowCount", 30);
            // Follow quests are passed over once the user's FollowCount reaches the setting, which
            // defaults to 30.
            while (nextData != null && nextData.Missions.Count > 0 && nextData.Missions[0].Type == MissionType.Follow && user.FollowCount >= followCount) {
                if (string.IsNullOrEmpty(nextData.NextId) || !ConstData.Instance.Quest.ContainsKey(nextData.NextId)) {
                    nextData = null;
                } else {
                    nextData = ConstData.Instance.Quest[nextData.NextId];
                }
            }

            if (nextData == null) {
                return;
            }

            // The new quest model is sized to the next quest's mission count.
            user.Quests[questId] = new QuestModel(nextData.Id, nextData.Missions.Count);
            // The quest event is raised only when the user's level meets the quest's unlock level;
            // otherwise the quest is stored silently.
            if (nextData.UnlockLevel <= user.Info.Level) {
                GameEvent.GameEvent.OnQuest(null, new GameEvent.QuestEventArgs(questId, nextData.Id, true, false, false));
            }
        }
    }
}
