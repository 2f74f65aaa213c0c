/*
 * Returns only GiftSendCountOnToday on top of ResponseBase.
 */
namespace Melvator.Response
{
	public class ResponseGiftSend : ResponseBase
	{
		public ResponseGiftSend() { }

		public int GiftSendCountOnToday { get; set; }
	}
}
