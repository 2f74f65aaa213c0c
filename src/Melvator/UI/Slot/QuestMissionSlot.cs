/*
 * One mission row of QuestUI: the icon of the item or facility the mission is about, the progress
 * as "done/needed" and a check mark once the needed count is reached.
 */
using UnityEngine;
using Melvator.Data;

namespace Melvator.UI.Slot
{
    public class QuestMissionSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelCount;
        public GameObject Complete;

        public void Clear()
        {
            Icon.spriteName = string.Empty;
            LabelCount.text = string.Empty;
            Complete.SetActive(false);
        }

        public void SetData(QuestMissionData mission, int count)
        {
            if (!string.IsNullOrEmpty(mission.ParamId))
            {
                if (ConstData.Instance.Facility.ContainsKey(mission.ParamId))
                    UIHelper.SetFacilityIcon(Icon, mission.ParamId, 0.6f);
                else
                    UIHelper.SetItemIcon(Icon, mission.ParamId, 0.6f);
            }

            LabelCount.text = string.Format("{0}/{1}", Mathf.Min(count, mission.Count), mission.Count);
            Complete.SetActive(count >= mission.Count);
        }
    }
}
