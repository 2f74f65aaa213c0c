/*
 * Every LateUpdate, copies this object's local scale into the child camera: x to near, y to far, z
 * to field of view. Animating the scale therefore drives those camera settings.
 */
using UnityEngine;

/** Mayaから出力したカメラを調整するコンポーネント.
 * _cameraのFar,Near,FOVをobjectのScaleにセットして
 * objectにMayaから出力したアニメーションを適応して
 * それを元に_cameraを動かす.
 */
public class MayaCamera_Converter : MonoBehaviour {

	public Camera _camera;

    void Awake() {
        _camera = GetComponentInChildren<Camera>();
    }

    void LateUpdate() {
		_camera.nearClipPlane = transform.localScale.x;
		_camera.farClipPlane = transform.localScale.y;
		_camera.fieldOfView = transform.localScale.z;
	}

}
