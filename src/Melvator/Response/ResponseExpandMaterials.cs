/*
 * Returns only a list of expand material identifiers as strings.
 */
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseExpandMaterials : ResponseBase
	{
		public ResponseExpandMaterials() { }
		public List<string> ExpandMaterialIds { get; set; }
	}
}
