/*
 * Turns this object every frame relative to the main camera's position.
 */
using UnityEngine;

namespace Melvator.UnityUtils
{
	public class QuadBillboard : MonoBehaviour
	{
		private Camera target;
	  
		// Use this for initialization
		void Start ()
		{
			target = Camera.main;
			// With no main camera the component disables itself, so Update never reads a null
			// target.
			enabled = (Camera.main != null);
		}
		
		// Update is called once per frame
		void Update ()
		{
			Vector3 lookVec	= transform.position - target.transform.position;
        	transform.LookAt(transform.position + lookVec);
		}
	}
}
