/*
 * Reply that wraps the partial info of a single user.
 */
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseUserPartInfo : ResponseBase
    {
        public ResponseUserPartInfo(){}

        public UserPartInfo info { get; set; }
    }
}
