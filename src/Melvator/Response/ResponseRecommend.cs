/*
 * Reply that wraps a single recommendation model.
 */
using Melvator.Model;

namespace Melvator.Response
{
    public class ResponseRecommend : ResponseBase
    {
        public ResponseRecommend() { }
        
        public RecommendModel Recommend { get; set; }
    }
}
