/*
 * Completes the quest held in the user's slot named by QuestType, pays its rewards and moves that
 * same slot on to the next quest in its chain. Execute checks eligibility through
 * CheckQuestComplete, spends the materials asked for by ItemRequest missions, then grants exp,
 * game money and an optional item or currency. It then follows NextId links in
 * ConstData.Instance.Quest, skipping certain successors, and loads the chosen one into the
 * existing QuestModel with Init; if none remains, the slot keeps the finished quest with
 * RewardReceived set. GameEvent.OnQuest is raised only when the user's level already meets the
 * successor's UnlockLevel.
 */
namespace Melvator.GameAction.Quest
{
    using System.Collections.Generic;
    using CodeStage.AntiCheat.ObscuredTypes;
    using Melvator.Attribute;
    using Melvator.Context;
    using Melvator.Data;
    using Melvator.GameEvent;
    using Melvator.Helper;
    using Melvator.Log;
    using Melvator.Model;
    using Melvator.Network;
    using Melvator.Response;
    using Melvator.Schema;
    using Melvator.Struct;
    using Melvator.Types;
    using Melvator.Util;

    [ActionInfo(RequestType.Quest_Complete, typeof(ResponseBase))]
    public class QuestCompleteAction : ActionBase
    {
        /// <summary>
        /// useCheat is stored in UserCheat and only passed on to CheckQuestComplete.
        /// </summary>
        public QuestCompleteAction(BaseSessionContext context, string questType, bool useCheat = false)
            : base(context)
        {
            this.QuestType = questType;
            this.UserCheat = useCheat;
        }

        public string QuestType { get; set; }

        public bool UserCheat { get; set; }

        public override ResponseBase Execute()
        {
            var user = this.Context.User;

            ResponseBase result = new ResponseBase();

            // Returning a ResultType where a ResponseBase is expected relies on a conversion from
            // ResultType; the other early returns below do the same.
            if (!user.CheckQuestComplete(this.QuestType, this.UserCheat))
            {
                return ResultType.Invalid;
            }

            QuestModel quest = user.Quests[this.QuestType];
            // The flag is set on the current model before any reward is paid; Init clears it again
            // when the slot moves to a successor.
            quest.RewardReceived = true;

            if (!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                return ResultType.NotExistsData;
            }

            QuestData data = ConstData.Instance.Quest[quest.Id];

            // Only ItemRequest missions consume anything; each one with a non-empty ParamId spends
            // m.Count of the item that GetItemId resolves from ParamId.
            for (int i = 0; i < data.Missions.Count; i++)
            {
                var m = data.Missions[i];

                if (m.Type == MissionType.ItemRequest)
                {
                    if (string.IsNullOrEmpty(m.ParamId))
                    {
                        continue;
                    }

                    string itemId = user.GetItemId(m.ParamId);
                    int itemCount = m.Count;

                    // A one-element list per mission means SpendMaterials and EventSpendMaterials
                    // run once for each ItemRequest mission, e.g. two such missions give two
                    // separate spends.
                    List<CountData> spendMaterials = new List<CountData>();
                    spendMaterials.Add(new CountData { DataId = itemId, Count = itemCount });
                    user.SpendMaterials(spendMaterials, this.Context, "quest");
                    user.EventSpendMaterials(this.GameObject, spendMaterials);
                }
            }

            // EarnExp can write into result and returns a level value that is forwarded unchanged
            // to the exp event.
            int earnLevel = user.EarnExp(data.RewardExp, this.Context, result);
            user.EventEarnExp(this.GameObject, data.RewardExp, earnLevel);

            // Memo reads "quest_reward <QuestType> <quest data Id>"; the same memo format tags the
            // currency reward below.
            user.EarnCurrency("10100000", data.RewardGameMoney, string.Format("quest_reward {0} {1}", QuestType, data.Id));
            user.EventEarnCurrency(this.GameObject, "10100000", data.RewardGameMoney);

            // The extra reward is skipped unless both an id and a positive count are set.
            if (!string.IsNullOrEmpty(data.RewardItemId) && data.RewardItemCount > 0)
            {
                string reward = data.RewardItemId;
                int count = data.RewardItemCount;

                // Only this one id is paid through EarnCurrency; every other RewardItemId goes
                // through EarnItem.
                if ("10400000" == reward)
                {
                    user.EarnCurrency("10400000", count, string.Format("quest_reward {0} {1}", QuestType, data.Id));
                    user.EventEarnCurrency(this.GameObject, "10400000", count);
                }
                else
                {
                    user.EarnItem(reward, count);
                    user.EventEarnItem(this.GameObject, reward, count);
                }
            }

            // Without a successor id the slot is left as it is and the request still succeeds.
            if (string.IsNullOrEmpty(data.NextId))
            {
                return ResultType.OK;
            }

            if (!ConstData.Instance.Quest.ContainsKey(data.NextId))
            {
                return ResultType.OK;
            }

            QuestData nextData = ConstData.Instance.Quest[data.NextId];
            // A tutorial successor (first mission MelvatorTutorial) is skipped when the user
            // already has any Qltons entry or TutorialStep holds key 170; only this one link is
            // skipped here, not a run of them.
            if (nextData != null && nextData.Missions != null && nextData.Missions.Count > 0 && nextData.Missions[0].Type == MissionType.MelvatorTutorial)
            {
                if ((user.Qltons != null && user.Qltons.Count > 0) || user.TutorialStep.ContainsKey(170))
                {
                    // The replacement is the tutorial quest's own successor, or null when it has
                    // no NextId.
                    nextData = string.IsNullOrEmpty(nextData.NextId) ? null : ConstData.Instance.Quest[nextData.NextId];
                }
            }

            // Successors with BoardQuestComplete or AdvComplete missions are passed over one link
            // at a time; the walk stops at a quest without them, or at null when a NextId is empty
            // or absent from the table.
            while (user.HasQuestMission(nextData, MissionType.BoardQuestComplete) || user.HasQuestMission(nextData, MissionType.AdvComplete))
            {
                if (string.IsNullOrEmpty(nextData.NextId))
                {
                    nextData = null;
                }
                else if (!ConstData.Instance.Quest.ContainsKey(nextData.NextId))
                {
                    nextData = null;
                }
                else
                {
                    nextData = ConstData.Instance.Quest[nextData.NextId];
                }
            }

            // Follow-count cap read from settings, with 30 as the default argument.
            int followMax = SettingData.GetSettingValueAsInteger("SocialMaxFollowCount", 30);
            // Follow quests are skipped only while the user is at or over the cap, e.g. with cap
            // 30 a FollowCount of 30 skips them and 29 keeps them; only the first mission's type
            // is tested.
            while (nextData != null && (nextData.Missions.Count > 0 && (nextData.Missions[0].Type == MissionType.Follow && user.FollowCount >= followMax)))
            {
                if (string.IsNullOrEmpty(nextData.NextId))
                {
                    nextData = null;
                }
                else if (!ConstData.Instance.Quest.ContainsKey(nextData.NextId))
                {
                    nextData = null;
                }
                else
                {
                    nextData = ConstData.Instance.Quest[nextData.NextId];
                }
            }

            // No usable successor: the slot keeps the completed quest with RewardReceived true.
            if (nextData == null)
            {
                result.Result = ResultType.OK;
                return result;
            }

            // Reuses the same QuestModel: new Id, one zeroed counter per mission of the successor,
            // RewardReceived false and VisitedUser emptied.
            quest.Init(nextData.Id, nextData.Missions.Count);

            // E.g. UnlockLevel 5 raises the event at user level 5 or higher; below that the slot
            // still changes but no event is raised.
            if (nextData.UnlockLevel <= (int)(user.Info.Level))
            {
                // Tutorial successors are announced with OpenUI false.
                bool openUI = !this.IsMelvatorTutorial(nextData);

                // Sender is null, Type is the slot name, DataId the successor id, IsNew true and
                // IsComplete false.
                GameEvent.OnQuest(null, new QuestEventArgs(this.QuestType, nextData.Id, true, false, openUI));
            }

            result.Result = ResultType.OK;
            return result;
        }

        /// <summary>
        /// Same first-mission test as the tutorial skip above, null-safe on the data and on its
        /// mission list.
        /// </summary>
        private bool IsMelvatorTutorial(QuestData data)
        {
            return data != null && data.Missions != null && data.Missions.Count > 0 && data.Missions[0].Type == MissionType.MelvatorTutorial;
        }
    }
}
