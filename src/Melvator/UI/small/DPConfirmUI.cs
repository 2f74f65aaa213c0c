using UnityEngine;
using Melvator.Data;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.Util;

namespace Melvator.UI.small
{
    /// <summary>
    /// DP not enough warning UI.
    /// </summary>
    public class DPConfirmUI : UIBase
    {
        /// <summary>
        /// The icon facility.
        /// </summary>
        public UISprite IconFacility;
        
        /// <summary>
        /// The name of the label facility.
        /// </summary>
        public UILabel LabelNameFacility;
        
        /// <summary>
        /// The icon melvator.
        /// </summary>
        public UISprite IconMelvator;
        
        /// <summary>
        /// The name of the label melvator.
        /// </summary>
        public UILabel LabelNameMelvator;
        
        /// <summary>
        /// The icon dp.
        /// </summary>
        public GameObject IconDP;
        
        /// <summary>
        /// The label DPL ack.
        /// </summary>
        public UILabel LabelDPLack;
        
        /// <summary>
        /// The label DPD one.
        /// </summary>
        public GameObject LabelDPDone;
        
        /// <summary>
        /// The type of the shop.
        /// </summary>
        private ShopType shopType;
        
        /// <summary>
        /// Raises the close event.
        /// </summary>
        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        /// <summary>
        /// Init the specified dataId.
        /// </summary>
        /// <param name="dataId">Data identifier.</param>
        public void Init(string dataId)
        {
            FacilityData facilityData;
            if (!ConstData.Instance.Facility.TryGetValue(dataId, out facilityData))
            {
                this.OnClose();
                return;
            }

            this.shopType = ShopType.UseDeco;   // 基本使用済みデコタブに飛ばす.
            
            if (facilityData.Type == FacilityType.Melvator)
            {
                IconMelvator.gameObject.SetActive(true);
                UIHelper.SetFacilityIcon(IconMelvator, dataId, 0.666f);
                LabelNameMelvator.text = L.Facility(dataId);
            }
            else if (facilityData.Type == FacilityType.Factory)
            {
                IconFacility.gameObject.SetActive(true);
                UIHelper.SetFacilityIcon(IconFacility, dataId, 1f);
                LabelNameFacility.text = L.Facility(dataId);
            }

            StaticObjects instance = StaticObjects.Instance;

            IconDP.SetActive(facilityData.GreenPoint < 0);
            if(facilityData.GreenPoint < 0)
            {
                int dpValue = -facilityData.GreenPoint;
                int UsingDP = instance.UsingDP;
                int TotalDP = instance.TotalDP;
                if ((TotalDP - UsingDP) < dpValue)
                {
                    // DP不足の場合.
                    LabelDPDone.SetActive(false);
                    LabelDPLack.gameObject.SetActive(true);
                    LabelDPLack.text = ((dpValue - (TotalDP - UsingDP))).ToString();
                    this.shopType = ShopType.Deco;  // デコタブに飛ばす.
                }
                else
                {
                    // DP十分.
                    LabelDPDone.SetActive(true);
                    LabelDPLack.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Raises the shop event.
        /// </summary>
        public void OnShop()
        {
            FarmUI.Instance.bottom.ShowShop(this.shopType);
            UIManager.Instance.CloseAll();
        }
    }
}
