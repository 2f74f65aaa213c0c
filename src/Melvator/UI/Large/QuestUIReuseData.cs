namespace Melvator.UI.Large
{
    /// <summary>
    /// QuestUI 를 다시 열 때 보여줄 퀘스트 종류.
    /// </summary>
    public class QuestUIReuseData : ReuseData
    {
        public string QuestType { get; set; }
    }
}
