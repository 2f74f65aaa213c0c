/*
 * Reply with a list of advertisement entries and the server time, using lowercase member names.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
    public class ResponseRefreshAdvertisement : ResponseBase
    {
        public ResponseRefreshAdvertisement(){}
        public List<AdvertiseInfo> advertisements { get; set; }
        public long servertime { get; set; }
    }
}
