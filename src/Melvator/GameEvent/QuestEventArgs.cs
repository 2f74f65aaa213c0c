/*
 * Arguments for quest events: dataId goes to the CommonEventArgs base, and the quest type plus the
 * IsNew, IsComplete and OpenUI flags are stored as given, e.g. QuestCompleteAction passes its slot
 * name, the successor id, true, false and an OpenUI chosen by the tutorial test.
 */
namespace Melvator.GameEvent
{
    /// <summary>
    /// Class QuestEventArgs.
    /// </summary>
    public class QuestEventArgs : CommonEventArgs
    {
        public QuestEventArgs(string type, string dataId, bool isNew, bool isComplete, bool openUI) : base(dataId)
        {
            this.Type = type;
            this.IsNew = isNew;
            this.IsComplete = isComplete;
            this.OpenUI = openUI;
        }

        public string Type { get; set; }

        public bool IsNew { get; set; }

        public bool IsComplete { get; set; }

        public bool OpenUI { get; set; }
    }
}
