/*
 * Returns user status, today's gather count, facilities keyed by string identifier and expand
 * material identifiers.
 */
using System.Collections.Generic;
using Melvator.Model;

namespace Melvator.Response
{
	public class ResponseFieldLivestock : ResponseBase
	{
		public ResponseFieldLivestock() { }

		public UserStatusModel Status { get; set; }

		public int GatherCountOnToday { get; set; }

		public Dictionary<string, FacilityModel> Facility { get; set; }

		public List<string> ExpandMaterialIds { get; set; }
	}
}
