/*
 * Extends the cash shop screen with a cash shop event panel. After the base shop is drawn, it
 * shows or hides the event widget and fills in the ticket count, the required count, the
 * description and the remaining time. The reward button is enabled only when CheckCurrency passes
 * for currency 10800000 at the required count. Purchases that earn bonus tickets show a reward
 * popup and redraw the shop in place of the base success handling. RequestBonusReward runs a
 * server action whose success also redraws the shop, so labels and button state follow the new
 * balance.
 */
using UnityEngine;
using System.Collections;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.UI.Screen;
using Melvator.UI.Medium;
using Melvator.Action;
using Melvator.GameAction.Event;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.Data;
using Melvator.IAP;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
    public class CashShopEventUI : CashShopUI
    {
        /// <summary>
        /// Outline colors for the reward label: the first when the reward can be claimed, the
        /// second when it cannot. Components are 0–255 values scaled to Unity's 0–1 range.
        /// </summary>
        private static readonly Color RewardBtnLabelEnabledOutlineColor = new Color(187f / 255f, 92f / 255f, 0f / 255f);
        private static readonly Color RewardBtnLabelDisabledOutlineColor = new Color(231f / 255f, 181f / 255f, 133f / 255f);

        public GameObject CashShopEventWidget;
        public UILabel LabelEventDesc;
        public UILabel LabelBonusTicketCount;
        public UILabel LabelCashShopEventTime;
        public UILabel LabelBonusTicketRequireCount;
        public UIButton BtnBonusTicketReward;
        public GameObject EffectRewardBtn;
        public UIButton BtnInfo;
        public UILabel LabelReward;

        /// <summary>
        /// Currency amount needed to claim the event reward, read once in Awake and used both for
        /// the label text and the CheckCurrency test.
        /// </summary>
        private int CashShopEventRequireCount;

        protected void Awake()
        {
            CashShopEventRequireCount = SettingData.GetSettingValueAsInteger("CashShopEventRequireCount", 0);
            // The info button stays disabled until OnShowTweenScaleFinished enables it.
            BtnInfo.isEnabled = false;
        }

        protected override void OnPurchaseSuccess(ResponseBase successResponse, CashShopSlot slot)
        {
            // When the purchase earned event tickets, the popup replaces base handling entirely,
            // and ShowCashShop is called here to refresh the labels and the reward button.
            if (successResponse.EventEarnedCashShopBonusTicket > 0)
            {
                PurchaseUIUtils.ShowRewardReceiveUI(new DataInfo()
                {
                    ObjectType = Types.ObjectType.Currency,
                    DataId = "10800000",
                    Count = successResponse.EventEarnedCashShopBonusTicket,
                }, "Event.CashShop.Bonus.Title", "Event.CashShop.Bonus.Text");

                ShowCashShop();
            }
            else
            {
                base.OnPurchaseSuccess(successResponse, slot);
            }
        }

        protected override void ShowCashShop()
        {
            base.ShowCashShop();

            if (CashShopEventWidget != null)
            {
                var isOpenEvent = User.Instance.EventState.IsOpenEvent(Types.EventType.CashShop);
                CashShopEventWidget.SetActive(isOpenEvent);

                if (isOpenEvent)
                {
                    if (LabelBonusTicketCount != null)
                    {
                        LabelBonusTicketCount.text = User.Instance.Info.CashShopBonusTicket.ToString();
                    }

                    if (LabelBonusTicketRequireCount != null)
                    {
                        LabelBonusTicketRequireCount.text = string.Format(L.Get("Event.CashShop.BonusTicket.RequireCount"), CashShopEventRequireCount);
                    }

                    if (LabelEventDesc != null)
                    {
                        LabelEventDesc.text = string.Format(L.Get("Event.CashShop.Desc"), L.Item(SettingData.GetSettingValue("CashShopEventRewardId")));
                    }
                    
                    var status = User.Instance.EventState.GetOpenEvent(Types.EventType.CashShop);
                    if (LabelCashShopEventTime != null)
                    {
                        // Remaining time in Timer.GetTimestamp units: with EndAt 5000 and a
                        // current timestamp of 4400, Timer.ToString receives 600.
                        LabelCashShopEventTime.text = Timer.ToString(status.EndAt - Timer.GetTimestamp());
                    }

                    // One CheckCurrency result drives the button's enabled state, its effect
                    // object and the label outline, so the three always agree.
                    var remainState = User.Instance.CheckCurrency("10800000", CashShopEventRequireCount);
                    if (BtnBonusTicketReward != null)
                    {
                        BtnBonusTicketReward.isEnabled = remainState;
                    }
                    if (EffectRewardBtn != null)
                    {
                        EffectRewardBtn.SetActive(remainState);
                    }

                    if (LabelReward != null)
                    {
                        LabelReward.effectColor = remainState ? RewardBtnLabelEnabledOutlineColor : RewardBtnLabelDisabledOutlineColor;
                    }
                }
            }
        }
        protected override void InitSlotEvent(CashShopSlot slot, CashShopData item, int index)
        {
            base.InitSlotEvent(slot, item, index);

            // Both the event panel and its label must be assigned on the slot before the item's
            // bonus ticket count is written.
            if (slot.CashShopEventPanel != null && slot.LabelBonusTicketCount != null)
            {
                slot.LabelBonusTicketCount.text = item.BonusTicket.ToString();
            }
        }
        public void RequestBonusReward()
        {
            StartCoroutine(RewardCoroutine());
        }

        private IEnumerator RewardCoroutine()
        {
            // The indicator is hidden separately in the success and failure callbacks, so each
            // path needs its own HideIndicator call.
            UIManager.Instance.ShowIndicator();
            yield return new ActionHelper<ResponseBase>(new CashShopGetRewardAction(User.Instance.Context, GameSettings.Locale) { GameObject = gameObject }, false).StartCoroutine(response =>
            {
                UIManager.Instance.HideIndicator();

                // Items earned by the action are copied into a fresh list for RewardReceiveUI,
                // then the shop is redrawn so the ticket count and button reflect the new balance.
                var rewards = new System.Collections.Generic.List<DataInfo>();
                rewards.AddRange(response.EventEarnedItem);

                var ui = UIManager.Instance.Open<RewardReceiveUI>();
                if (ui != null)
                {
                    ui.Show(rewards, "Event.CashShop.Reward.Title", "Event.CashShop.Reward.Text");
                }

                ShowCashShop();

                return true;
            }, response =>
            {
                UIManager.Instance.HideIndicator();

                // Only NotEnoughItem gets an alert here, and the callback returns true for it; any
                // other result returns false.
                if (response.Result == Types.ResultType.NotEnoughItem)
                {
                    var ui = UIManager.Instance.Open<AlertUI>();
                    if (ui != null)
                    {
                        ui.Show(L.Get("Event.NewYear.Reward.Failed"));
                    }
                    return true;
                }
                return false;
            });
        }

        public void OnInfo()
        {
            // Closes this shop before opening the bonus details screen.
            OnClose();
            UIManager.Instance.Open<SpecialBonusUI>();
        }

        public void OnShowTweenScaleFinished()
        {
            BtnInfo.isEnabled = true;
        }
    }
}
