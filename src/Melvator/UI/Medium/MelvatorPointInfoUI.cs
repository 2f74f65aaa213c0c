/*
 * Shows where creature points can be earned and sends the player there. Init hides all three
 * shortcut buttons while visiting or in edit mode and disables the adventure button when the
 * airship is unavailable. It also greys out the board button unless that facility exists above
 * level 0. Each click handler first closes every open popup, then moves the camera to the target
 * over one second and opens that feature's screen. NotEnough swaps the title for the
 * not-enough-points wording.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Farm.Gacha;
using Melvator.Model;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.UI.Medium
{
    public class MelvatorPointInfoUI : UIBase
    {
        /// <summary>
        /// Background tint for the board button when it is disabled.
        /// </summary>
        private static readonly Color Gray = new Color(0.933f, 0.913f, 0.86f);

        public UILabel LabelTitle = null;
        public UIButton BtnAdv = null;
        public UIButton BtnGacha = null;
        public UIButton BtnBoard = null;
        public UILabel BtnAdvLabel = null;
        public UILabel BtnGachaLabel = null;
        public UILabel BtnBoardLabel = null;
        public UISprite BoardIcon = null;
        public UISprite BoardBg = null;
        public UILabel BoardDisableLabel = null;
        public Transform BoardLabel = null;

        public void Init()
        {
            if (User.Instance.IsVisiting || Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                BtnAdv.gameObject.SetActive(false);
                BtnGacha.gameObject.SetActive(false);
                BtnBoard.gameObject.SetActive(false);
            }

            // 에드방
            if (BtnAdv != null && BtnAdvLabel != null && !IsAdvAirshipActive())
            {
                BtnAdv.isEnabled = false;
                BtnAdvLabel.effectColor = ConstButtonColor.labelOutlineDisabledYellow;
            }
            // 게시판
            FacilityModel facilityModel;
            // The board counts as present only when the user owns the Define.MineId facility with
            // a level above 0.
            bool boardExists = User.Instance.IsFacilityExist(Define.MineId, out facilityModel) && facilityModel.Level > 0;
            if (BtnBoard != null && !boardExists)
            {
                BtnBoard.isEnabled = false;
                if (BoardIcon != null) BoardIcon.alpha = 0.3f;
                if (BoardBg != null) BoardBg.color = Gray;
                // Sets the label's y to 11 and keeps its x and z, alongside showing the
                // disabled-state label.
                if (BoardLabel != null) {
                    Vector3 lpos = BoardLabel.localPosition;
                    lpos.y = 11;
                    BoardLabel.localPosition = lpos;
                }
                if (BoardDisableLabel != null) BoardDisableLabel.gameObject.SetActive(true);
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void OnCloseAll()
        {
            UIManager.Instance.CloseAll();
        }

        public void NotEnough()
        {
            LabelTitle.text = L.Get("Title.NotEnoughMelvatorPoint");
        }

        public void OnClickAdv()
        {
            this.OnCloseAll();
            MainCamera.Instance.MoveTo(Farm.Farm.Instance.AdvManager.AdvDock.transform.position, 1.0f);
            // An adventure in progress opens the main adventure screen; otherwise the waiting
            // screen opens.
            if( User.Instance.AdvQuest.IsInProgress() )
            {
                UIManager.Instance.Open<AdvMainUI>();
            }
            else
            {
                UIManager.Instance.Open<AdvWaitUI>();
            }
        }

        public void OnClickEvent()
        {
            this.OnCloseAll();
            MainCamera.Instance.MoveTo(Farm.Farm.Instance.EventBoard.transform.position, 1.0f);
            // Moves the camera to the event board and triggers its click handler.
            Farm.Farm.Instance.EventBoard.OnClick();
        }

        public void OnClickGacha()
        {
            this.OnCloseAll();
            GachaManager manager = Farm.Farm.Instance.GachaManager;
            // The camera moves only when the gacha NPC exists, and it moves even when the level
            // check below then blocks the screen.
            if (manager != null && manager.Npc != null)
            {
                MainCamera.Instance.MoveTo(manager.Npc.transform.position, 1.0f);
            }

            int unlockLevel = CommonHelper.GetUnlockLevel(Define.GachaId);
            // Below the unlock level, only a floating message with the required level appears.
            if (User.Instance.Info.Level < unlockLevel)
            {
                FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", unlockLevel));
                return;
            }
            UIManager.Instance.Open<GachaUI>();
        }

        public void OnClickWeeklyQuest()
        {
            this.OnCloseAll();
            UIManager.Instance.Open<EventQuestWeeklyUI>();
        }

        public void OnClickBoard()
        {
            this.OnCloseAll();
            MainCamera.Instance.MoveTo(Farm.Farm.Instance.Board.transform.position, 1.0f);
            UIFacility board = Farm.Farm.Instance.Board.GetComponent<UIFacility>();
            // Sends a press and then a click to the board's facility component, so it reacts as if
            // tapped.
            board.OnPress(true);
            board.OnClick();
        }

        private bool IsEventActive()
        {
            if (User.Instance.HarvestInfo == null || User.Instance.HarvestInfo.State == Struct.EventState.None || User.Instance.CurrentHarvest == null)
            {
                return false;
            }
            return true;
        }

        private bool IsWeeklyQuestActive()
        {
            int unlockLevel = SettingData.GetSettingValueAsInteger("DailyQuestIconShowLevel", 4);
            if (User.Instance.Info.Level < unlockLevel)
            {
                return false;
            }

            return User.Instance.EventQuestWeekly != null && User.Instance.EventQuestWeekly.RewardReceived == false;
        }

        /// <summary>
        /// True only outside visiting and edit mode, at or above AdvUnlockLevel (14 if unset), with
        /// the dock repair complete and an adventure quest present.
        /// </summary>
        private bool IsAdvAirshipActive()
        {
            if (User.Instance.IsVisiting || Farm.Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                return false;
            }
            int unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
            if (User.Instance.Info.Level < unlockLevel)
            {
                return false;
            }
            if (!User.Instance.AdvDockRepiarIsComplete)
            {
                return false;
            }
            if (User.Instance.AdvQuest == null)
            {
                return false;
            }

            return true;
        }
    }
}
