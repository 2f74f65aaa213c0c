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

        [Fact]
        public void DestroyedObjectEqualsNullAfterTheFrame()
        {
            StandIn.Reset();
            var go = new GameObject("gone");
            Object.Destroy(go);
            Assert.False(go == null);
            StandIn.Frame();
            Assert.True(go == null);
        }
    }
}

namespace Tests
{
    [Collection("Engine")]
    public class PrefabPlaceholderTests
    {
        [Fact]
        public void AScreenPrefabCarriesItsScriptAndACloneGetsItsOwnFilledReferences()
        {
            StandIn.Reset();
            var prefab = Resources.Load<GameObject>("UI/Prefab/UI/QuestUI");
            var screen = prefab.GetComponent<Melvator.UI.Large.QuestUI>();
            Assert.NotNull(screen);
            Assert.NotNull(screen.btnOk);
            Assert.NotNull(screen.labelRewardExp);

            var clone = Object.Instantiate(prefab);
            var cloned = clone.GetComponent<Melvator.UI.Large.QuestUI>();
            Assert.NotSame(screen, cloned);
            Assert.Same(clone.transform, cloned.btnOk.transform.root);
        }
    }
}
