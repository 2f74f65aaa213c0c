/*
 * The NPC order board. Each quest of the shown farm has a NpcQuestSlot; the popups over a tapped
 * box belong to this screen and are positioned by the helper. Start picks the helper by whose
 * farm is shown (NpcQuestUIMine on the player's own farm, NpcQuestUIFriend while visiting) and
 * lets it draw every slot. Box and button handlers are passed on to the helper; Restart and
 * UpdateNpcQuest hand it the current quest list again.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class NpcQuestUI : UIBase
    {
        public List<NpcQuestSlot> Slot;
        /// <summary>
        /// Where rewards fly to when they are put into storage.
        /// </summary>
        public GameObject StorageObj;
        public UILabel LabelStorage;

        // Popup over an unfilled box of the player's own quest.
        public GameObject Popup;
        public GameObject PopupArrow;
        public UISprite IconPopup;
        public UILabel LabelCountPopup;
        public GameObject BtnHelpEnabled;
        public GameObject BtnHelpDisabled;

        // Popup over a box a friend asked for help with.
        public GameObject PopupHelp;
        public GameObject PopupHelpArrow;
        public UISprite IconPopupHelp;
        public UILabel LabelCountPopupHelp;
        public UILabel LabelExp;
        public UILabel LabelGameMoney;

        // Popup over a box a friend filled.
        public GameObject PopupHelpedInfo;
        public GameObject PopupHelpedInfoArrow;
        public GameObject HelpedProfileObj;
        public UILabel LabelHelpedLevel;
        public UILabel LabelHelpedName;

        private NpcQuestUIHelper helper;

        private void Start()
        {
            Popup.SetActive(false);
            PopupHelp.SetActive(false);
            PopupHelpedInfo.SetActive(false);

            if (User.Instance.IsVisiting)
            {
                helper = new NpcQuestUIFriend(this, User.Instance.CurrentFarmUser.NpcQuest);
            }
            else
            {
                helper = new NpcQuestUIMine(this, User.Instance.NpcQuest);
            }
            helper.OnStart();
        }

        /// <summary>
        /// Redraws the slot of questIdx, or every slot for an index out of range (-1).
        /// </summary>
        public void Restart(int questIdx)
        {
            UpdateNpcQuest();
            helper.OnStart(questIdx);
        }

        public void UpdateNpcQuest()
        {
            helper.UpdateNpcQuest(User.Instance.CurrentFarmUser.NpcQuest);
        }

        /// <summary>
        /// True while the quest's NPC has not arrived yet; the message of msgKey tells the player
        /// to wait.
        /// </summary>
        public bool IsNpcMoving(int questIdx, string msgKey)
        {
            NpcQuestModel quest = helper.GetQuest(questIdx);
            if (quest == null || quest.StartedAt <= Timer.GetTimestamp())
            {
                return false;
            }

            FloatingMessage.Create(L.Get(msgKey));
            return true;
        }

        public void OnSelectBox(int questIdx, int boxIdx, GameObject obj)
        {
            helper.OnSelectBox(questIdx, boxIdx, obj);
        }

        public void OnReceiveHelp(int questIdx, int boxIdx)
        {
            helper.OnReceiveHelp(questIdx, boxIdx);
        }

        public void OnPartlyComplete()
        {
            helper.OnPartlyComplete();
        }

        public void OnHelp()
        {
            helper.OnHelp();
        }

        public void OnVisit()
        {
            helper.OnVisit();
        }

        /// <summary>
        /// Every reward of the quest is taken: the slot completes the quest, and the next order
        /// comes in its place.
        /// </summary>
        public void HideRewardAndShowBoxAnim(int questIdx)
        {
            if (questIdx >= 0 && questIdx < Slot.Count)
            {
                Slot[questIdx].OnRewardAll();
            }
        }

        /// <summary>
        /// Fill of the player's storage against its capacity.
        /// </summary>
        public void UpdateStorageLabel()
        {
            WarehouseModel storage;
            if (LabelStorage == null || !User.Instance.Warehouse.TryGetValue(Define.StorageId, out storage))
            {
                return;
            }

            WarehouseSettingData setting = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == Define.StorageId && x.Level == storage.Level);
            if (setting == null)
            {
                return;
            }

            int expand = 0;
            if (User.Instance.WarehouseExpand != null)
            {
                User.Instance.WarehouseExpand.TryGetValue(Define.StorageId, out expand);
            }
            LabelStorage.text = L.Format(string.Format("Warehouse.{0}", Define.StorageId), storage.GetTotalCount(), setting.Capacity + expand);
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
