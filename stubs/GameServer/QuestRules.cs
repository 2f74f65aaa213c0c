// Stand-in for the game server: its answers to the quest actions that only the server decides.
using System.Collections.Generic;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace GameServer
{
    public static class QuestRules
    {
        public static void Register(Dictionary<RequestType, Rule> rules)
        {
            rules[RequestType.Quest_List] = QuestList;
        }

        /// <summary>The quests of the user's level, taken on as the client takes them on its copy (CreateQuest).</summary>
        static ResponseBase QuestList(Call call)
        {
            var user = call.User;
            user.CreateQuest();
            return new ResponseQuestList { Result = ResultType.OK, Quests = user.Quests, EventQuest = user.EventQuest, EventQuestMonthly = user.EventQuestMonthly, EventQuestWeekly = user.EventQuestWeekly };
        }
    }
}
