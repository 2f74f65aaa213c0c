/*
 * Gives lazy access to one shared plugin component. The getter reuses one found in the scene, or
 * else creates a new GameObject carrying it and keeps it across scene loads.
 */
using UnityEngine;

public class AppleIAPPlugin : MonoBehaviour
{
    public static int ERROR_USER_CANCELLED = -1005;
    #region --- Instance

    private static AppleIAPPlugin _instance = null;

    public static AppleIAPPlugin Instance
    {
        get
        {
            // Unity's bool test also treats a destroyed instance as missing.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof (AppleIAPPlugin)) as AppleIAPPlugin;
                if (!_instance)
                {
                    var obj = new GameObject();
                    obj.name = "IabPlugin";
                    _instance = obj.AddComponent(typeof (AppleIAPPlugin)) as AppleIAPPlugin;
                    DontDestroyOnLoad(_instance);
                }
            }

            return _instance;
        }
    }

    #endregion
}
