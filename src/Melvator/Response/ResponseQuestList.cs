/*
 * Reply with quests keyed by string plus the regular, monthly and weekly event quest records; each
 * stays null unless the data supplies it.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Model;
using Melvator.Struct;


namespace Melvator.Response
{
    public class ResponseQuestList : ResponseBase
    {
        public ResponseQuestList() { }

        public Dictionary<string, QuestModel> Quests { get; set; } = null; 
        public EventQuestInfo EventQuest { get; set; } = null;
        public EventQuestMonthlyInfo EventQuestMonthly { get; set; } = null;
        public EventQuestWeeklyInfo EventQuestWeekly { get; set; } = null;
        
    }
}
