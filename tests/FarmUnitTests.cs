/*
 * Checks that a 2D farm unit writes sprite-sheet cells into its mesh UVs: none before any
 * animation plays, then the chosen state's frame range on a loop, flipped horizontally when facing
 * toward +x.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Farm;
using Melvator.Farm.Unit;
using UnityEngine;
using Xunit;

namespace Tests
{
    [Collection("Engine")]
    public class FarmUnitTests
    {
        [Fact]
        public void SpriteUnitLoopsTheChosenStatesFramesAndMirrorsThemWhenFacingRight()
        {
            StandIn.Reset();
            var go = new GameObject("cow");
            var info = new GameObject("info").AddComponent<FarmUnit2DInfo>();
            info.transform.SetParent(go.transform);
            info.MeshFilter = info.gameObject.AddComponent<MeshFilter>();
            info.MeshFilter.sharedMesh = new Mesh();
            info.WidthMaxFrame = 4;
            info.HeightMaxFrame = 2;
            info.AniStates = new List<FarmUnit2DInfo.AniState>
            {
                new FarmUnit2DInfo.AniState { StateType = StateType.Walk, StartFrame = 4, EndFrame = 5, FrameWaitTime = 0.05f },
            };
            var unit = go.AddComponent<FarmUnit2D>();

            StandIn.Frame();
            // Until an animation is played, the mesh has no UVs.
            Assert.Empty(info.MeshFilter.mesh.uv);
            unit.PlayAni("Walk");
            // "Run" has no entry in AniStates; the next assertion shows Walk still playing.
            unit.PlayAni("Run");
            StandIn.Frame();
            // Frame 4 of a 4×2 sheet is the second row's first cell.
            Assert.Equal(new[] { new Vector2(0, -1), new Vector2(0.25f, -0.5f), new Vector2(0.25f, -1), new Vector2(0, -0.5f) },
                info.MeshFilter.mesh.uv);

            var corners = new HashSet<float>();
            // Fifteen 0.02s steps span six 0.05s waits, so only frames 4 and 5 appear, with left
            // edges 0 and 0.25.
            for (int i = 0; i < 15; i++) { StandIn.Run(0.02f); corners.Add(info.MeshFilter.mesh.uv[0].x); }
            Assert.Equal(new[] { 0f, 0.25f }, corners.OrderBy(x => x));

            unit.SetAniDir(go.transform.position + new Vector3(1, 0, -1));
            StandIn.Run(0.1f);
            var uv = info.MeshFilter.mesh.uv;
            // Unmirrored, uv[0].x minus uv[1].x is -0.25; facing +x swaps the edges, giving +0.25.
            Assert.Equal(0.25f, uv[0].x - uv[1].x);
        }
    }
}
