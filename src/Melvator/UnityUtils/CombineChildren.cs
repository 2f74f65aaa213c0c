/*
 * At Start, merges every enabled child mesh into combined meshes, one per material. Each source
 * filter and renderer is disabled and destroyed. If only one material is found, the combined mesh
 * goes on this object. Otherwise a "Combined mesh" child is created for each material.
 * MaterialPackForShared is a plain holder of three material references.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using System;

namespace Melvator.UnityUtils
{
	public class MaterialPackForShared
	{
		public Material Original { get; set; }
		public Material Color { get; set; }
		public Material Translucence { get; set; }
	}

	// This is a utility script to combine all child meshes into a single mesh.
	// When dynamically combining a bunch of objects during runtime, then potentially mark them as static
	// after running this script so that Unity can batch them
	[AddComponentMenu ("Mesh/Combine Children")]
	public class CombineChildren : MonoBehaviour {
			
			// Toggle if triangle strips should be generated instead of triangles (strips are more efficient for rendering, but might have issues with seams in UVs)
			public bool generateTriangleStrips = false;
    
			void Start ()
			{
        		// The search includes this GameObject's own MeshFilter as well as those of its
        		// descendants.
        		var filters = GetComponentsInChildren(typeof(MeshFilter));
        		
        		// Vertices are combined in this object's local space, so the result stays correct
        		// when the object moves.
        		var trans = this.transform.worldToLocalMatrix;
        
        		Hashtable materialToMesh = new Hashtable();
        
        		for (int i=0;i<filters.Length;i++)
				{
            		MeshFilter filter = (MeshFilter)filters[i];
            		Renderer curRenderer = filters[i].GetComponent<Renderer>();
            		MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
            		instance.mesh = filter.sharedMesh;
            		
            		if (curRenderer != null && curRenderer.enabled && instance.mesh != null) 
					{
						// This maps each child mesh from its own local space into this object's
						// local space.
						instance.transform = trans * filter.transform.localToWorldMatrix;
							
						var materials = curRenderer.sharedMaterials;
						for (int m=0;m<materials.Length;m++)
						{
							// Extra materials reuse the last submesh. A renderer with three
							// materials on a two-submesh mesh uses submesh 1 for m = 2.
							instance.subMeshIndex = Math.Min(m,instance.mesh.subMeshCount-1);
							
							// We have a mapping from material ID to mesh, all meshes with the same material should be batched together
							var objects = (ArrayList)materialToMesh[materials[m]];
							if (objects != null)
							{
								objects.Add (instance);
							} else {
								objects = new ArrayList ();
								objects.Add (instance);
								materialToMesh.Add (materials[m],objects);
							}
						}
						
						// Destroy is deferred to the end of the frame, so the renderer is also
						// disabled to hide it at once.
						curRenderer.enabled = false;
						if (filter.gameObject == gameObject)
						{
							DestroyImmediate(filter);
							DestroyImmediate(curRenderer);
						} else {
							Destroy(filter);
							Destroy(curRenderer);
						}
            		}
            		
        		}

        		foreach (DictionaryEntry de in materialToMesh) 
				{
            		ArrayList elements = (ArrayList)de.Value;
            		MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
            
            		// We have a maximum of one material, so just attach the mesh to our own game object
            		if (materialToMesh.Count == 1) {
                		// Make sure we have a mesh filter & renderer
                		if (GetComponent (typeof(MeshFilter)) == null)
                    		gameObject.AddComponent (typeof(MeshFilter));
                		if (!GetComponent ("MeshRenderer"))
                    		gameObject.AddComponent<MeshRenderer>();
                
                		MeshFilter meshFilter = (MeshFilter)GetComponent (typeof(MeshFilter));
                		meshFilter.mesh = MeshCombineUtility.Combine (instances, generateTriangleStrips);
                		GetComponent<Renderer>().material = (Material)de.Key;
                		GetComponent<Renderer>().enabled = true;
    					// Shadow casting and receiving are turned off only in this single-material
    					// path.
    					GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.Off;
                		GetComponent<Renderer>().receiveShadows = false;

					} else {
						// Each child gets an identity local transform because the combined
						// vertices are already in this object's local space.
						GameObject go =  new GameObject("Combined mesh");
            			go.transform.parent = transform;
						go.transform.localScale = Vector3.one;
						go.transform.localRotation = Quaternion.identity;
						go.transform.localPosition = Vector3.zero;
						go.AddComponent (typeof(MeshFilter));
                    	go.AddComponent<MeshRenderer>();
						
						go.GetComponent<Renderer>().material = (Material)de.Key;
						MeshFilter meshFilter = (MeshFilter)go.GetComponent (typeof(MeshFilter));
						
						meshFilter.mesh = MeshCombineUtility.Combine (instances, generateTriangleStrips);
            		}
        		}
		}
	}
}
