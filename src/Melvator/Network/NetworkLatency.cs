/*
 * Keeps a short history of timed request round trips, each with the number of responses it
 * carried. It turns that history into minimum, maximum, mean and standard deviation figures, both
 * per round trip and per response. The history is static and shared, and it is created on the
 * first MarkElapsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Network
{
    class NetworkLatency
    {
        private struct NetworkLatencyData
        {
            public double Elapsed;
            public int BatchedResponseCount;

            public NetworkLatencyData(double elapsed, int batchedResponseCount)
            {
                Elapsed = elapsed;
                BatchedResponseCount = batchedResponseCount;
            }
        }
        
        private static Queue<NetworkLatencyData> _networkLatencyHistory = null;
        
        public static void MarkElapsed(double elapsed, int batchedResponseCount)
        {
            var latencyQueueMax = 20;
            if (_networkLatencyHistory == null)
                _networkLatencyHistory = new Queue<NetworkLatencyData>(latencyQueueMax);

            // The oldest entry is dropped only once more than 20 are held, so the history reaches
            // 21 entries.
            if (_networkLatencyHistory.Count > latencyQueueMax)
                _networkLatencyHistory.Dequeue();

            _networkLatencyHistory.Enqueue(new NetworkLatencyData(elapsed, batchedResponseCount));
        }

        public static NetworkLatencyInfo GetNetworkLatencyInfo()
        {
            // Null means nothing has been recorded yet.
            if (_networkLatencyHistory == null)
                return null;

            int count = _networkLatencyHistory.Count;
            if (count == 0)
                return null;

            double min = 0;
            double max = 0;
            bool hasMinMax = false;

            double sum = 0;
            double sumSqr = 0;

            double sumBatched = 0;
            double sumBatchedSqr = 0;
            int batchedCount = 0;
            
            foreach (var data in _networkLatencyHistory)
            {
                double statElapsed = data.Elapsed;

                int statBatchedResponseCount = data.BatchedResponseCount;

                // Min and max start at zero, so the first entry sets them directly.
                if (!hasMinMax)
                {
                    min = statElapsed;
                    max = statElapsed;
                    hasMinMax = true;
                }
                else
                {
                    min = Math.Min(min, statElapsed);
                    max = Math.Max(max, statElapsed);
                }

                sum += statElapsed;
                sumSqr += (statElapsed * statElapsed);

                if (statBatchedResponseCount != 0)
                {
                    sumBatched += statElapsed;
                    sumBatchedSqr += (statElapsed * statElapsed) / statBatchedResponseCount;

                    batchedCount += statBatchedResponseCount;
                }
            }
            
            double average = (sum / count);
            // Population variance as the mean of squares minus the squared mean: times of 100 and
            // 200 give an average of 150 and a std of sqrt(25000 − 22500) = 50.
            double std = Math.Sqrt((sumSqr / count) - (average * average));

            // The batched figures spread each round trip over its responses: entries (100, 2) and
            // (200, 4) give 300 / 6 = 50 per response and a variance of 15000 / 6 − 2500 = 0.
            double averageBatched = (sumBatched / batchedCount);
            double stdBatched = Math.Sqrt((sumBatchedSqr / batchedCount) - (averageBatched * averageBatched));

            return new NetworkLatencyInfo()
            {
                InternetReachability = (int)Application.internetReachability,
                Minimum = (int)(min * 1000),
                Maximum = (int)(max * 1000),
                Average = (int)(average * 1000),
                Standard = (int)(std * 1000),
                BatchedAverage = (int)(averageBatched * 1000),
                BatchedStandard = (int)(stdBatched * 1000),
            };
        }
    }
}
