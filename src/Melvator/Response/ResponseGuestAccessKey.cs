/*
 * Returns a single string, GuestAccessKey, on top of ResponseBase.
 */
namespace Melvator.Response
{
	public class ResponseGuestAccessKey : ResponseBase
	{
		public ResponseGuestAccessKey() { }

		public string GuestAccessKey { get; set; }
	}
}
