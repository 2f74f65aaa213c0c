/*
 * Reply that carries an object id plus facility and melvator models, both null unless the data
 * supplies them.
 */
using Melvator.Model;

namespace Melvator.Response
{
    public class ResponseMelvator : ResponseBase
    {
        public ResponseMelvator(){}
        public string ObjectId { get; set; }
        public FacilityModel Facility { get; set; } = null;
        public MelvatorModel Melvator { get; set; } = null;

    }
}
