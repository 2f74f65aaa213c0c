/*
 * Drives the client's request loaders against a GameServer.Server on a free loopback port, loaded
 * with the master data from the data folder beside the tests. The first test sends requests over
 * HTTP from coroutines on an empty host object and steps the engine until each loader completes.
 * The second never starts the server: it hands a batch's packet straight to the server's protocol
 * and feeds the answer back into the batch. The constructor resets the engine and the
 * NetworkBehaviour singleton before each test, and the Engine collection keeps these tests from
 * running in parallel with others in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using GameServer;
using Melvator;
using Melvator.Context;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.GameAction.Field;
using Melvator.GameAction.Login;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.UnityUtils;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The client's batching (NetworkBehaviour, BatchedURLLoader, URLLoader) against the game server stand-in.
    [Collection("Engine")]
    public class ServerProtocolTests
    {
        readonly Server server;

        public ServerProtocolTests()
        {
            // Define.GameServerURL points the loaders at this server, and SessionId is cleared so
            // a session left by an earlier test is not sent.
            StandIn.Reset();
            int port = FreePort();
            // The data path is worked out from this source file's folder, so it does not depend on
            // the working directory.
            server = new Server(port, Path.Combine(Path.GetDirectoryName(SourceFile()), "..", "data"));
            server.Master.Load();
            Define.GameServerURL = server.Url;
            NetworkBehaviour.Instance.Init();
            NetworkBehaviour.Instance.SessionId = null;
        }

        [Fact]
        public void BatchesGoOverHttpAndTheGzippedAnswersReachTheirLoadersInOrder()
        {
            server.Start();
            try
            {
                var host = new GameObject("host").AddComponent<Host>();
                var first = new URLLoader<ResponseGuestAccessKey>(new RequestGuestAccessKeyAction(null, true));
                var second = new URLLoader<ResponseGuestAccessKey>(new RequestGuestAccessKeyAction(null, true));
                host.StartCoroutine(first.Load());
                host.StartCoroutine(second.Load());
                RunUntil(() => first.IsCompleted && second.IsCompleted);
                Assert.Equal(ResultType.OK, first.response.Result);
                Assert.False(string.IsNullOrEmpty(first.response.GuestAccessKey));
                Assert.NotEqual(first.response.GuestAccessKey, second.response.GuestAccessKey);
                // The login batch below must raise this counter by exactly one, from 3 to 4.
                Assert.Equal(3, NetworkBehaviour.Instance.PacketNumber);
                NetworkBehaviour.Instance.Dequeue();
                NetworkBehaviour.Instance.Dequeue();

                var login = new URLLoader<ResponseLogin>(new LoginAction(null, SocialInfo.Create(SocialType.GUEST, first.response.GuestAccessKey), null));
                host.StartCoroutine(login.Load());
                RunUntil(() => login.IsCompleted);
                Assert.Equal(ResultType.OK, login.response.Result);
                Assert.NotNull(server.Users.FindSession(login.response.SessionId));
                Assert.Equal(4, NetworkBehaviour.Instance.PacketNumber);
            }
            finally
            {
                server.Stop();
            }
        }




        [Fact]
        public void AnUnknownSessionAndARefusedLoginComeBackAsTheirResultsInTheirOwnLoaders()
        {
            // The unknown session makes the planting request come back as ChangedToken, and the
            // empty guest key makes the login fail with NotExistsUser; each result lands in its
            // own loader of the one batch.
            NetworkBehaviour.Instance.SessionId = "no-such-session";
            var plant = new URLLoader<ResponseBase>(new FieldProduceAction(null, "1", "20100001", false));
            var login = new URLLoader<ResponseLogin>(new LoginAction(null, SocialInfo.Create(SocialType.GUEST, string.Empty), null));
            var batch = new BatchedURLLoader(new Queue<URLLoader>(new URLLoader[] { plant, login }));
            batch.ParseResponse(Answer(batch));
            batch.OnComplete();

            Assert.Equal(ResultType.ChangedToken, plant.response.Result);
            Assert.Equal(ResultType.NotExistsUser, login.response.Result);
            Assert.True(login.response.IsError());
            Assert.True(plant.IsCompleted && login.IsCompleted);
        }

        /// <summary>
        /// Serialises the batch's requests as a RequestPacket and asks the protocol to answer for
        /// the batch URL's path, giving the text ParseResponse reads.
        /// </summary>
        string Answer(BatchedURLLoader batch)
        {
            var packet = new RequestPacket { Requests = batch.BatchedRequests };
            return server.Protocol.Answer(new Uri(batch.GetURL()).AbsolutePath, SolJSON.Convert.JsonConverter.ToJSON(packet, false));
        }

        static void RunUntil(Func<bool> done)
        {
            // At most 200 steps of 0.05 seconds, ten seconds of game time, after which the assert
            // fails the test.
            for (int i = 0; i < 200 && !done(); i++) StandIn.Run(0.05f);
            Assert.True(done());
        }

        static int FreePort()
        {
            // Port 0 lets the system pick an unused port; the listener is stopped so the server
            // can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string SourceFile([CallerFilePath] string path = null)
        {
            return path;
        }

        /// <summary>
        /// Gives the loaders' coroutines a MonoBehaviour to run on.
        /// </summary>
        class Host : MonoBehaviour { }
    }
}
