/*
 * Returns the landmark's id and its updated FacilityModel, plus the identifiers of the objects
 * spent.
 */
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseLandmarkExpUp : ResponseBase
	{
		public ResponseLandmarkExpUp() { }

		public string LandmarkId { get; set; }
		public FacilityModel LandmarkModel { get; set; }
		public List<string> SpendObjectIdList { get; set; }
	}
}
