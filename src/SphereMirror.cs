/*
 * Mirrors this mesh's texture horizontally once at start by flipping every u coordinate.
 */
using UnityEngine;

	


public class SphereMirror : MonoBehaviour 
{
	void Start()
	{
    	Vector2[] uvs= transform.GetComponent<MeshFilter>().mesh.uv;
    	for (int i=0;i<uvs.Length;i++) 
	        {
	        // A u of 0.25 becomes 0.75, and v stays the same.
	        uvs[i]=new Vector2(1-uvs[i].x,uvs[i].y);
	        }
    		transform.GetComponent<MeshFilter>().mesh.uv=uvs;

    }
    // Update is called once per frame
    void Update () {
    
    }
}
