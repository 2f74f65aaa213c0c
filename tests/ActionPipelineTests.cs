/*
 * Checks three things. TaskSerializerBehaviour runs coroutines queued through Serialize one at a
 * time and in order, and drops queued work when disposed. TrackedEnumerator steps and resets like
 * the enumerator it wraps. ActionInfoAttribute reports anonymous access from either constructor.
 * The serializer tests run their coroutines on an empty Host component and advance the engine with
 * StandIn.Frame, after StandIn.Reset has cleared earlier state.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Attribute;
using Melvator.Network;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class ActionPipelineTests
    {
        [Fact]
        public void SerializerRunsQueuedTasksOneAfterAnotherAndRestartsWhenEmpty()
        {
            StandIn.Reset();
            var log = new List<string>();
            var serializer = TaskSerializerBehaviour.Create();
            var host = new GameObject("host").AddComponent<Host>();

            host.StartCoroutine(serializer.Serialize(Task("a", 3, log), "a"));
            host.StartCoroutine(serializer.Serialize(Task("b", 1, log), "b"));
            // Both Serialize coroutines are registered before any frame runs, so the count
            // includes the one that will run first.
            Assert.Equal(2, serializer.Count);
            Assert.Equal("[a|b]", serializer.ToDebugString());

            Frames(10);
            // a waits three frames yet logs its end before b logs its start, so b was held back
            // until a finished; ten frames leave room for both.
            Assert.Equal(new[] { "a+", "a-", "b+", "b-" }, log);
            Assert.Equal(0, serializer.Count);
            Assert.Equal("[null|]", serializer.ToDebugString());

            bool finished = false;
            // Then sets finished only after the nested Serialize coroutine completes, which shows
            // that a queue emptied once still accepts and finishes new work.
            host.StartCoroutine(Then(serializer.Serialize(Task("c", 1, log)), () => finished = true));
            Frames(5);
            Assert.Equal("c-", log[log.Count - 1]);
            Assert.True(finished);
        }

        [Fact]
        public void DisposedSerializerDropsItsQueueAndIsDestroyed()
        {
            StandIn.Reset();
            var log = new List<string>();
            var serializer = TaskSerializerBehaviour.Create();
            var host = new GameObject("host").AddComponent<Host>();
            host.StartCoroutine(serializer.Serialize(Task("a", 5, log)));
            host.StartCoroutine(serializer.Serialize(Task("b", 1, log)));

            serializer.Dispose();
            Frames(10);
            // a logged its start when its coroutine first ran, but disposing before any frame
            // stops it short of its end, and b never starts.
            Assert.Equal(new[] { "a+" }, log);
            // Compared with == rather than Assert.Null, because Unity's equality reports a
            // destroyed object as null.
            Assert.True(serializer == null);
        }

        [Fact]
        public void TrackedEnumeratorHandsOnTheStepsOfTheEnumeratorItWraps()
        {
            var inner = new List<object> { 1, "two" }.GetEnumerator();
            var tracked = new TrackedEnumerator(inner, "trace");
            var seen = new List<object>();
            while (tracked.MoveNext()) seen.Add(tracked.Current);
            Assert.Equal(new object[] { 1, "two" }, seen);

            tracked.Reset();
            Assert.True(tracked.MoveNext());
            Assert.Equal(1, tracked.Current);
        }

        [Fact]
        public void ActionInfoAllowsGuestsOnlyWithTheAnonymousOption()
        {
            var plain = new ActionInfoAttribute(RequestType.Login, typeof(string));
            var guest = new ActionInfoAttribute(RequestType.Login, typeof(string), ActionInfoOption.AllowAnonymous);
#pragma warning disable 618
            // The obsolete bool constructor, with warning 618 silenced around it, must give the
            // same answer as the option.
            var oldGuest = new ActionInfoAttribute(RequestType.Login, typeof(string), true);
            var oldPlain = new ActionInfoAttribute(RequestType.Login, typeof(string), false);
#pragma warning restore 618
            Assert.False(plain.IsAllowAnonymous());
            Assert.True(guest.IsAllowAnonymous());
            Assert.True(oldGuest.IsAllowAnonymous());
            Assert.False(oldPlain.IsAllowAnonymous());
            Assert.False(guest.IsActivateOption(ActionInfoOption.Default));
        }

        static IEnumerator Task(string name, int frames, List<string> log)
        {
            log.Add(name + "+");
            // Each null yield holds the task for one frame, so frames sets how long it stays
            // between its two log entries.
            for (int i = 0; i < frames; i++) yield return null;
            log.Add(name + "-");
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++) StandIn.Frame();
        }

        static IEnumerator Then(IEnumerator inner, System.Action after)
        {
            // Yielding the inner enumerator makes the runner finish it before after is called.
            yield return inner;
            after();
        }

        class Host : MonoBehaviour { }
    }
}
