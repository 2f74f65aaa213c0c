/*
 * Draws one material box of an NPC quest and routes taps on it. Show reads the box model, the help
 * record for the box and the user's item count, then sets the visible state. A visitor sees
 * whether they can help and who helped. The owner sees whether the box can be filled and whether a
 * friend's help is waiting to be collected. OnSelectBox uses the fields saved by Show, so Show
 * must run before the slot is tapped.
 */
using Melvator.Farm;
using Melvator.UI.Large;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// Quest Box
    /// </summary>
    public class NpcQuestBoxSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelCount;
        public GameObject Cover;

        public GameObject HelpObj;
        public GameObject ProfileObj;
        public GameObject Check;

        public GameObject HelpReceiveObj;

        private NpcQuestUI ui;

        int questIdx;
        int boxIdx;
        /// <summary>
        /// True whenever a help record exists for this box, whether or not that help has been
        /// finished.
        /// </summary>
        bool isHelped;

        BoxInfo box;

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            Icon.gameObject.SetActive(false);
            Cover.SetActive(false);

            HelpObj.SetActive(false);
            ProfileObj.SetActive(false);
            Check.SetActive(false);
            HelpReceiveObj.SetActive(false);
        }

        /// <summary>
        /// Show
        /// </summary>
        public void Show(NpcQuestUI ui, int questIdx, int boxIdx, BoxInfo box, UserHelpRequestInfo helpedSlot)
        {
            var TRUE = true;
            var FALSE = false;

            this.ui = ui;

            this.questIdx = questIdx;
            this.boxIdx = boxIdx;
            this.box = box;
            // A null help record means nobody was asked to help with this box.
            isHelped = (helpedSlot != null);

            bool isHelpCompleted = IsHelpCompleted(box.Completed, helpedSlot);

            // Used for the check mark: the user holds at least the box's required count.
            var hasMaterial = User.Instance.GetItemCount(box.DataId) >= box.Count;

            //도움이 완료 되었나 아래 세 체크 값으로 판단
            var isCheckHelp = isHelped && !isHelpCompleted && !box.Completed;

            // A visitor gets the check mark only on a box the owner asked help with that is still
            // open and that the visitor can fill.
            if (User.Instance.IsVisiting)
            {
                //도움을 받을수 있음
                Check.SetActive(isCheckHelp && hasMaterial);

                //도움을 받아 완료되면 정보창 보여줌
                ProfileObj.SetActive(isHelpCompleted);
                if (isHelped && box.Completed)
                {
                    Profile.SetProfile(ui, ProfileObj, helpedSlot.UserProfileUrl);
                }
            }
            else
            {
                // The owner gets the check mark on any unfilled box they can fill. A box finished
                // by a friend shows either the helper's profile (help already collected) or the
                // collect prompt (not yet collected).
                Check.SetActive(!box.Completed && hasMaterial);
                ProfileObj.SetActive(isHelpCompleted && box.IsHelpReceived == TRUE);
                HelpReceiveObj.SetActive(isHelpCompleted && box.IsHelpReceived == FALSE);
                if (isHelped && box.Completed)
                {
                    if (box.IsHelpReceived == TRUE)
                    {
                        Profile.SetProfile(ui, ProfileObj, helpedSlot.UserProfileUrl);
                    }
                }
            }

            // A finished box hides its icon and count under the cover, so the icon is loaded only
            // for open boxes.
            Cover.SetActive(box.Completed);
            Icon.gameObject.SetActive(!box.Completed);
            LabelCount.gameObject.SetActive(!box.Completed);

            if (!box.Completed)
            {
                UIHelper.SetItemIcon(Icon, box.DataId, 0.65f);
                LabelCount.text = string.Format("x{0}", box.Count);
            }

            HelpObj.SetActive(isHelped && !box.Completed);
        }

        /// <summary>
        /// 도움 완료 여부
        /// </summary>
        bool IsHelpCompleted(bool isBoxCompleted, UserHelpRequestInfo helpObject)
        {
            // Help counts as finished only for a filled box with a helper id. On the owner's own
            // farm, a helper id equal to the user's own id does not count. For example, a filled
            // box helped by another user returns true.
            if (helpObject == null || !isBoxCompleted)
            {
                return false;
            }
            if (string.IsNullOrEmpty(helpObject.UserId))
            {
                return false;
            }
            if (!User.Instance.IsVisiting && !string.IsNullOrEmpty(helpObject.UserId) && helpObject.UserId == User.Instance.UserId)
            {
                return false;
            }
            return true;
        }

        public void OnSelectBox()
        {
            if (ui == null || ui.IsNpcMoving(questIdx, "NpcQuest.Wait.Come"))
            {
                return;
            }

            // A finished help that the owner has not collected yet is routed to OnReceiveHelp.
            // Every other tap goes to the normal box selection.
            if (isHelped && box.Completed && box.IsHelpReceived == false && User.Instance.IsVisiting == false)
            {
                ui.OnReceiveHelp(questIdx, boxIdx);
            }
            else
            {
                ui.OnSelectBox(questIdx, boxIdx, gameObject);
            }
        }
    }
}
