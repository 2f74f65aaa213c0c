/*
 * Holds the icon, name, count and complete-mark references for one order item.
 */
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class BoardQuestProduct : MonoBehaviour
    {
        public UISprite icon;
        public UILabel labelName;
        public UILabel labelCount;

        public GameObject IconComplete;
    }
}
