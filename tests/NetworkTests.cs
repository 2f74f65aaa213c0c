/*
 * CoroutineURLLoader runs as a coroutine on a bare MonoBehaviour while StandIn steps frames. One
 * test gives it a one-shot HttpListener; the other gives it a port where nothing answers.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using Melvator.UnityUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class NetworkTests
    {
        [Fact]
        public void CoroutineUrlLoaderFetchesAndDecodesJsonFromTheServer()
        {
            StandIn.Reset();
            var listener = new HttpListener();
            // The port is 6700 to 6899, picked at random so repeated runs are less likely to
            // collide.
            var port = 6700 + new System.Random().Next(200);
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            // The thread answers exactly one request with a small JSON body and then closes the
            // response.
            var served = new Thread(() =>
            {
                var ctx = listener.GetContext();
                var body = Encoding.UTF8.GetBytes("{\"Version\":11603}");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            served.Start();
            try
            {
                var loader = new CoroutineURLLoader("http://localhost:" + port + "/info.json");
                var host = new GameObject("host").AddComponent<Host>();
                host.StartCoroutine(loader.Load());
                // Up to 200 steps of 0.05 seconds, ten seconds of game time, for the load to
                // succeed.
                for (int i = 0; i < 200 && !loader.Success(); i++) StandIn.Run(0.05f);
                Assert.True(loader.Success());
                // Get<T> decodes the fetched JSON into an AppVersion.
                Assert.Equal(11603, loader.Get<Melvator.Struct.AppVersion>().Version);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void CoroutineUrlLoaderGivesUpAfterTheRetriesWhenNoServerAnswers()
        {
            StandIn.Reset();
            // Nothing is expected to listen on localhost port 1, so every attempt fails.
            var loader = new CoroutineURLLoader("http://localhost:1/none.json");
            var host = new GameObject("host").AddComponent<Host>();
            bool done = false;
            // Wrap yields the loader's coroutine and sets done only after it ends, whatever its
            // outcome.
            host.StartCoroutine(Wrap(loader.Load(), () => done = true));
            for (int i = 0; i < 200 && !done; i++) StandIn.Run(0.05f);
            Assert.True(done);
            Assert.False(loader.Success());
            // After a failed load, Get gives an empty string.
            Assert.Equal(string.Empty, loader.Get());
        }

        static IEnumerator Wrap(IEnumerator inner, Action after)
        {
            yield return inner;
            after();
        }

        class Host : MonoBehaviour { }
    }
}
