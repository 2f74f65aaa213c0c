// Stand-in for the NativeToolkit plug-in's photo picker: the phone's gallery holds one blank picture,
// which a pick hands to OnImagePicked in the next frame, as the gallery would once the player chose it.
using System;
using System.Collections;
using UnityEngine;

public class NativeToolkit : MonoBehaviour
{
    public static event Action<Texture2D, string> OnImagePicked;

    public static void PickImage()
    {
        var go = new GameObject("NativeToolkit");
        go.AddComponent<NativeToolkit>().StartCoroutine(Pick(go));
    }

    static IEnumerator Pick(GameObject go)
    {
        yield return null;
        Destroy(go);
        if (OnImagePicked != null)
        {
            OnImagePicked(new Texture2D(320, 240), "Gallery/blank.png");
        }
    }
}
