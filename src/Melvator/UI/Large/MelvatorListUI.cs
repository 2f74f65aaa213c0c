/*
 * Lists the player's creatures, one MelvatorListSlot each, followed by a row showing how many more
 * can be bought. Show collects the creatures that have a facility record and fills the scroll
 * list. The header shows how many creatures are installed against the limit a farm may hold and
 * the farm's DP, both refreshed by the slots after a store or install.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI.Slot;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class MelvatorListUI : UIBase
    {
        public ScrollList List;
        public UILabel LabelMelvatorCount;
        public UILabel LabelDP;

        /// <summary>
        /// Object ids of the listed creatures; the row after the last one is the empty slot.
        /// </summary>
        private List<string> objectIds = new List<string>();

        public void Show()
        {
            objectIds.Clear();
            if (User.Instance.Qltons != null)
            {
                foreach (var pair in User.Instance.Qltons)
                {
                    if (pair.Value != null && User.Instance.Facility.ContainsKey(pair.Key))
                    {
                        objectIds.Add(pair.Key);
                    }
                }
            }

            List.Init(objectIds.Count + 1, SetSlot);
            ShowMelvatorRemainCount();
            ShowDP();
        }

        private void SetSlot(ScrollListItem item, int index)
        {
            MelvatorListSlot slot = item as MelvatorListSlot;
            if (slot == null)
            {
                return;
            }

            if (index < objectIds.Count)
            {
                slot.SetSlot(this, objectIds[index]);
            }
            else
            {
                slot.SetSlotEmpty(this);
            }
        }

        public void FocusSlot(string objectId)
        {
            List.MoveToIndex(objectIds.IndexOf(objectId));
        }

        /// <summary>
        /// Installed creatures against MelvatorMaxCount, the limit FacilityLandAction applies.
        /// </summary>
        public void ShowMelvatorRemainCount()
        {
            int installed = 0;
            FacilityData data;
            foreach (var pair in User.Instance.Facility)
            {
                if (!pair.Value.IsStored && ConstData.Instance.Facility.TryGetValue(pair.Value.DataId, out data) && data.Type == FacilityType.Melvator)
                {
                    installed++;
                }
            }

            int maxCount = SettingData.GetSettingValueAsInteger("MelvatorMaxCount", 10);
            LabelMelvatorCount.text = string.Format("{0}/{1}", installed, maxCount);
        }

        public void ShowDP()
        {
            int totalDP;
            int usedDP;
            User.Instance.GetDP(out totalDP, out usedDP);
            LabelDP.text = string.Format("{0}/{1}", usedDP, totalDP);
        }

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
