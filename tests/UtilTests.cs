/*
 * Unit checks for small utilities, each test building its objects directly and asserting on what
 * they return: a seeded random wrapper's narrow ranges, per-thread generators seeded from a shared
 * counter, a lazy value built once under concurrent reads, SocialInfo equality, and the ordering
 * of nodes by gCost and hCost. Only the RandomHelper test touches shared static state. It sets the
 * seed counter first, then lets two threads take an instance one after the other.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvator;
using Melvator.Types;
using Melvator.Util;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UtilTests
    {
        [Fact]
        public void RandomWrapperAnswersTheOnlyPossibleValueForEmptyOrSingleRanges()
        {
            // A fixed seed keeps the wide-range draw below repeatable; the single-answer cases
            // don't depend on it.
            var random = new RandomWrapper(7);
            Assert.Equal(0, random.Next(0));
            Assert.Equal(0, random.Next(1));
            Assert.Equal(5, random.Next(5, 5));
            Assert.Equal(5, random.Next(5, 6));
            // With seed 7, two hundred draws from [3, 6) hit each of 3, 4 and 5; the upper bound
            // is exclusive, so 6 never appears.
            var wide = Enumerable.Range(0, 200).Select(_ => random.Next(3, 6)).Distinct().OrderBy(x => x);
            Assert.Equal(new[] { 3, 4, 5 }, wide);
        }

        [Fact]
        public void RandomHelperGivesEachThreadItsOwnGeneratorSeededFromTheCounter()
        {
            // With the counter at 41, the first thread's generator is expected to be seeded 42 and
            // the second's 43, so the counter is raised before each use.
            RandomHelper.SetSeedCounter(41);
            int first = 0, second = 0;
            RandomWrapper a = null, b = null;
            var one = new Thread(() => { a = RandomHelper.Instance; first = a.Next(); });
            // Each thread is started and joined before the next, so the two instances take their
            // seeds in a known order.
            one.Start(); one.Join();
            var two = new Thread(() => { b = RandomHelper.Instance; second = b.Next(); });
            two.Start(); two.Join();

            Assert.NotSame(a, b);
            Assert.Equal(new System.Random(42).Next(), first);
            Assert.Equal(new System.Random(43).Next(), second);
            // Within one thread, repeated reads of Instance answer the same generator.
            Assert.Same(RandomHelper.Instance, RandomHelper.Instance);
        }

        [Fact]
        public void LazyCreatesItsValueOnceEvenUnderConcurrentReads()
        {
            int made = 0;
            // The 20 ms sleep widens the window in which the eight reads overlap, so a second
            // construction would show in made.
            var lazy = new Lazy<string>(() => { Interlocked.Increment(ref made); Thread.Sleep(20); return "value"; });
            // Before Value is read, ToString gives the not-created text instead of running the
            // factory.
            Assert.Equal("Value is not created", lazy.ToString());
            var reads = Enumerable.Range(0, 8).Select(_ => Task.Run(() => lazy.Value)).ToArray();
            Task.WaitAll(reads);
            Assert.All(reads, r => Assert.Equal("value", r.Result));
            Assert.Equal(1, made);
            Assert.True(lazy.IsValueCreated);
            Assert.Equal("value", lazy.ToString());

            // Hidden has only a private constructor and no factory is given, so default
            // construction must reach it; once built, every read answers the same instance.
            var byDefault = new Lazy<Hidden>(false);
            Assert.Same(byDefault.Value, byDefault.Value);
        }

        /// <summary>
        /// Only a private parameterless constructor, so nothing outside the class can call new on
        /// it.
        /// </summary>
        class Hidden
        {
            Hidden() { }
        }

        [Fact]
        public void SocialInfoComparesByPlatformAndUidAndNeverMatchesWithoutUids()
        {
            var google = SocialInfo.Create(SocialType.GOOGLE, "u1");
            var set = new HashSet<SocialInfo> { google };
            Assert.Contains(SocialInfo.Create(SocialType.GOOGLE, "u1"), set);
            Assert.DoesNotContain(SocialInfo.Create(SocialType.FACEBOOK, "u1"), set);
            Assert.DoesNotContain(SocialInfo.Create(SocialType.GOOGLE, "u2"), set);
            // Two infos without a uid are unequal even to each other, so they never collapse into
            // one set entry.
            Assert.False(SocialInfo.Create(SocialType.GOOGLE, null).Equals(SocialInfo.Create(SocialType.GOOGLE, null)));
            // ToString joins the platform name and the uid with a dot.
            Assert.Equal("GOOGLE.u1", google.ToString());
        }

        [Fact]
        public void NodeWithTheLowerCostComparesAsGreaterAndHCostBreaksTies()
        {
            // Totals: cheap 2+3=5, dear 4+3=7, nearer 4+1=5 with the smaller hCost.
            var cheap = new Node(false, Vector3.zero, 0, 0) { gCost = 2, hCost = 3 };
            var dear = new Node(false, Vector3.zero, 1, 0) { gCost = 4, hCost = 3 };
            var nearer = new Node(false, Vector3.zero, 2, 0) { gCost = 4, hCost = 1 };
            // The lower total (5 against 7) compares greater, so the cheapest node ranks highest.
            Assert.True(cheap.CompareTo(dear) > 0);
            Assert.True(dear.CompareTo(cheap) < 0);
            // Equal totals of 5: the smaller hCost, 1 against 3, breaks the tie and ranks greater.
            Assert.True(nearer.CompareTo(cheap) > 0);
            Assert.Equal(0, cheap.CompareTo(cheap));
        }
    }
}
