/*
 * Carries the state of one asynchronous HttpWebRequest exchange: its current stage, the request
 * body and stream, result and exception callbacks, a caller-supplied State object and an Aborted
 * flag.
 */
using System;
using System.IO;
using System.Net;

namespace Melvator.Network
{
    public class HttpAsyncParams
    {
        public enum AsyncTypes
        {
            Request,
            RequestWrite,
            Response,
        }

        public AsyncTypes AsyncType { get; set; }
        public string RequestData { get; set; }
        public Action<string, object> SuccessCallback { get; set; }
        public Action<System.Exception, object> ExceptionCallback { get; set; }
        public HttpWebRequest WebRequest { get; set; }
        public Stream RequestStream { get; set; }
        public object State { get; set; }
        public bool Aborted { get; set;  }

        public HttpAsyncParams()
        {

        }
    }
}
