/*
 * Generic scene singleton. Awake registers the instance, and Instance falls back to
 * FindObjectOfType, returning null when no T exists in the scene.
 */
using UnityEngine;

namespace Melvator.UnityUtils
{
    public class MonoSingleton<T> : MonoBehaviour where T:MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        return null;
                    }
                }
                return _instance;
            }
        }

        //我们建议使用 Awake 而不是构造函数来做初始化
        void Awake()
        {
            _instance = this as T;
        }
    }
}
