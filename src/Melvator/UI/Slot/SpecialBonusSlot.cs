using UnityEngine;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// One bonus reward icon in SpecialBonusUI.
    /// </summary>
    public class SpecialBonusSlot : MonoBehaviour
    {
        public UISprite iconItem;
    }
}
