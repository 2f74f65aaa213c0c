/*
 * Shows the result of a creature's work, namely its experience gain, its energy cost and one
 * reward, and pays the reward out when closed. Init stores the reward and the earned level and
 * fills the labels. OnClose later reads the same stored reward to credit the user, so Init must
 * run before OnClose.
 */
using Melvator;
using Melvator.Action;
using Melvator.Animation;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using UnityEngine;

namespace Melvator.UI.Medium
{
    public class MelvatorWorkResultUI : UIBase
    {
        public UISprite MelvatorSprite;
        public UISprite Item;

        public UILabel LabelItemCount;
        public UILabel LabelExp;
        public UILabel LabelGameMoney;
        public UILabel LabelCash;
        public UILabel LabelMelvatorPoint;
        public UISprite IconMelvatorPoint;

        public UILabel Exp;
        public UILabel Energy;

        private bool isClosed;
        /// <summary>
        /// Passed on to the experience event when an Exp reward is paid.
        /// </summary>
        private int earnedLevel;
        private DataInfo reward;

        public void Init(string melvatorDataId, int exp, int energy, int earnedLevel, DataInfo reward)
        {
            this.earnedLevel = earnedLevel;
            this.reward = reward;

            UIHelper.SetFacilityIcon(MelvatorSprite, melvatorDataId, 1.3f);

            // Exp is shown as a gain and energy as a cost, e.g. 15 and 4 appear as "+15" and "-4".
            Exp.text = string.Format("+{0}", exp);
            Energy.text = string.Format("-{0}", energy);

            CurrencyData currency = null;

            // The currency table is looked up only when the reward has a data id. Otherwise
            // currency stays null, which hides both currency labels.
            if (!string.IsNullOrEmpty(reward.DataId))
            {
                ConstData.Instance.Currency.TryGetValue(reward.DataId, out currency);
            }

            LabelItemCount.gameObject.SetActive(reward.ObjectType == ObjectType.Item);
            LabelExp.gameObject.SetActive(reward.ObjectType == ObjectType.Exp);
            // These two labels are chosen by the looked-up currency type rather than by
            // ObjectType.
            LabelGameMoney.gameObject.SetActive(currency != null && currency.Type == CurrencyType.GameMoney);
            LabelCash.gameObject.SetActive(reward.ObjectType == ObjectType.Cash);
            LabelMelvatorPoint.gameObject.SetActive(currency != null && currency.Type == CurrencyType.MelvatorPoint);

            switch (reward.ObjectType)
            {
                case ObjectType.Item:
                    UIHelper.SetItemIcon(Item, reward.DataId);
                    LabelItemCount.text = string.Format("x {0}", reward.Count);
                    break;
                case ObjectType.Exp:
                    LabelExp.text = string.Format("x {0}", reward.Count);
                    break;
                case ObjectType.Cash:
                    LabelCash.text = string.Format("x {0}", reward.Count);
                    break;
                case ObjectType.Currency:
                    // A currency id missing from the table shows no amount label.
                    if (currency != null)
                    {
                        if(currency.Type == CurrencyType.MelvatorPoint)
                        {
                            LabelMelvatorPoint.text = string.Format("x {0}", reward.Count);
                            UIHelper.SetItemIcon(IconMelvatorPoint, reward.DataId, 0.8f);
                        }
                        else if (currency.Type == CurrencyType.GameMoney)
                        {
                            LabelGameMoney.text = string.Format("x {0}", reward.Count);
                        }
                    }
                    break;
            }
        }

        public void OnClose()
        {
            // The flag stops a second close from paying the reward twice.
            if (isClosed)
                return;
            isClosed = true;

            // 보상 지급
            switch (reward.ObjectType)
            {
                case ObjectType.Exp:
                    User.Instance.EventEarnExp(gameObject, reward.Count, earnedLevel);
                    break;
                case ObjectType.Cash:
                    // Cash is credited through the currency event with a fixed currency id rather
                    // than the reward's own id.
                    User.Instance.EventEarnCurrency(gameObject, "10200000", reward.Count);
                    break;
                case ObjectType.Currency:
                    User.Instance.EventEarnCurrency(gameObject, reward.DataId, reward.Count);
                    break;
                case ObjectType.Item:
                    User.Instance.EventEarnItem(gameObject, reward.DataId, reward.Count);
                    break;
            }

            // The screen closes after the reward event is raised, for every reward type, including
            // types with no payout case.
            UIManager.Instance.Close(this);
        }
    }
}
