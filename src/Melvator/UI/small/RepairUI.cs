/*
 * Repair popup for a broken farm building: shows the repair price in game money (Show) or the
 * materials it needs (ShowJewel), the repair time and a message. OK runs Callback, which the
 * building sets after opening the popup, and closes; the info button runs the info delegate.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Util;

namespace Melvator.UI.small
{
    public class RepairUI : UIBase
    {
        public UILabel LabelMessage;
        public UILabel LabelTime;
        public UILabel LabelPrice;
        public GameObject PriceContainer;
        public GameObject MaterialContainer;
        public List<UISprite> MaterialIcons;
        public List<UILabel> MaterialCounts;
        public GameObject BtnInfo;

        /// <summary>
        /// Run by OnOk; set by the caller after Show or ShowJewel.
        /// </summary>
        public EventDelegate Callback;

        private EventDelegate infoDelegate;

        public void Show(int price, int buildTime, string message, bool showInfo, EventDelegate infoDelegate)
        {
            SetCommon(buildTime, message, showInfo, infoDelegate);
            PriceContainer.SetActive(true);
            MaterialContainer.SetActive(false);
            LabelPrice.text = price.ToString();
        }

        public void ShowJewel(List<CountData> materials, int buildTime, string message, bool showInfo, EventDelegate infoDelegate)
        {
            SetCommon(buildTime, message, showInfo, infoDelegate);
            PriceContainer.SetActive(false);
            MaterialContainer.SetActive(true);
            for (int i = 0; i < MaterialIcons.Count; i++)
            {
                bool isUsed = i < materials.Count;
                MaterialIcons[i].gameObject.SetActive(isUsed);
                if (!isUsed)
                    continue;
                UIHelper.SetItemIcon(MaterialIcons[i], materials[i].DataId);
                // 가진 수 / 필요한 수
                MaterialCounts[i].text = string.Format("{0}/{1}", Farm.User.Instance.GetItemCount(materials[i].DataId), materials[i].Count);
            }
        }

        private void SetCommon(int buildTime, string message, bool showInfo, EventDelegate infoDelegate)
        {
            this.infoDelegate = infoDelegate;
            LabelMessage.text = message;
            LabelTime.text = Timer.ToString(buildTime);
            BtnInfo.SetActive(showInfo);
        }

        public void OnOk()
        {
            UIManager.Instance.Close(this);
            if (Callback != null)
                Callback.Execute();
        }

        public void OnInfo()
        {
            if (infoDelegate != null)
                infoDelegate.Execute();
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
