/*
 * Error reply that carries only a message string.
 */
namespace Melvator.Response
{
    public class ResponseServerException : ResponseBase
    {
        public ResponseServerException(){}
        public string Message { get; set; }
    }
}
