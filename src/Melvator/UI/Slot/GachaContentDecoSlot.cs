/*
 * Draws one deco in a gacha's content list and reports taps to its GachaContentSlot by the index
 * given at SetInfo.
 */
using System.Collections.Generic;
using Melvator.Data;
using UnityEngine;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 가챠 상세의 장식 한 칸: 아이콘, 가지고 있는지 표시, 희귀도 별. 누르면 상세에 그 장식을 보여 준다.
    /// </summary>
    public class GachaContentDecoSlot : MonoBehaviour
    {
        public UISprite Icon;
        public GameObject OwnIcon;
        public List<GameObject> Star = new List<GameObject>();

        private GachaContentSlot content;
        private int index;

        public void SetInfo(GachaContentSlot content, int index, GachaItemData data, bool isOwn, int rarity)
        {
            this.content = content;
            this.index = index;
            if (Icon != null)
            {
                UIHelper.SetDecoIcon(Icon, data.DataId);
            }
            if (OwnIcon != null)
            {
                OwnIcon.SetActive(isOwn);
            }
            // Stars at positions below rarity are shown and the rest are hidden; e.g. rarity 3
            // with 5 stars shows the first three. A rarity above the star count shows them all.
            for (int i = 0; i < Star.Count; ++i)
            {
                Star[i].SetActive(i < rarity);
            }
        }

        public void OnClick()
        {
            if (content != null)
            {
                content.OnClickSlot(index);
            }
        }
    }
}
