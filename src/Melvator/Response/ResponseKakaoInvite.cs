/*
 * Returns string keys mapped to long values, plus gift box changes keyed by long.
 */
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseKakaoInvite : ResponseBase
	{
		public ResponseKakaoInvite() { }

		public Dictionary<string, long> InvitedKakaoUser { get; set; }

		public Dictionary<long, GiftInfo> UpdateGiftBox { get; set; }
	}
}
