/*
 * Shows a tooltip in one of two forms. ShowItem and ShowText display a title and description.
 * ShowMaterials instead lists material icons with owned/required counts. Each path switches the
 * description label and the material group so only one of them is visible, then base.Show places
 * the tooltip over obj.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 눌린 UI 위에 뜨는 설명. 아이템 이름과 설명, 글, 또는 생산에 드는 재료와 가진 수를 보인다.
    /// </summary>
    public class FloatingTooltip : FloatingUIBase
    {
        public UILabel labelTitle;
        public UILabel labelDesc;
        public GameObject materialGroup;
        public List<UISprite> materialIcons;
        public List<UILabel> materialCounts;

        private static readonly Color EnoughColor = Color.white;
        private static readonly Color LackColor = Color.red;

        public void ShowItem(GameObject obj, string itemId)
        {
            ShowText(obj, L.Item(itemId), L.Get(string.Format("Item.{0}.DESC", itemId)));
        }

        public void ShowText(GameObject obj, string title, string desc)
        {
            labelTitle.text = title;
            labelDesc.text = desc;
            labelDesc.gameObject.SetActive(true);
            materialGroup.SetActive(false);
            base.Show(obj);
        }

        /// <summary>
        /// objectId 의 시설에서 itemId 를 만드는 데 드는 재료. 모자라는 재료는 붉게 보인다.
        /// </summary>
        public void ShowMaterials(GameObject obj, string itemId, string objectId)
        {
            ItemData data;
            // Items without data or without materials fall back to the plain name-and-description
            // view.
            if (!ConstData.Instance.Item.TryGetValue(itemId, out data) || data.Materials == null || data.Materials.Count == 0) {
                ShowItem(obj, itemId);
                return;
            }

            labelTitle.text = L.Item(itemId);
            labelDesc.gameObject.SetActive(false);
            materialGroup.SetActive(true);
            // The loop runs over the icon slots: slots past the material count are hidden, and
            // materialCounts must have at least as many labels as materialIcons.
            for (int i = 0; i < materialIcons.Count; i++) {
                bool used = i < data.Materials.Count;
                materialIcons[i].gameObject.SetActive(used);
                materialCounts[i].gameObject.SetActive(used);
                if (!used)
                    continue;

                CountData material = data.Materials[i];
                int owned = User.Instance.GetItemCount(material.DataId);
                UIHelper.SetItemIcon(materialIcons[i], material.DataId);
                materialCounts[i].text = string.Format("{0}/{1}", owned, material.Count);
                // Owning 3 of a required 5 shows "3/5" in red; owning 5 or more shows it in white.
                materialCounts[i].color = owned >= material.Count ? EnoughColor : LackColor;
            }
            base.Show(obj);
        }
    }
}
