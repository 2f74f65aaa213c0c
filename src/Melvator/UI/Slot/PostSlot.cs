using UnityEngine;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// One possible gift box reward in PostUI: its icon, its name with count, and a separator line
    /// under every row but the last.
    /// </summary>
    public class PostSlot : MonoBehaviour
    {
        public UISprite IconDeco;
        public UILabel LabelDetail;
        public GameObject Line;
    }
}
