using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// Runs coroutines that must outlive the object that starts them (a closing popup, a slot
    /// that is pooled). Made on first use and kept across scenes.
    /// </summary>
    public class CoroutineManager : MonoBehaviour
    {
        private static CoroutineManager _instance;

        public static CoroutineManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("CoroutineManager").AddComponent<CoroutineManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }
}
