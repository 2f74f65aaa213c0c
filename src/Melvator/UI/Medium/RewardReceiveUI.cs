/*
 * Shows a list of rewards with a title and a message, and pays them out as earn events when
 * closed. Show fills one row per reward from RewardTemplate under RewardGrid.
 */
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Medium
{
    public class RewardReceiveUI : UIBase
    {
        public UILabel LabelTitle;
        public UILabel LabelText;
        public UIGrid RewardGrid;
        /// <summary>
        /// One reward row: its UISprite shows the icon and its UILabel the count.
        /// </summary>
        public GameObject RewardTemplate;

        private List<DataInfo> rewards = new List<DataInfo>();
        private int earnedLevel;
        private bool isClosed;

        public void Show(List<DataInfo> rewards, string titleKey, string textKey)
        {
            this.rewards = rewards ?? new List<DataInfo>();
            isClosed = false;

            LabelTitle.text = L.Get(titleKey);
            LabelText.text = L.Get(textKey);

            RewardTemplate.SetActive(false);
            foreach (DataInfo reward in this.rewards)
            {
                GameObject row = NGUITools.AddChild(RewardGrid.gameObject, RewardTemplate);
                row.SetActive(true);
                string dataId = reward.ObjectType == ObjectType.Cash ? Define.CashItem : reward.DataId;
                if (reward.ObjectType == ObjectType.Facility)
                    UIHelper.SetFacilityIcon(row.GetComponentInChildren<UISprite>(), dataId);
                else
                    UIHelper.SetItemIcon(row.GetComponentInChildren<UISprite>(), dataId);
                row.GetComponentInChildren<UILabel>().text = string.Format("x {0}", reward.Count);
            }
            RewardGrid.Reposition();
        }

        /// <summary>
        /// The level reached through an Exp reward, passed on to the experience event on close.
        /// </summary>
        public void SetEarnedLevel(int earnedLevel)
        {
            this.earnedLevel = earnedLevel;
        }

        public void ShowPollenEffect()
        {
            PollenEffect.Create(gameObject);
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (isClosed)
                return;
            isClosed = true;

            // 보상 지급
            foreach (DataInfo reward in rewards)
            {
                switch (reward.ObjectType)
                {
                    case ObjectType.Exp:
                        User.Instance.EventEarnExp(gameObject, reward.Count, earnedLevel);
                        break;
                    case ObjectType.Cash:
                        User.Instance.EventEarnCurrency(gameObject, Define.CashItem, reward.Count);
                        break;
                    case ObjectType.Currency:
                        User.Instance.EventEarnCurrency(gameObject, reward.DataId, reward.Count);
                        break;
                    case ObjectType.Item:
                        User.Instance.EventEarnItem(gameObject, reward.DataId, reward.Count);
                        break;
                }
            }

            UIManager.Instance.Close(this);
        }
    }
}
