/*
 * Ranking reply with the caller's score, rank and rank percent, how ranks are shown, and a list of
 * event user entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseSeveralRank : ResponseBase
    {
        public ResponseSeveralRank() {}
        public int MyScore { get; set; }
        public int MyRank { get; set; }
        public int MyRankPercent { get; set; }
        public Types.RankShowType RankShowType { get; set; }
        public List<EventUserPartInfo> UserInfo { get; set; }
    }
}
