/*
 * Turns this object every frame with LookAt toward the vector from it to the main camera cached at
 * Start. If that camera is missing, it destroys the object.
 */
using UnityEngine;

/// <summary>
/// エフェクトをカメラに向き合わせする場合に使う
/// </summary>
public class LookAtMainCamera : MonoBehaviour {

	private Camera mainCamera;

	// Use this for initialization
	void Start () {
		mainCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
		if(mainCamera==null){
			Destroy(gameObject);
			return;
		}
		Vector3 targetPos = mainCamera.transform.position - transform.position;
		transform.LookAt(transform.position + targetPos);
	}
}
