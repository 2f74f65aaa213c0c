/*
 * Reconnect reply that returns the server time and a session id.
 */
namespace Melvator.Response
{
    public class ResponseReconnect : ResponseBase
    {
        public ResponseReconnect() { }
        
        public long ServerTime { get; set; }
        public string SessionId { get; set; }
    }
}
