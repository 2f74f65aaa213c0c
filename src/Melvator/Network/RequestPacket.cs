/*
 * Plain data shapes for batched network traffic. RequestPacket holds BatchedRequest entries, each
 * with a packet number, request type and string parameters. BatchedResponse pairs a packet number
 * with raw response JSON, and NetworkLatencyInfo holds integer latency figures. None of the
 * constructors set anything, so lists and dictionaries are null until assigned.
 */
using System.Collections.Generic;

namespace Melvator.Network
{
    public class BatchedRequest
    {
        public BatchedRequest()
        {
        }

        public int PacketNumber
        {
            get;
            set;
        }

        public RequestType RequestType
        {
            get;
            set;
        }

        public Dictionary<string, string> Paramaters
        {
            get;
            set;
        }
    }

    public class BatchedResponse
    {
        public BatchedResponse()
        {
        }

        public int PacketNumber
        {
            get;
            set;
        }

        public string ResponseJson
        {
            get;
            set;
        }
    }

    public class NetworkLatencyInfo
    {
        public NetworkLatencyInfo()
        {
        }

        public int WaitingCount
        {
            get;
            set;
        }

        public int InternetReachability
        {
            get;
            set;
        }

        public int Minimum
        {
            get;
            set;
        }

        public int Maximum
        {
            get;
            set;
        }

        public int Average
        {
            get;
            set;
        }

        public int Standard
        {
            get;
            set;
        }

        public int BatchedAverage
        {
            get;
            set;
        }

        public int BatchedStandard
        {
            get;
            set;
        }
    }

    public class RequestPacket
    {
        public RequestPacket()
        {
        }

        /// <summary>
        /// Null after construction, so a list has to be assigned before requests can be added.
        /// </summary>
        public List<BatchedRequest> Requests
        {
            get;
            set;
        }
    }

}
