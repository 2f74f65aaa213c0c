/*
 * Loads a URL with BestHTTP GET requests inside a coroutine and retries on failure. Load calls
 * BeginRequest, which sets Status to Wait and sends the request. BestHTTP's finished callback then
 * sets Status to Success or Fail, and Load polls that value every 0.1 s. A failed attempt
 * increments FailCount and starts a new request, up to Define.NetworkRetryCount attempts.
 * Afterwards callers check Success and read the body with Get or Get<T>.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using SolJSON.Convert;
using Melvator;
using UnityEngine;
using BestHTTP;

namespace Melvator.UnityUtils
{
    public class CoroutineURLLoader
    {
        public enum LoadStatus
        {
            Ready,
            Wait,
            Success,
            Fail
        }

        /// <summary>
        /// Counts the failed attempts of the current Load. It also selects the timeout entries for
        /// the next request.
        /// </summary>
        int FailCount;

        public CoroutineURLLoader(string url)
        {
            URL = url;
            Status = LoadStatus.Ready;
            Response = null;
            FailCount = 0;
        }

        string URL { get; set; }
        LoadStatus Status { get; set; }
        BestHTTP.HTTPResponse Response { get; set; }

        /// <summary>
        /// If Load is called again after a success, Status is still Success, so no request is sent
        /// and the loop exits at once with the response it already has.
        /// </summary>
        public IEnumerator Load()
        {
            FailCount = 0;

            while (FailCount < Define.NetworkRetryCount)
            {
                // Ready covers the first attempt and Fail covers each retry. No other status
                // starts a new request.
                if (Status == LoadStatus.Ready || Status == LoadStatus.Fail)
                {
                    BeginRequest();
                }

                // Status changes only when BestHTTP's finished callback runs. Until then this loop
                // yields one 0.1 s step at a time.
                while (Status == LoadStatus.Wait)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (Success())
                {
                    yield break;
                }

                // If every attempt fails, the loop ends with Status Fail and Response never set,
                // so Get returns an empty string and Get<T> returns default(T).
                FailCount++;
            }
        }

        /// <summary>
        /// Deserializes the response body with SolJSON. When no successful response exists, it
        /// returns default(T).
        /// </summary>
        public T Get<T>()
        {
            if (Response == null)
            {
                return default(T);
            }

            return JsonConverter.ToObject<T>(Response.DataAsText);
        }

        public string Get()
        {
            if (Response == null)
            {
                return string.Empty;
            }

            return Response.DataAsText;
        }

        public bool Success()
        {
            return Status == LoadStatus.Success;
        }

        void BeginRequest()
        {
            HTTPRequest request = new HTTPRequest(new Uri(URL), new OnRequestFinishedDelegate(delegate(HTTPRequest req, HTTPResponse resp)
            {
                // Any exception thrown while the result is examined marks the attempt as Fail, so
                // Load retries instead of waiting forever.
                try
                {
                    string log = null;
                    switch (req.State)
                    {
                        // The request finished without any problem.
                        case HTTPRequestStates.Finished:
                            // A finished request with a non-success status code counts as a
                            // failure. The error body is logged and not kept.
                            if (resp.IsSuccess)
                            {
                                Status = LoadStatus.Success;
                                Response = resp;
                            }
                            else
                            {
                                Status = LoadStatus.Fail;

                                log = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText);
                                Debug.LogWarning(log);
                            }

                            break;

                        // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
                        case HTTPRequestStates.Error:
                            Status = LoadStatus.Fail;

                            log = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
                            Debug.LogError(log);
                            break;

                        // The request aborted, initiated by the user.
                        case HTTPRequestStates.Aborted:
                            Status = LoadStatus.Fail;

                            log = "Request Aborted!";
                            Debug.LogWarning(log);
                            break;

                        // Connecting to the server is timed out.
                        case HTTPRequestStates.ConnectionTimedOut:
                            Status = LoadStatus.Fail;

                            log = string.Format("Connection Timed Out! {0}", URL);
                            Debug.LogError(log);
                            break;

                        // The request didn't finished in the given time.
                        case HTTPRequestStates.TimedOut:
                            Status = LoadStatus.Fail;

                            log = "Processing the request Timed Out!";
                            Debug.LogError(log);
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    Status = LoadStatus.Fail;
                    Debug.LogError(e.Message);
                    Debug.LogError(e.StackTrace);
                }
            }));

            request.MethodType = BestHTTP.HTTPMethods.Get;
            // Both timeout arrays are indexed by FailCount, so each needs at least
            // NetworkRetryCount entries. With a retry count of 3, attempts use indices 0, 1 and 2.
            request.ConnectTimeout = TimeSpan.FromMilliseconds(Define.NetworkConnectionTimeoutsMillis[FailCount]);
            request.Timeout = TimeSpan.FromMilliseconds(Define.NetworkReadWriteTimeoutsMillis[FailCount]);
            request.DisableCache = true;

            // Wait is set before Send so that the polling loop waits and the value is never
            // written over the result the callback stores.
            Status = LoadStatus.Wait;
            request.Send();
        }
    }
}
