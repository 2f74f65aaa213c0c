/*
 * Adds to the base result the id of the expansion material a harvest may award.
 */
using Melvator.Data;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Types;

namespace Melvator.Response
{
	public class ResponseExpandMaterial : ResponseBase
    {
        public ResponseExpandMaterial()
        {
        }

        public string ExpandMaterialId { get; set; }
    }
}
