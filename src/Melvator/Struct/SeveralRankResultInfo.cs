/*
 * Weekly rank result with the week id, the rank type, the rank reached and a received flag.
 */
using Melvator.Types;

namespace Melvator.Struct
{
    public class SeveralRankResultInfo
    {
        public SeveralRankResultInfo() { }

        public int WeekId { get; set; }
        
        public SeveralRankType RankType {  get; set; }

        public int Rank { get; set; }
        public bool Received { get; set; }
    }
}
