/*
 * Sets the attached UITexture's width to 240 when the component starts.
 */
using UnityEngine;

namespace Melvator.UI.small
{
	public class TestTextureSize : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			UITexture t = gameObject.GetComponent<UITexture>();
			t.width = 240;
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	}
}
