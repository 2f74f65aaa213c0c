/*
 * Shows the player's result from the previous harvest event, with points, group and world rank and
 * submitted item count, or a not-participated label when there is no last result.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class HarvestLastResult : MonoBehaviour
    {
        public GameObject ResultImage;
        public UILabel LabelNoParticipated;
        public GameObject Container;
        public UILabel LabelEP;
        public UILabel LabelGroupRank;
        public UILabel LabelWorldRank;
        public UILabel LabelFood;

        public void Init()
        {

        }

        public void LoadData()
        {
            var info = User.Instance.HarvestLastInfo;
            LabelNoParticipated.gameObject.SetActive(info == null);
            Container.SetActive(info != null);
            if (User.Instance.CurrentHarvest != null)
            {
                // Shows the banner of the event before the current one; for current event number
                // 5, the key is built from "4".
                Melvator.Util.Profile.SetImageByMapping(this, ResultImage, KeyCombineHelper.GetKeyHarvestBannerMain((User.Instance.CurrentHarvest.EventNumber - 1).ToString()), null);
            }
            if (info != null)
            {
                LabelEP.text = StringHelper.Numbering(info.EP);
                // Group rank passes -1 as the percent, while world rank passes its real percent.
                LabelGroupRank.text = HarvestInfoUI.SetRankLabel(info.GroupRankShowType, info.RankGroup, -1);
                LabelWorldRank.text = HarvestInfoUI.SetRankLabel(info.WorldRankShowType, info.RankWorld, info.WorldRankPercent);
                LabelFood.text = L.Format("Event.Submit.Count", StringHelper.Numbering(info.SubmitItemCount));
            }
        }
    }
}
