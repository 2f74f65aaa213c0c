// Stand-in for NGUI's UICamera: delivers touch events to UI objects as messages; the player sends its clicks through Notify.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// The object last pressed or clicked.
    public static GameObject selectedObject;
    /// The camera that handles the current event.
    public static Camera currentCamera;

    void Awake()
    {
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }

    /// Sends the event message (such as "OnClick") to every component of an active object.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
