/*
 * Checks that EnableDelay keeps an inactive child off after one frame and turns it on once 0.4
 * seconds have run, twice its 0.2-second delay.
 */
using System.Collections;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class EngineTests
    {
        [Fact]
        public void EnableDelayActivatesChildrenOnlyAfterItsDelay()
        {
            StandIn.Reset();
            var root = new GameObject("root");
            var child = new GameObject("child");
            child.transform.SetParent(root.transform);
            child.SetActive(false);
            var delay = root.AddComponent<EnableDelay>();
            delay.enableDelay = 0.2f;

            StandIn.Frame();
            Assert.False(child.activeSelf);
            StandIn.Run(0.4f);
            Assert.True(child.activeSelf);
        }
    }
}
