/*
 * Reply that holds a list of partial user info entries.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseUserPartInfoList : ResponseBase
    {
        public ResponseUserPartInfoList() { }

        public List<UserPartInfo> InfoList { get; set; }
    }
}
