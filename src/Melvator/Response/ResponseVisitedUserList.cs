/*
 * Reply with two lists of partial user info, one under HappySeconds and one under Help.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseVisitedUserList : ResponseBase
    {
        public ResponseVisitedUserList(){}

        public List<UserPartInfo> HappySecondsList { get; set; }
        
        public List<UserPartInfo> HelpList { get; set; }
    }
}
