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
            StandIn.Reset();
            int port = FreePort();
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
        public void GuestFirstSyncBuildsTheUserFromTheMasterDataAndASecondLoginFindsItAgain()
        {
            var social = SocialInfo.Create(SocialType.GUEST, Send<ResponseGuestAccessKey>(new RequestGuestAccessKeyAction(null, true)).GuestAccessKey);
            var user = SignIn(social);

            var init = ConstData.Instance.UserInit["0"];
            Assert.Equal(init.Level, (int)user.Info.Level);
            Assert.Equal(init.GameMoney, (int)user.Info.GameMoney);
            Assert.Equal(init.Cash, (int)user.Info.FreeCash);
            Assert.All(init.Items, item => Assert.Equal(item.Count, user.GetItemCount(item.DataId)));
            Assert.Equal(JsonStore.Load<FarmInitData>().Where(f => !f.Key.StartsWith("190")).Sum(f => f.Value.Positions.Count), user.Facility.Count);
            Assert.Equal(ConstData.Instance.Warehouse.Keys.OrderBy(k => k), user.Warehouse.Keys.OrderBy(k => k));
            Assert.Equal(1, user.LoginCount);

            var again = SignIn(social);
            Assert.Equal(user.UserId, again.UserId);
            Assert.Equal(user.Facility.Keys, again.Facility.Keys);
            Assert.Equal(2, again.LoginCount);
        }

        [Fact]
        public void PlantingOnAFieldLeavesTheClientsAndTheServersUserEqual()
        {
            var user = SignIn(SocialInfo.Create(SocialType.GUEST, "planter"));
            ItemData crop;
            string field = FirstField(user, out crop);
            int seeds = user.GetItemCount(crop.Materials[0].DataId);

            var plant = new FieldProduceAction(new BaseSessionContext(user), field, crop.Id, false);
            Assert.Equal(ResultType.OK, plant.Execute().Result);
            Assert.Equal(ResultType.OK, Send<ResponseBase>(plant).Result);

            var stored = server.Users.FindUser(user.UserId);
            Assert.Equal(new[] { crop.Id }, stored.Facility[field].Producing);
            Assert.Equal(user.Facility[field].Producing, stored.Facility[field].Producing);
            Assert.Equal(seeds - crop.Materials[0].Count, stored.GetItemCount(crop.Materials[0].DataId));
            Assert.Equal(JsonConvert.SerializeObject(user.Warehouse), JsonConvert.SerializeObject(stored.Warehouse));
            Assert.Equal(JsonConvert.SerializeObject(user.Info), JsonConvert.SerializeObject(stored.Info));
        }

        [Fact]
        public void AResentBatchGetsTheSameAnswersWithoutRunningItsActionsTwice()
        {
            var user = SignIn(SocialInfo.Create(SocialType.GUEST, "resender"));
            ItemData crop;
            string field = FirstField(user, out crop);
            int seeds = user.GetItemCount(crop.Materials[0].DataId);

            // A batch whose answer was lost is built again from the same queue, as NetworkBehaviour retries it.
            var loader = new URLLoader<ResponseBase>(new FieldProduceAction(null, field, crop.Id, false));
            var queue = new Queue<URLLoader>(new URLLoader[] { loader });
            string lost = Answer(new BatchedURLLoader(queue));
            var retry = new BatchedURLLoader(queue);
            Assert.Equal(lost, Answer(retry));
            retry.ParseResponse(lost);
            Assert.Equal(ResultType.OK, loader.response.Result);

            var stored = server.Users.FindUser(user.UserId);
            Assert.Single(stored.Facility[field].Producing);
            Assert.Equal(seeds - crop.Materials[0].Count, stored.GetItemCount(crop.Materials[0].DataId));
        }

        [Fact]
        public void AnUnknownSessionAndARefusedLoginComeBackAsTheirResultsInTheirOwnLoaders()
        {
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

        /// <summary>Login and FirstSync as the title sends them; the user as the client receives it.</summary>
        UserSchema SignIn(SocialInfo social)
        {
            NetworkBehaviour.Instance.SessionId = null;
            var login = Send<ResponseLogin>(new LoginAction(null, social, null));
            Assert.Equal(ResultType.OK, login.Result);
            NetworkBehaviour.Instance.SessionId = login.SessionId;
            var sync = Send<ResponseFirstSync>(new FirstSyncAction(null, string.Empty, "token", null));
            Assert.Equal(ResultType.OK, sync.Result);
            Assert.Equal(login.UserId, sync.UserSchema.UserId);
            return sync.UserSchema;
        }

        /// <summary>The user's first field and the crop it grows.</summary>
        static string FirstField(UserSchema user, out ItemData crop)
        {
            var field = user.Facility.First(f => ConstData.Instance.Facility[f.Value.DataId].Type == FacilityType.Field);
            crop = ConstData.Instance.Item.Values.First(i => i.FacilityId == field.Value.DataId && user.GetItemCount(i.Materials[0].DataId) >= i.Materials[0].Count);
            return field.Key;
        }

        /// <summary>One action through the client's own batching, with Protocol.Answer in place of the HTTP hop.</summary>
        T Send<T>(ActionBase action) where T : ResponseBase
        {
            var loader = new URLLoader<T>(action);
            var batch = new BatchedURLLoader(new Queue<URLLoader>(new URLLoader[] { loader }));
            batch.ParseResponse(Answer(batch));
            batch.OnComplete();
            return loader.response;
        }

        string Answer(BatchedURLLoader batch)
        {
            var packet = new RequestPacket { Requests = batch.BatchedRequests };
            return server.Protocol.Answer(new Uri(batch.GetURL()).AbsolutePath, SolJSON.Convert.JsonConverter.ToJSON(packet, false));
        }

        static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) StandIn.Run(0.05f);
            Assert.True(done());
        }

        static int FreePort()
        {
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

        class Host : MonoBehaviour { }
    }
}
