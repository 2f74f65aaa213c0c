// Stand-in for the game server: the batched protocol that NetworkBehaviour and BatchedURLLoader
// speak. A RequestPacket comes in; each of its requests is run as the game action of its request
// type and answered by one BatchedResponse with the same packet number. A batch sent again (the
// client retries with the same packet numbers) gets the answers already given, without running
// the actions twice.
using System;
using System.Collections.Generic;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Newtonsoft.Json;

namespace GameServer
{
    public class Protocol
    {
        readonly Server server;
        readonly ActionRunner runner;
        readonly Dictionary<string, Dictionary<int, string>> answered = new Dictionary<string, Dictionary<int, string>>();

        public Protocol(Server server)
        {
            this.server = server;
            runner = new ActionRunner(server);
        }

        /// <summary>Answers the body of POST /rb/{session}/{first}/{last} with the JSON list of BatchedResponse.</summary>
        public string Answer(string path, string body)
        {
            string[] parts = path.Split('/');
            if (parts.Length != 5 || parts[1] != "rb")
                throw new ArgumentException("expected /rb/{session}/{first}/{last}: " + path);
            string sessionId = parts[2];

            var packet = JsonConvert.DeserializeObject<RequestPacket>(body);
            Dictionary<int, string> before;
            answered.TryGetValue(sessionId, out before);
            var now = new Dictionary<int, string>();

            var responses = new List<BatchedResponse>();
            foreach (var request in packet.Requests)
            {
                string json;
                if (before == null || !before.TryGetValue(request.PacketNumber, out json))
                    json = Run(sessionId, request);
                now[request.PacketNumber] = json;
                responses.Add(new BatchedResponse { PacketNumber = request.PacketNumber, ResponseJson = json });
            }

            // Without a session ("-") several clients share the numbers, so nothing is kept.
            if (sessionId != "-")
                answered[sessionId] = now;
            return JsonConvert.SerializeObject(responses);
        }

        string Run(string sessionId, BatchedRequest request)
        {
            try
            {
                return JsonConvert.SerializeObject(runner.Run(server.Users.FindSession(sessionId), request));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("{0} failed: {1}", request.RequestType, e);
                return JsonConvert.SerializeObject(new ResponseServerException { Result = ResultType.ServerException, Message = e.Message });
            }
        }
    }
}
