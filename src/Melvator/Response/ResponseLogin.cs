/*
 * Returns the user id, session id and server time from login.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseLogin : ResponseBase
	{
		public ResponseLogin() { }

		public string UserId { get; set; }
		public string SessionId { get; set; }
		public long ServerTime { get; set; }

		/// <summary>
		/// Omitted on write when 0, and read as 0 when the member is absent.
		/// </summary>
		[JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
		[DefaultValue(0)]
		public long RemainBlockedTime { get; set; }
    }
}
