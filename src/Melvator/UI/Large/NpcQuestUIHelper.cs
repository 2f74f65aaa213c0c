/*
 * Holds the quest list and the current box selection for NpcQuestUI. Subclasses supply the steps
 * that differ by how a quest was requested (the abstract OnStart, OnSelectBox, OnHelp,
 * OnReceiveHelp and OnPartlyCompleteStart). The shared flow is OnPartlyComplete: it checks the
 * selected box and then, directly or after a buy-resource or last-use prompt, hands over to the
 * subclass's OnPartlyCompleteStart. UpdateBox redraws one box slot from the model, and
 * UpdateReceivedHelpRequest and OnVisit work on the helper recorded for the selection. The list is
 * replaced through UpdateNpcQuest whenever fresh data arrives.
 */
using Melvator.Farm;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Melvator.UI.Large

{
    /// <summary>
    /// NpcQuestUI의 Helper 클래스 - 특정 퀘스트의 신청 형태(일반, Proxy)에 따른 행위 처리
    /// </summary>
    public abstract class NpcQuestUIHelper
    {
        protected NpcQuestUI MainUI;
        protected List<NpcQuestModel> NpcQuest;

        protected GameObject selectedBox;
        /// <summary>
        /// The indices start at -1 for no selection. Besides these initialisers, nothing in this
        /// class assigns them.
        /// </summary>
        protected int selectedId = -1;
        protected int selectedQuestIdx = -1;
        protected int selectedBoxIdx = -1;

        /// <summary>
        /// Helper recorded for the selected box. While it is empty, OnVisit does nothing.
        /// </summary>
        protected string selectedHelpedUserId = string.Empty;

        public NpcQuestUIHelper(NpcQuestUI ui, List<NpcQuestModel> npcQuest)
        {
            this.MainUI = ui;
            this.NpcQuest = npcQuest;
        }

        public void UpdateNpcQuest(List<NpcQuestModel> npcQuest)
        {
            this.NpcQuest = npcQuest;
        }

        public NpcQuestModel GetQuest(int questIdx)
        {
            // Returns null when the list is missing or the index is past the end.
            if (NpcQuest == null || (questIdx >= NpcQuest.Count))
            {
                return null;
            }

            return NpcQuest[questIdx];
        }

        public abstract void OnStart();

        public abstract void OnStart(int questIdx);

        public abstract void OnSelectBox(int questIdx, int boxIdx, GameObject obj);

        public abstract void OnHelp();

        public abstract void OnPartlyCompleteStart(Dictionary<string, int> lackMaterial);

        public void OnPartlyComplete()
        {
            // All three popups are closed first, so they are hidden even when a check below stops
            // the flow.
            MainUI.Popup.SetActive(false);
            MainUI.PopupHelp.SetActive(false);
            MainUI.PopupHelpedInfo.SetActive(false);

            if (NpcQuest == null || selectedQuestIdx >= NpcQuest.Count)
            {
                return;
            }

            var questInfo = NpcQuest[selectedQuestIdx];

            if (questInfo == null || questInfo.Box == null || selectedBoxIdx >= questInfo.Box.Count)
            {
                return;
            }

            var boxInfo = questInfo.Box[selectedBoxIdx];

            // A box that is already filled only shows an alert, and no completion is started.
            if (boxInfo.Completed)
            {
                var alertUI = UIManager.Instance.Open<AlertUI>();

                if (alertUI != null)
                {
                    alertUI.Show(L.Get("Adv.AlreadyCompleted"));
                }

                return;
            }

            var count = User.Instance.GetItemCount(boxInfo.DataId);

            // If the box needs 10 and the user holds 4, the shortfall map becomes {DataId: 6}.
            // BuyResourceUI offers that shortfall and calls OnPartlyCompleteStart with it after
            // buying.
            if (count < boxInfo.Count)
            {
                var lackMaterial = new Dictionary<string, int>();
                lackMaterial.Add(boxInfo.DataId, (boxInfo.Count - count));

                var buyResource = UIManager.Instance.Open<BuyResourceUI>();

                if (buyResource != null)
                {
                    buyResource.SetInfoWithoutAction(lackMaterial, OnPartlyCompleteStart);

                    buyResource.Show(lackMaterial, string.Empty, string.Empty);
                }
            }
            else
            {
                string lastUseCode = string.Empty;
                // When handing the items over would use up the user's last ones, a confirmation is
                // shown first. In both branches the start is called with null, meaning no material
                // is missing.
                if (!User.Instance.CheckWillRemain(boxInfo.DataId, boxInfo.Count, true, out lastUseCode))
                {
                    CommonHelper.ShowLastUse(lastUseCode, new EventDelegate(() =>
                    {
                        OnPartlyCompleteStart(null);
                    }));
                }
                else
                {
                    OnPartlyCompleteStart(null);
                }
            }
        }

        /// <summary>
        /// 도움 받은 정보 반영
        /// </summary>
        protected void UpdateReceivedHelpRequest(UserPartInfo userInfo)
        {
            // Works on the current selection, so the selection indices must be set before this
            // runs.
            var questInfo = NpcQuest[selectedQuestIdx];
            var selectedHelpedSlot = questInfo.GetHelpedSlot(selectedQuestIdx, selectedBoxIdx);

            if (selectedHelpedSlot != null && userInfo != null)
            {
                selectedHelpedSlot.UserId = userInfo.UserId;
                selectedHelpedSlot.UserLevel = userInfo.Level;
                selectedHelpedSlot.UserName = userInfo.Name;
                selectedHelpedSlot.UserProfileUrl = userInfo.ProfileUrl;
            }
        }

        public abstract void OnReceiveHelp(int questIdx, int boxIdx);

        protected void UpdateBox(int questIdx, int boxIdx)
        {
            // Both the slot list and the quest list are checked, so a mismatch between UI and data
            // skips the redraw instead of indexing out of range.
            if (MainUI.Slot == null || questIdx >= MainUI.Slot.Count)
            {
                return;
            }

            if (NpcQuest == null || questIdx >= NpcQuest.Count)
            {
                return;
            }

            var npcQuestSlot = MainUI.Slot[questIdx];
            var questInfo = NpcQuest[questIdx];

            if (npcQuestSlot == null || npcQuestSlot.Box == null || boxIdx >= npcQuestSlot.Box.Count)
            {
                return;
            }

            if (questInfo == null || questInfo.Box == null || boxIdx >= questInfo.Box.Count)
            {
                return;
            }

            var box = questInfo.Box[boxIdx];
            var slot = npcQuestSlot.Box[boxIdx];

            var helpedSlot = questInfo.GetHelpedSlot(questIdx, boxIdx);
            slot.Show(this.MainUI, questIdx, boxIdx, box, helpedSlot);

            var manager = Farm.Farm.Instance.NpcQuestManager;
            if (manager != null)
            {
                // The manager is refreshed for the selected quest, which is not necessarily the
                // questIdx just redrawn.
                manager.Refresh(selectedQuestIdx);   
            }
        }

        public void OnVisit()
        {
            // Visiting is skipped when no helper is recorded or when the helper is the user
            // themself.
            if (string.IsNullOrEmpty(selectedHelpedUserId) || User.Instance.UserId == selectedHelpedUserId)
            {
                return;
            }

            FriendVisitHelper.Visit(selectedHelpedUserId);
        }
    }

}
