/*
 * One mission row (QuestUI, EventNewbieSlot): the icon of the item or facility the mission is
 * about, the progress bar and "done/needed" count, and a check mark once the needed count is
 * reached. A previous mission (isPrev) is shown as done.
 */
using UnityEngine;
using Melvator.Data;

namespace Melvator.UI.Slot
{
    public class QuestMissionSlot : MonoBehaviour
    {
        public UISprite icon;
        public UIProgressBar progressBar;
        public UILabel LabelCount;
        public GameObject Complete;

        /// <summary>
        /// Scale of the mission icon; set before SetData.
        /// </summary>
        public float IconScale = 0.6f;

        public void Clear()
        {
            icon.spriteName = string.Empty;
            progressBar.value = 0f;
            LabelCount.text = string.Empty;
            Complete.SetActive(false);
        }

        public void SetData(QuestMissionData mission, int count, bool isPrev = false)
        {
            if (isPrev)
                count = mission.Count;

            if (!string.IsNullOrEmpty(mission.ParamId))
            {
                if (ConstData.Instance.Facility.ContainsKey(mission.ParamId))
                    UIHelper.SetFacilityIcon(icon, mission.ParamId, IconScale);
                else
                    UIHelper.SetItemIcon(icon, mission.ParamId, IconScale);
            }

            int done = Mathf.Min(count, mission.Count);
            progressBar.value = mission.Count > 0 ? (float)done / mission.Count : 1f;
            LabelCount.text = string.Format("{0}/{1}", done, mission.Count);
            Complete.SetActive(count >= mission.Count);
        }
    }
}
