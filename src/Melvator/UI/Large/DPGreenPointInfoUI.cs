/*
 * Popup comparing a decoration that adds green points with a facility that uses them, alongside
 * the farm's total, used and remaining points. DecoId and FacilityId must be set before Start.
 * Start looks both up in the facility table and closes the popup when either is missing or has
 * zero green points. OnMove and OnMoveBuy open the shop selling the decoration or the facility,
 * then close all popups. Both do nothing while the user is visiting, and their buttons are hidden
 * in that case.
 */
using UnityEngine;

using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 그린 포인트(DP) 정보 팝업.
    /// </summary>
    public class DPGreenPointInfoUI : UIBase
    {
        public GameObject   BtnMoveLeft;
        public GameObject   BtnMoveRight;

        public UISprite     IconDeco;
        public UILabel      LabelDecoDP1;
        public UILabel      LabelDecoName;
        public UILabel      LabelDecoDesc;

        public UISprite     IconFacility;
        public UILabel      LabelFacilityDP1;
        public UILabel      LabelFacilityName;
        public UILabel      LabelFacilityDesc;

        public UILabel      LabelTotalDP1;
        public UILabel      LabelUsingDP1;
        public UILabel      LabelRemainDP1;

        /// <summary>
        /// Read once in Start and again by the move handlers, so both ids must be assigned before
        /// the popup starts.
        /// </summary>
        public string       DecoId;
        public string       FacilityId;

        /// <summary>
        /// 팝업을 닫는다.
        /// </summary>
        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        private void Start()
        {
            FacilityData decoData;
            FacilityData facilityData;

            // Either lookup failing, or either green point value being zero, closes the popup
            // before any label is written.
            if (!ConstData.Instance.Facility.TryGetValue(this.DecoId, out decoData)
                || !ConstData.Instance.Facility.TryGetValue(this.FacilityId, out facilityData)
                || decoData.GreenPoint == 0
                || facilityData.GreenPoint == 0)
            {
                this.Close();
                return;
            }

            // Both move buttons are optional, and they are hidden while visiting because the
            // handlers ignore clicks then.
            if (this.BtnMoveLeft != null)
            {
                this.BtnMoveLeft.SetActive(!User.Instance.IsVisiting);
            }

            if (this.BtnMoveRight != null)
            {
                this.BtnMoveRight.SetActive(!User.Instance.IsVisiting);
            }

            // 장식 정보.
            UIHelper.SetDecoIcon(this.IconDeco, this.DecoId, 0.8f, false, false);
            // Absolute values are shown, and the direction comes from the separate Incr and Decr
            // texts, so the sign stored in GreenPoint does not matter here.
            int decoPoint = Mathf.Abs(decoData.GreenPoint);
            this.LabelDecoDP1.text = decoPoint.ToString();
            this.LabelDecoName.text = L.Facility(this.DecoId);
            this.LabelDecoDesc.text = L.Format("Text.DP1.Incr", decoPoint);

            // 시설 정보.
            UIHelper.SetFacilityIcon(this.IconFacility, this.FacilityId, 0.8f);
            int facilityPoint = Mathf.Abs(facilityData.GreenPoint);
            this.LabelFacilityDP1.text = facilityPoint.ToString();
            this.LabelFacilityName.text = L.Facility(this.FacilityId);
            this.LabelFacilityDesc.text = L.Format("Text.DP1.Decr", facilityPoint);

            // 전체, 사용, 남은 포인트.
            int totalDP;
            int usedDP;
            User.Instance.GetDP(out totalDP, out usedDP);

            this.LabelTotalDP1.text = totalDP.ToString();
            this.LabelUsingDP1.text = usedDP.ToString();

            // Negative when more points are used than owned. Example: 20 total and 25 used gives
            // -5, passed with the second colour string.
            int remainDP = totalDP - usedDP;
            string color = (remainDP >= 0) ? "008506FF" : "E20000FF";
            this.LabelRemainDP1.text = L.Format("DP1.Remain", color, remainDP);
        }

        /// <summary>
        /// 장식 상점으로 이동.
        /// </summary>
        public void OnMove()
        {
            if (User.Instance.IsVisiting)
            {
                return;
            }

            // Takes the first sales entry for the decoration; with none found, only the popups are
            // closed.
            SalesInformationData sales = ConstData.Instance.SalesInformation.Find(x => {
                return x.ObjectId == this.DecoId;
            });

            if (sales != null)
            {
                FarmUI.Instance.bottom.ShowShop(sales.ShopType);
            }

            // Runs whether or not a shop was opened.
            UIManager.Instance.CloseAll();
        }

        /// <summary>
        /// 시설 상점으로 이동.
        /// </summary>
        public void OnMoveBuy()
        {
            if (User.Instance.IsVisiting)
            {
                return;
            }

            SalesInformationData sales = ConstData.Instance.SalesInformation.Find(x => {
                return x.ObjectId == this.FacilityId;
            });

            if (sales != null)
            {
                FarmUI.Instance.bottom.ShowShop(sales.ShopType);
            }

            UIManager.Instance.CloseAll();
        }
    }
}
