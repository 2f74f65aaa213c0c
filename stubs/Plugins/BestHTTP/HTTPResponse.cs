// Stand-in for BestHTTP's HTTPResponse: the status, headers and body a request got back.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        internal HTTPResponse(HttpWebResponse response)
        {
            StatusCode = (int)response.StatusCode;
            Message = response.StatusDescription;
            // Header names are kept in lower case, as BestHTTP keeps them.
            Headers = new Dictionary<string, List<string>>();
            foreach (string name in response.Headers.AllKeys)
                Headers[name.ToLowerInvariant()] = new List<string>(response.Headers.GetValues(name));
            using (var body = response.GetResponseStream())
            using (var data = new MemoryStream())
            {
                body.CopyTo(data);
                Data = data.ToArray();
            }
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public Dictionary<string, List<string>> Headers { get; private set; }
        public byte[] Data { get; private set; }
        public string DataAsText { get { return Encoding.UTF8.GetString(Data); } }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
    }
}
