/*
 * Holds facility identifiers and counts as two separate lists, and nothing here ties their lengths
 * together.
 */
using System.Collections.Generic;

namespace Melvator.Response
{
	public class ResponseGachaBuyMany : ResponseBase
	{
		public ResponseGachaBuyMany() { }

		public List<string> FacilityIds { get; set; }
		public List<int> Counts { get; set; }
	}
}
