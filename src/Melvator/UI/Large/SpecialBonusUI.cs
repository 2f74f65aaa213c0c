/*
 * Detail screen for the open cash shop event. Awake reads the event, the reward type and the
 * reward id, and closes the screen if any of them is missing or cannot be parsed. It then fills a
 * grid with one slot per reward. That is either the single configured reward or, when the reward
 * is a Various item of main type RandomBox, each distinct reward listed for that box. Start lays
 * the grid out a frame later, and the shop button stays disabled until OnShowTweenScaleFinished
 * enables it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.Data;
using Melvator.Action;
using Melvator.Log;
using Melvator.Response;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class SpecialBonusUI : UIBase
    {
        public UILabel LabelDesc;
        public UILabel LabelDesc2;
        public UILabel LabelDesc3;
        public UILabel LabelTime;
        public UISprite IconReward;
        public UIScrollView ScrollView;
        public UIGrid grid;
        public GameObject slotPrefab;
        public UIButton BtnOpenShop;
        
        /// <summary>
        /// Every slot instantiated by CreateSlot, in creation order.
        /// </summary>
        private List<GameObject> slots;
        private EventStatus cashShopEvent;

        private ObjectType rewardType;
        private string rewardId;
        
        private void Awake()
        {
            cashShopEvent = User.Instance.EventState.GetOpenEvent(Types.EventType.CashShop);
            if (cashShopEvent == null)
            {
                Close();
                return;
            }
            
            LabelTime.text = Timer.ToString(cashShopEvent.EndAt - Timer.GetTimestamp());
            try
            {
                // The setting text must match an ObjectType member name exactly; otherwise
                // Enum.Parse throws, and the catch logs the error and closes the screen.
                rewardType = (ObjectType)Enum.Parse(typeof(ObjectType), SettingData.GetSettingValue("CashShopEventRewardType"));
            }
            catch (Exception e)
            {
                Log.Logger.Instance.LogException("SpeicalBonusUI.Awake", e, "Failed to load rewardType");
                Close();
                return;
            }

            try
            {
                rewardId = SettingData.GetSettingValue("CashShopEventRewardId");
                if (string.IsNullOrEmpty(rewardId))
                {
                    // An empty or missing id is thrown into the same catch, so it is logged and
                    // closes the screen just like a parse failure.
                    throw new InvalidOperationException();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Instance.LogException("SpeicalBonusUI.Awake", e, "Failed to load rewardId");
                Close();
                return;
            }
            
            slots = new List<GameObject>();
            if (rewardType == ObjectType.Various)
            {
                // A Various reward with no matching VariousType entry, or one that is not a
                // RandomBox, falls back to a single slot for the reward itself.
                var variousItemTypeData = ConstData.Instance.VariousType.Find(x => x.Id == rewardId);
                if (variousItemTypeData != null && variousItemTypeData.MainType == MainType.RandomBox)
                {
                    LoadRandomBoxReward(variousItemTypeData.SubType);
                }
                else
                {
                    LoadRewardItem();
                }
            }
            else
            {
                LoadRewardItem();
            }

            LabelDesc.text = string.Format(L.Get("Event.SpecialBonus.Desc1"), L.Get("Event.SpecialBonus.Desc1.Duration"), L.Item(rewardId));
            LabelDesc2.text = string.Format(L.Get("Event.SpecialBonus.Desc2"), L.Item(rewardId));
            LabelDesc3.text = L.Get("Event.SpecialBonus.Desc3");

            // Header icon: reward types not listed here leave IconReward unchanged, and
            // decorations use a 0.8 scale instead of the 0.9 used for other icons.
            switch (rewardType)
            {
                case ObjectType.Cash:
                    UIHelper.SetCurrencyIcon(IconReward, CurrencyType.Cash, 0.9f);
                    break;
    
                case ObjectType.Currency:
                    var currencyType = ConstData.Instance.Currency.Find(x => x.Id == rewardId);
                    UIHelper.SetCurrencyIcon(IconReward, currencyType.Type, 0.9f);
                    break;
        
                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(IconReward, rewardId, 0.8f);
                    break;

                case ObjectType.Item:
                case ObjectType.Various:
                    UIHelper.SetItemIcon(IconReward, rewardId, 0.9f);
                    break;
            }

            BtnOpenShop.isEnabled = false;
        }

        private void LoadRandomBoxReward(SubType randomBoxType)
        {
            // Rows are matched on both the box's sub type and the logic index derived from the
            // reward id.
            var logicIdx = VariousTypeHelper.GetLogicIdx(rewardId);
            
            List<RandomBoxRewardData> rewardDatas =
                ConstData.Instance.RandomBoxReward.FindAll(x => x.SubType == randomBoxType && x.LogicIdx == logicIdx);
            
            // Keyed by reward id, so duplicate rows collapse into one slot and the last row's type
            // wins; for example, two rows for id a give a single slot. If no rows match, the grid
            // stays empty.
            Dictionary<string, ObjectType> rewards = new Dictionary<string, ObjectType>();
            for (int i = 0; i < rewardDatas.Count; i++)
            {
                rewards[rewardDatas[i].RewardId] = rewardDatas[i].RewardType;
            }

            SetRewardGrid( rewards);
        }

        private void LoadRewardItem()
        {
            SetRewardGrid(new Dictionary<string, ObjectType>{{rewardId, rewardType}});
        }

        private void SetRewardGrid(Dictionary<string, ObjectType> rewards)
        {
            // Creates one slot per entry and sets its icon by type, using the same scales as the
            // header icon; other types keep the prefab's icon.
            foreach (var reward in rewards)
            {
                var slot = CreateSlot();
                switch (reward.Value)
                {
                    case ObjectType.Cash:
                        UIHelper.SetCurrencyIcon(slot.iconItem, CurrencyType.Cash, 0.9f);
                        break;
    
                    case ObjectType.Currency:
                        var currencyType = ConstData.Instance.Currency.Find(x => x.Id == reward.Key);
                        UIHelper.SetCurrencyIcon(slot.iconItem, currencyType.Type, 0.9f);
                        break;
        
                    case ObjectType.Facility:
                        UIHelper.SetDecoIcon(slot.iconItem, reward.Key, 0.8f);
                        break;

                    case ObjectType.Item:
                    case ObjectType.Various:
                        UIHelper.SetItemIcon(slot.iconItem, reward.Key, 0.9f);
                        break;
                }
            }
        }

        private IEnumerator Start()
        {
            // Waits one frame after Awake has added the slots, then Reposition and ResetPosition
            // lay out the grid and the scroll view.
            yield return null;
      
            grid.Reposition();
            ScrollView.ResetPosition();
            yield return null;

        }
        
        private SpecialBonusSlot CreateSlot()
        {
            var slotObject = Instantiate(slotPrefab) as GameObject;
            // Activated explicitly, since the new instance keeps the prefab's active state.
            slotObject.SetActive(true);

            grid.AddChild(slotObject.transform);
            slots.Add(slotObject);

            return slotObject.GetComponent<SpecialBonusSlot>();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        public void OpenCashShop()
        {
            // Closes this screen first, then opens the cash shop through CashShopUI's static entry
            // point.
            Close();
            CashShopUI.OpenCashShop();
        }

        public void OnShowTweenScaleFinished()
        {
            BtnOpenShop.isEnabled = true;
        }
    }
}
