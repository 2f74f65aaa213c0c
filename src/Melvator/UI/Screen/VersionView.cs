/*
 * Puts a single version label under the UI root. The label is built from the prefab and kept in a
 * static field, so every later Create call returns that same object.
 */
using Melvator.Util;

using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// 화면 구석에 앱 버전("V 1.16.3")을 띄워 둔다. 한 번 만들면 계속 남는다.
    /// </summary>
    public class VersionView : MonoBehaviour
    {
        private const string PrefabPath = "UI/Prefab/UI/VersionView.prefab";

        private static VersionView instance;

        public UILabel Label;

        public static VersionView Create()
        {
            if (null != instance)
            {
                return instance;
            }

            UIRoot root = StaticObjects.UIRoot;
            GameObject prefab = AssetLoader.Instance.Load<GameObject>(PrefabPath);
            // If the root or the prefab is missing, this returns null without caching anything, so
            // a later call tries again.
            if (null == root || null == prefab)
            {
                return null;
            }

            instance = NGUITools.AddChild(root.gameObject, prefab).GetComponent<VersionView>();
            instance.Label.text = string.Format("V {0}", Version.StringVersion());
            return instance;
        }
    }
}
