/*
 * Holds inspector-set data for a frame-animated unit: a mesh filter, maximum frame counts across
 * width and height, and per-state frame ranges with a wait time.
 */
using System;
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Structure;
using UnityEngine;

public class FarmUnit2DInfo : MonoBehaviour
{
    public MeshFilter MeshFilter;
    public List<AniState> AniStates;
    public int WidthMaxFrame = 0;
    public int HeightMaxFrame = 0;

    [Serializable]
    public class AniState
    {
        public StateType StateType;
        public int StartFrame;
        public int EndFrame;
        public float FrameWaitTime;
    }
}
