/*
 * Unity singleton component that sends queued URLLoader requests to the server one batch at a
 * time. Callers Enqueue loaders and can yield on Wait. In each Update where no batch is in flight
 * and no queued loader is already completed, it wraps the queue in a BatchedURLLoader, serialises
 * it as a JSON RequestPacket and posts it with session, locale and retry headers.
 * OnRequestFinished decodes the reply or turns the failure into an exception, and empty results
 * lead to a resend on a later frame until the retry limit is reached. OnNetworkResponse then
 * passes the reply to the batch, or gives the error to every queued loader.
 */
using BestHTTP;
using BestHTTP.Decompression.Zlib;
using Melvator;
using Melvator.Response;
using Melvator.UI;
using Melvator.UnityUtils;
using Melvator.Util;
using SolJSON.Convert;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;

namespace Melvator.Network
{
    public class NetworkBehaviour : MonoBehaviour
    {
        private Queue<URLLoader> urlLoaderQueue = new Queue<URLLoader>();

        public string SessionId { get; set; }
        public int PacketNumber { get; set; }
        public bool IsShowErrorPopup { get; set; }

        private static NetworkBehaviour _instance;
        public static NetworkBehaviour Instance
        {
            get
            {
                // Because Unity's equality treats a destroyed component as null, a destroyed
                // instance is replaced by a new GameObject on the next access.
                if (_instance == null) {
                    GameObject obj = new GameObject ("NetworkBehaviour");
                    _instance = obj.AddComponent<NetworkBehaviour> ();
                }
                return _instance;
            }
        }

        public void Init() {
            PacketNumber = 1;
        }

        public void Enqueue(URLLoader loader)
        {
            urlLoaderQueue.Enqueue(loader);
        }

        public void Dequeue()
        {
            // Removes only the oldest loader, and does nothing on an empty queue.
            if (urlLoaderQueue != null && urlLoaderQueue.Count > 0)
            {
                urlLoaderQueue.Dequeue();
            }
        }

        public IEnumerator Wait(URLLoader loader)
        {
            // There is no timeout of its own; the loop ends only when something marks the loader
            // completed, for example OnNetworkResponse on an error.
            while (false == loader.IsCompleted)
            {
                yield return null;
            }
        }

        public Coroutine WaitWithCoroutine(URLLoader loader)
        {
            return StartCoroutine(Wait(loader));
        }

        public void Clear()
        {
            urlLoaderQueue.Clear();
        }

        void OnEnable()
        {
            // Don't use any proxy when connecting! System default value is the IE's proxy settings.
            WebRequest.DefaultWebProxy = null;

            // "Expect: 100-continue" header has two drawbacks:
            // The remote server must understand HTTP/1.1 messages and may not understand what's going on
            // For optimization purpose we now handle the server blocking the sending of the actual entity-body until it sends us the 100 status header back.
            System.Net.ServicePointManager.Expect100Continue = false;

            // Allow nearly unlimited connections per server
            System.Net.ServicePointManager.DefaultConnectionLimit = 1000;

            // disable Nagle algorithm
            System.Net.ServicePointManager.UseNagleAlgorithm = false;
        }

        void OnDisable()
        {

        }

        /// <summary>
        /// Non-null only while a batch is in flight; the finally block in OnRequestFinished resets
        /// it, which lets the next Update send.
        /// </summary>
        private AbstractUrlLoader currentUrlLoader;
        /// <summary>
        /// Created with the first send and kept across retries, so Show at the retry limit and
        /// Dispose on delivery act on the same indicator.
        /// </summary>
        private ScopedIndicator currentIndicator;
        /// <summary>
        /// Carries the retry number from a failed attempt into the next BatchedURLLoader, because
        /// each retry builds a new batch.
        /// </summary>
        private int retryCount;
        void Update()
        {
            
            {
                // Only one batch may be in flight at a time.
                if (currentUrlLoader != null)
                    return;

                if (urlLoaderQueue.Count == 0)
                    return;
            }

            {
            	// A completed loader still in the queue blocks all sends until it leaves the
            	// queue, so a batch that OnNetworkResponse marked with an error is not sent again.
            	if ( urlLoaderQueue.Any( x=> x.IsCompleted ) )
                    return;
            }
			
            RequestPacket packet = new RequestPacket();

            // Every attempt, retries included, builds a fresh batch from the current queue and is
            // given the saved retry number.
            BatchedURLLoader batchedLoader = new BatchedURLLoader(urlLoaderQueue);
            batchedLoader.RetryCount = retryCount;
            packet.Requests = batchedLoader.BatchedRequests;
            string jsonString = JsonConverter.ToJSON(packet, false);

            HTTPRequest req = new HTTPRequest(
                new Uri(batchedLoader.GetURL()),
                HTTPMethods.Post,
                false,
                true,
                OnRequestFinished);

            req.ConnectTimeout = GetConnectTimeout(batchedLoader.RetryCount);
            req.Timeout = GetTimeout(batchedLoader.RetryCount);
            // Asks for the custom melvator-gzip encoding, which OnRequestFinished decompresses
            // itself.
            req.AddHeader("Accept-Encoding", "melvator-gzip");
            req.AddHeader("Accept-Language", GameSettings.Locale);
            if (false == string.IsNullOrEmpty(SessionId))
            {
                req.AddHeader("X-Melvator-Auth", SessionId);
            }
            // The retry header is only sent on attempts after the first.
            if (batchedLoader.RetryCount > 0)
            {
                req.AddHeader("X-Melvator-Retry", batchedLoader.RetryCount.ToString());
            }
            req.RawData = Encoding.UTF8.GetBytes(jsonString);

            currentUrlLoader = batchedLoader;
            // Creating a ScopedIndicator registers it but does not show it; it becomes visible
            // only through Show at the retry limit.
            if (currentIndicator == null)
                currentIndicator = new ScopedIndicator();
            req.Send();
        }

        private TimeSpan GetConnectTimeout(int retryCount)
        {
            // The retry count indexes the timeout table, clamped to its last entry: with a
            // three-entry table, retries 0, 1 and 2 use entries 0, 1 and 2, and retry 5 still uses
            // entry 2.
            int index = Math.Min(retryCount, Define.NetworkConnectionTimeoutsMillis.Length - 1);
            return TimeSpan.FromMilliseconds(
                (double) Define.NetworkConnectionTimeoutsMillis[index]);
        }

        private TimeSpan GetTimeout(int retryCount)
        {
            // Debug builds use a one-day limit, which in effect removes the read/write timeout.
            if (Version.DeployTarget == Version.DeployMode.Debug)
            {
                return TimeSpan.FromDays(1);
            }
            else
            {
                int index = Math.Min(retryCount, Define.NetworkReadWriteTimeoutsMillis.Length - 1);
                return TimeSpan.FromMilliseconds(
                    (double)Define.NetworkReadWriteTimeoutsMillis[index]);
            }
        }

        private void OnRequestFinished(HTTPRequest req, HTTPResponse resp)
        {
            try
            {
                string error = null;
                string rawResult = null;
                Exception currentNetworkException = null;
                switch (req.State)
                {   
                    // The request finished without any problem.
                    case HTTPRequestStates.Finished:
                        {
                            if (resp.IsSuccess)
                            {
                                // The body is gunzipped only when the server echoes melvator-gzip;
                                // otherwise it is read as plain text.
                                if (resp.Headers.ContainsKey("content-encoding")
                                    && resp.Headers["content-encoding"].Contains("melvator-gzip"))
                                {
                                    rawResult = GZipStream.UncompressString(resp.Data);
                                }
                                else
                                {
                                    rawResult = resp.DataAsText;
                                }
                            }
                            else
                            {
                                error = string.Format(
                                    "Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                    resp.StatusCode,
                                    resp.Message,
                                    resp.DataAsText);
                                currentNetworkException = new WebException(error);
                                Debug.LogWarning(error);
                            }
                        }
                        break;

                    case HTTPRequestStates.Error:
                        error = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                        currentNetworkException = new IOException(error);
                        Debug.LogError(error);
                        break;

                    case HTTPRequestStates.Aborted:
                        error = "Request Aborted!";
                        currentNetworkException = new WebException(error);
                        Debug.LogWarning(error);
                        break;

                    case HTTPRequestStates.ConnectionTimedOut:
                        error = "Connection Timed Out!";
                        currentNetworkException = new TimeoutException(error);
                        Debug.LogError(error);
                        break;

                    case HTTPRequestStates.TimedOut:
                        error = "Processing the request Timed Out!";
                        currentNetworkException = new TimeoutException(error);
                        Debug.LogError(error);
                        break;
                    // An unexpected state leaves both rawResult and the exception null, so it
                    // takes the retry path below.
                    default:
                        Debug.LogErrorFormat("ERROR unexpected req.State {0}", req.State);
                        break;
                }

                // Any failure, and also a successful reply with an empty body, counts as a retry.
                // Example with NetworkRetryCount 4: at RetryCount 1 and 2 it returns silently and
                // Update resends; at 3 it shows the indicator and tries once more; at 4 it falls
                // through and delivers the exception.
                if (string.IsNullOrEmpty(rawResult))
                {
                    retryCount = ++currentUrlLoader.RetryCount;
                    if (currentUrlLoader.RetryCount < Define.NetworkRetryCount - 1)
                    {
                        return;
                    }
                    else if (currentUrlLoader.RetryCount == Define.NetworkRetryCount - 1)
                    {
                        Debug.LogFormat("ShowIndicator: Hit max retry");
                        currentIndicator.Show();
                        return;
                    }
                }

                // Reset so the next batch starts with the shortest timeouts and without a retry
                // header.
                retryCount = 0;
                OnNetworkResponse(rawResult, currentNetworkException);
            }
            catch (Exception e)
            {
                // On an exception the indicator is removed but the queue is left as it is; finally
                // still frees the slot, so Update may send again.
                if (currentIndicator != null)
                {
                    currentIndicator.Dispose();
                    currentIndicator = null;
                }
                Debug.LogError(e.Message);
                Debug.LogError(e.StackTrace);
            }
            finally
            {
                // Freeing the in-flight slot on every path is what lets Update start the retry or
                // the next batch.
                currentUrlLoader = null;
            }
        }

        private void OnNetworkResponse(string rawResult, Exception currentNetworkException)
        {
            if (currentUrlLoader == null)
                return;

            // Dispose also hides the indicator if it was shown at the retry limit.
            currentIndicator.Dispose();
            currentIndicator = null;
            // On failure every queued loader gets the exception and is marked completed, so each
            // Wait ends; OnComplete is not called in this case.
            if (currentNetworkException != null)
            {
                currentUrlLoader.NetworkException = currentNetworkException;
                foreach (var loader in urlLoaderQueue)
                {
                    loader.NetworkException = currentNetworkException;
                    loader.IsCompleted = true;
                }
                return;
            }
            else
            {
                // A successful reply with an empty body skips parsing but still reaches
                // OnComplete.
                if (false == string.IsNullOrEmpty(rawResult))
                {
                    currentUrlLoader.ParseResponse(rawResult);
                }
            }

            if (currentUrlLoader.OnComplete != null)
            {
                currentUrlLoader.OnComplete();
            }
        }
    }
}
