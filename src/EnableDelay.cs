/*
 * Waits enableDelay seconds after the object starts, then activates every direct child; deeper
 * descendants keep their own state.
 */
using UnityEngine;
using System.Collections;

public class EnableDelay : MonoBehaviour {

    public float enableDelay;

	// Use this for initialization
	IEnumerator Start () {
        yield return new WaitForSeconds(enableDelay);

        foreach(Transform tr in this.transform)
        {
            tr.gameObject.SetActive(true);
        }
	}
}
