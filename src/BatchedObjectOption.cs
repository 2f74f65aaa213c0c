/*
 * Per-renderer flag read when a pack is first built: when it is set, the pack's Color material
 * keeps the original shader.
 */
using UnityEngine;

public class BatchedObjectOption : MonoBehaviour {

    public bool OriginUseMelvatorShader;
	
}
