/*
 * Buy-facility reply that adds the charged sale prices to the object id. PriceInfo is null when no
 * price information was found.
 */
using System.Collections.Generic;
using Melvator.Data;

namespace Melvator.Response {
    public class ResponseBuyFacility : ResponseObjectId {
        public ResponseBuyFacility() {

        }

        public List<SalesPrice> PriceInfo { get; set; }
    }
}
