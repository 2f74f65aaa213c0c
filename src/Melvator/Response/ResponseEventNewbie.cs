/*
 * Wraps a single EventNewbieInfo value on top of ResponseBase.
 */
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseEventNewbie : ResponseBase
	{
		public ResponseEventNewbie() { }

		public EventNewbieInfo EventNewbie { get; set; }
	}
}
