/*
 * Packs up to eight queued URLLoader requests into one server call and routes each answer back to
 * its loader. Each request gets a consecutive packet number, starting from NetworkBehaviour's
 * current PacketNumber, and ParseResponse matches answers by that number. OnComplete advances the
 * shared PacketNumber by the number of answers and marks that many loaders at the front of the
 * queue as completed. The round trip is timed from construction to completion and reported to
 * NetworkLatency.
 */
using Melvator.Network;
using SolJSON.Convert;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Melvator.UnityUtils
{
	public class BatchedURLLoader : AbstractUrlLoader
	{
        const int BatchedCountMax = 8;
        private int batchedCount;
        private int responseCount;
        private int startPacketNumber;
        private Dictionary<int, URLLoader> batchedLoader;
        private Stopwatch _stopWatch;

        public List<BatchedRequest> BatchedRequests { get; private set; }

		public BatchedURLLoader(Queue<URLLoader> urlLoaderQueue)
		{
			batchedLoader = new Dictionary<int, URLLoader>();
            BatchedRequests = new List<BatchedRequest>(urlLoaderQueue.Count);

			startPacketNumber = NetworkBehaviour.Instance.PacketNumber;
			batchedCount = 0;
            responseCount = 0;

			foreach (var loader in urlLoaderQueue)
			{
				loader.NetworkException = null;

                BatchedRequest request = new BatchedRequest();
                // The action type must carry ActionInfoAttribute, which supplies the request type
                // sent along with the serialized parameters.
                var attributes = loader.Action.GetType().GetCustomAttributes(typeof(Attribute.ActionInfoAttribute), true);
				var action = attributes[0] as Attribute.ActionInfoAttribute;
                if (action == null)
                    continue;

                request.PacketNumber = startPacketNumber + batchedCount;
                request.RequestType = action.RequestType;
				request.Paramaters = loader.Serialize();

                batchedLoader[request.PacketNumber] = loader;
                BatchedRequests.Add(request);
                
				
				// Loaders after the eighth stay in the queue and are not part of this batch.
				batchedCount++;
				if (batchedCount >= BatchedCountMax)
                    break;
			}

            // Network Latency
            _stopWatch = Stopwatch.StartNew();

            OnComplete = () =>
			{
				// success... mark as completed!
                NetworkBehaviour.Instance.PacketNumber += responseCount;
				IsCompleted = true;


                int index = 0;
                foreach (var loader in urlLoaderQueue)
				{
                    if (index >= responseCount)
						break;

					loader.IsCompleted = true;
					index++;
				}

                // Network Latency
                if (_stopWatch != null)
                {
                    _stopWatch.Stop();
                    NetworkLatency.MarkElapsed(_stopWatch.Elapsed.TotalMilliseconds, responseCount);
                }
            };
		}

		/// <summary>
		/// With startPacketNumber 40 and three requests (packets 40, 41, 42), the path ends in
		/// "/40/43", one past the last packet; an empty session id is sent as "-".
		/// </summary>
		public override string GetURL()
		{
			var sessionId = NetworkBehaviour.Instance.SessionId;
			if (string.IsNullOrEmpty(sessionId))
				sessionId = "-";

            return string.Format("{0}/rb/{1}/{2}/{3}", Define.GameServerURL, sessionId, startPacketNumber, startPacketNumber + batchedCount);
		}

        public override void ParseResponse(string rawResult)
        {
            RawResult = rawResult;

            var batchedResponses = JsonConverter.ToObject<List<BatchedResponse>>(RawResult);
            foreach (var batchedResponse in batchedResponses)
            {
                // Each answer is found by its packet number and decoded into its own loader;
                // server exceptions are only logged here, and once an entry is removed, a second
                // answer with the same number finds no entry.
                var loader = batchedLoader[batchedResponse.PacketNumber];
                loader.RawResult = batchedResponse.ResponseJson;
                loader.Decode();

                var response = loader.response;
                if (response != null && response.Result == Types.ResultType.ServerException)
                {
                    var exception = JsonConverter.ToObject<Melvator.Response.ResponseServerException>(batchedResponse.ResponseJson);
                    UnityEngine.Debug.LogWarning(exception.Message);
                }

                batchedLoader.Remove(batchedResponse.PacketNumber);
                responseCount++;
            }
        }
	}
}
