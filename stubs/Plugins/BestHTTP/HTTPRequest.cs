// Stand-in for BestHTTP's HTTPRequest: sends the request with System.Net on a thread of its own and
// calls its callback on the main thread in a later frame, through HTTPUpdateDelegator.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Cache;
using System.Threading;

namespace BestHTTP
{
    public class HTTPRequest
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, true, false, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
            ConnectTimeout = TimeSpan.FromSeconds(20);
            Timeout = TimeSpan.FromSeconds(60);
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public bool IsKeepAlive { get; private set; }
        public bool DisableCache { get; set; }
        public OnRequestFinishedDelegate Callback { get; private set; }
        public TimeSpan ConnectTimeout { get; set; }
        public TimeSpan Timeout { get; set; }
        public byte[] RawData { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value)
        {
            headers[name] = value;
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            HTTPUpdateDelegator.CheckInstance();
            new Thread(() =>
            {
                Process();
                HTTPUpdateDelegator.Finished(this);
            }) { IsBackground = true }.Start();
            return this;
        }

        void Process()
        {
            State = HTTPRequestStates.Processing;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(Uri);
                request.Method = MethodType == HTTPMethods.Post ? "POST" : "GET";
                request.KeepAlive = IsKeepAlive;
                // BestHTTP uses no proxy unless it is given one.
                request.Proxy = null;
                // System.Net has one limit for connecting and answering together.
                request.Timeout = (int)Math.Min(int.MaxValue, (ConnectTimeout + Timeout).TotalMilliseconds);
                request.ReadWriteTimeout = (int)Math.Min(int.MaxValue, Timeout.TotalMilliseconds);
                if (DisableCache)
                    request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                foreach (var header in headers)
                    request.Headers[header.Key] = header.Value;
                if (RawData != null)
                {
                    request.ContentLength = RawData.Length;
                    using (var body = request.GetRequestStream())
                        body.Write(RawData, 0, RawData.Length);
                }

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    // An error status is still a finished request with a response.
                    response = (HttpWebResponse)e.Response;
                }
                using (response)
                    Response = new HTTPResponse(response);
                State = HTTPRequestStates.Finished;
            }
            catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
            {
                // Every timeout reaches this branch, including a connection that never opens, so
                // the stub never sets ConnectionTimedOut (which BestHTTP uses when ConnectTimeout
                // passes), and it never sets Aborted.
                Exception = e;
                State = HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                Exception = e;
                State = HTTPRequestStates.Error;
            }
        }
    }
}
