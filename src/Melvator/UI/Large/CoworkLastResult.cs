/*
 * Fills the panel for the previous cooperative event from the user's last-event info. When there
 * is no info, only the not-participated label shows. Otherwise it loads that event's banner image
 * and writes the EP total and the rank text, which the given CoworkInfoUI formats.
 */
using UnityEngine;

using Melvator;
using Melvator.Util;
using Melvator.Struct;
using Melvator.Farm;

namespace Melvator.UI.Large
{
    public class CoworkLastResult : MonoBehaviour
    {
        public GameObject   ResultImage;
        public UILabel      LabelNoParticipated;
        public GameObject   Container;
        public UILabel      LabelTotalEPRate;
        public UILabel      LabelEP;
        public UILabel      LabelRank;
        public UILabel      LabelSubmitCount;

        /// <summary>
        /// UI에서 받아온 데이터를 UI에 세팅.
        /// </summary>
        /// <param name="ui"></param>
        public void LoadData(CoworkInfoUI ui)
        {
            CoworkInfo info = User.Instance.EventCoworkLastInfo;

            // Exactly one of the label and the container is visible, depending on whether
            // last-event info exists.
            this.LabelNoParticipated.gameObject.SetActive(info == null);
            this.Container.SetActive(info != null);

            if (info == null)
            {
                return;
            }

            Profile.SetImageByMapping(this, this.ResultImage, KeyCombineHelper.GetKeyCoworkBannerMain(info.EventNumber.ToString()), null);

            this.LabelEP.text = StringHelper.Numbering(info.EP);
            // How the rank is written depends on RankShowType, and the formatting is left to
            // CoworkInfoUI.
            this.LabelRank.text = ui.SetRankLabel(info.RankShowType, info.Rank, info.RankPercent);
        }
    }
}
