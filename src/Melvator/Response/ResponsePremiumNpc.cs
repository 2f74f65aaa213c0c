/*
 * Reply carrying only the premium NPC shop state, which Json.NET leaves out of output while it is
 * null.
 */
using Melvator.Struct;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Melvator.Response
{
    public class ResponsePremiumNpc : ResponseBase
    {
        public ResponsePremiumNpc(){}

        [DefaultValue(null), JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public PremiumNPCShopInfo PremiumShopInfo { get; set; } = null;
    }
}
