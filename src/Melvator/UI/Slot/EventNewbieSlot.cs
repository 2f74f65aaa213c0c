/*
 * Draws one row of the newbie mission list in one of three states chosen by
 * EventNewbieUI.UpdateMissions: SetCurrent for the step in progress, SetPrev for a finished step
 * and SetNext for a locked one. SetCurrent and SetPrev end with Init, which fills the inner
 * QuestMissionSlot from User.Instance.EventNewbie.Count; SetNext only locks the row and shows its
 * position. The btn and labelBtn fields keep the button picked in SetCurrent.
 */
using System;
using UnityEngine;

using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.EventQuest;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.UI.Slot
{
    public class EventNewbieSlot : MonoBehaviour
    {
        #region Fields

        public UIWidget Widget;
        public GameObject LockObj;
        public QuestMissionSlot MissionSlot;
        public GameObject Clear;
        public UIButton BtnSubmit;
        public UILabel LabelBtnSubmit;
        public UIButton BtnComplete;
        public UILabel LabelBtnComplete;
        public UILabel LabelListCount;

        public UILabel OwnCount;
        
        #endregion

        #region Member variables

        private UIButton btn;
        private UILabel labelBtn;

        /// <summary>
        /// Set by SetPrev and passed to MissionSlot.SetData in Init; nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool isPrev;

        #endregion

        #region Public: Member functions

        /// <summary>
        /// Alpha and lock are reset before the null checks, so a row leaving the locked state is
        /// shown even if setup stops early.
        /// </summary>
        public void SetCurrent(int index, QuestMissionData mission)
        {
            Widget.alpha = 1f;
            LockObj.SetActive(false);

            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                return;
            }

            if (BtnSubmit == null || BtnComplete == null || LabelBtnSubmit == null || LabelBtnComplete == null)
            {
                return;
            }

            // 완료 시
            bool isCompleted = (eventNewbie.Count >= mission.Count);

            // 제출가능 여부
            bool isItemSubmit = (mission.Type == MissionType.EventQuestSubmit);

            // 파종/납품 여부
            bool isFieldOrBoard = (mission.Type == MissionType.FieldGather || mission.Type == MissionType.BoardQuestComplete);

            // EventQuestSubmit missions get the submit button; every other type gets the complete
            // button, and both buttons are toggled so only one is visible.
            BtnSubmit.gameObject.SetActive(isItemSubmit);
            LabelBtnSubmit.gameObject.SetActive(isItemSubmit);
            BtnComplete.gameObject.SetActive(!isItemSubmit);
            LabelBtnComplete.gameObject.SetActive(!isItemSubmit);

            btn = isItemSubmit ? BtnSubmit : BtnComplete;
            labelBtn = isItemSubmit ? LabelBtnSubmit : LabelBtnComplete;

            UISprite btnSprite = btn.GetComponent<UISprite>();

            if (isItemSubmit)
            {
                bool isOwnExist = (User.Instance.GetItemCount(mission.ParamId) > 0);

                // Items the player owns leave the submit button text as it is; with none owned it
                // becomes a yellow shortcut, matching EventNewbieUI.Submit, which jumps to a
                // facility in that case.
                if (!isOwnExist)
                {
                    labelBtn.text = L.Get("Btn.Shortcut");
                    labelBtn.effectColor = ConstButtonColor.labelOutlineEnabledYellow;
                    btn.normalSprite = "button_yellow";
                }
            }
            else if (isFieldOrBoard && !isCompleted)
            {
                labelBtn.text = L.Get("Btn.Shortcut");
                labelBtn.effectColor = ConstButtonColor.labelOutlineEnabledYellow;
                btn.normalSprite = "button_yellow";
            }
            else
            {
                // Other mission types, and finished field or board missions, get a button that is
                // enabled only when the count is met, with a green outline to match.
                btn.isEnabled = isCompleted;

                if (btnSprite != null)
                {
                    if (!isCompleted)
                    {
                        // An unfinished mission's button sprite drops to alpha 150/255, about
                        // 0.59.
                        btnSprite.alpha = 150f / 255f;
                    }
                }

                labelBtn.effectColor = isCompleted ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
            }

            Clear.SetActive(false);

            MissionSlot.progressBar.gameObject.SetActive(true);
            MissionSlot.icon.gameObject.SetActive(true);

            // Init runs after the buttons and the progress bar are set up, because it checks
            // whether the icon object is active.
            Init(index, mission);
        }

        public void SetPrev(int index, QuestMissionData mission)
        {
            Widget.alpha = 0.35f;
            LockObj.SetActive(false);

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);
            BtnComplete.gameObject.SetActive(false);
            LabelBtnComplete.gameObject.SetActive(false);

            Clear.SetActive(true);

            MissionSlot.progressBar.gameObject.SetActive(true);
            // The progress bar stays visible with its background turned off.
            MissionSlot.progressBar.backgroundWidget.enabled = false;
            MissionSlot.icon.gameObject.SetActive(true);

            isPrev = true;

            Init(index, mission);

            // Progress is forced to full after Init, which overrides whatever value
            // MissionSlot.SetData set from the current count.
            MissionSlot.progressBar.value = 1f;
        }

        public void SetNext(int index, int total)
        {
            Widget.alpha = 1f;
            LockObj.SetActive(true);

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);
            BtnComplete.gameObject.SetActive(false);
            LabelBtnComplete.gameObject.SetActive(false);

            Clear.SetActive(false);

            MissionSlot.progressBar.gameObject.SetActive(false);
            MissionSlot.icon.gameObject.SetActive(false);

            // The label shows a 1-based position, so index 3 of 5 is formatted with arguments 4
            // and 5.
            LabelListCount.text = L.Format("Label.EventQuestWeeklyListCount", index + 1, total);
        }

        #endregion

        #region Private: Member functions

        #region Slot functions

        /// <summary>
        /// Fills the inner mission slot for a current or finished row; it does nothing without
        /// event info.
        /// </summary>
        private void Init(int index, QuestMissionData mission)
        {
            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            if (eventNewbie == null)
            {
                return;
            }

            bool isItemSubmit = (mission.Type == MissionType.EventQuestSubmit);
            if (isItemSubmit)
            {
                // Item-submit missions draw their icon at 0.64 scale and raise it 14 units; all
                // other types use scale 1 and y 0.
                MissionSlot.IconScale = 0.64f;
            }
            else
            {
                MissionSlot.IconScale = 1f;
            }
            
            // The player's progress count for the step in progress is passed for every row, along
            // with isPrev.
            MissionSlot.SetData(mission, eventNewbie.Count, isPrev);

            if (MissionSlot.icon.gameObject.activeSelf)
            {
                Vector3 pos = MissionSlot.icon.transform.localPosition;
                pos.y = isItemSubmit ? 14f : 0f;
                MissionSlot.icon.transform.localPosition = pos;
            }

            // The owned-item count is shown only for item-submit missions and is read fresh on
            // every call.
            if (OwnCount != null)
            {
                OwnCount.gameObject.SetActive(isItemSubmit);
                if (isItemSubmit)
                {
                    OwnCount.text = User.Instance.GetItemCount(mission.ParamId).ToString();
                }
            }
        }

        #endregion

        #endregion
    }
}
