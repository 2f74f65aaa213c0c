/*
 * Response for factory slot purchases, carrying the updated facility model.
 */
using Melvator.Model;

namespace Melvator.Response
{
    public class ResponseFacility : ResponseBase
    {
        public ResponseFacility()
        {
        }

        public FacilityModel Model { get; set; }

		public string objectId { get; set; }
	}
}
