/*
 * Event arguments pairing a data id with a code and a total count; the one-argument constructor
 * fills Code with an empty string and TotalCount with zero.
 */
namespace Melvator.GameEvent
{
    public class AchievementIncrementEventArgs : CommonEventArgs
    {
        public AchievementIncrementEventArgs(string dataId)
            : this(dataId, string.Empty, 0)
        {
        }

        public AchievementIncrementEventArgs(string dataId, string code, int totalCount)
            : base(dataId)
        {
            Code = code;
            TotalCount = totalCount;
        }

        public string Code
        {
            get;
            set;
        }

        public int TotalCount
        {
            get;
            set;
        }
    }
}
