// Stand-in for BestHTTP's HTTPUpdateDelegator: a hidden object whose Update hands finished requests to their callbacks on the main thread.
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP
{
    internal class HTTPUpdateDelegator : MonoBehaviour
    {
        static HTTPUpdateDelegator instance;
        static readonly Queue<HTTPRequest> finished = new Queue<HTTPRequest>();

        internal static void CheckInstance()
        {
            if (instance != null)
                return;
            var go = new GameObject("HTTP Update Delegator");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<HTTPUpdateDelegator>();
        }

        // Called from the request's worker thread.
        internal static void Finished(HTTPRequest request)
        {
            lock (finished)
                finished.Enqueue(request);
        }

        void Update()
        {
            while (true)
            {
                HTTPRequest request;
                lock (finished)
                {
                    if (finished.Count == 0)
                        return;
                    request = finished.Dequeue();
                }
                try
                {
                    if (request.Callback != null)
                        request.Callback(request, request.Response);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
