/*
 * Reply that holds a list of weekly rank results, one entry per week and rank type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseSeveralRankResult : ResponseBase
    {
        public ResponseSeveralRankResult() { }

        public List<SeveralRankResultInfo> List { get; set; }
    }
}
