/*
 * Returns one facility identifier and an integer count.
 */
namespace Melvator.Response
{
	public class ResponseGachaBuy : ResponseBase
	{
		public ResponseGachaBuy() { }

		public string FacilityId { get; set; }
		public int Count { get; set; }
	}
}
