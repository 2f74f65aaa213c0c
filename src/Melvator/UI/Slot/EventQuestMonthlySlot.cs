/*
 * The caller gives each mission slot one of three looks by calling SetCurrent, SetPrev or SetNext.
 * Each of these starts with Show, which resets the alpha, hides both buttons and toggles the lock,
 * the clear mark and the mission slot. Submit and reward taps go to the EventQuestMonthlyUI found
 * among the parents, which receives this slot.
 */
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Large;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 이번 달 이벤트 퀘스트의 미션 한 칸. 지금 미션이면 아이템 내기(다 채웠으면 보상 받기) 버튼을,
    /// 지난 미션은 완료 표시를, 다음 미션은 잠금과 순서를 보여 준다.
    /// </summary>
    public class EventQuestMonthlySlot : MonoBehaviour
    {
        public UIWidget Widget;
        public GameObject LockObj;
        public QuestMissionSlot MissionSlot;
        public GameObject Clear;
        public UIButton BtnSubmit;
        public UIButton BtnReward;
        public UILabel LabelListCount;

        public void SetCurrent(int index)
        {
            EventQuestMonthlyInfo info = User.Instance.EventQuestMonthly;
            // If there is no event data or the index is past the missions, the slot is left as it
            // was.
            if (info == null || index >= info.Missions.Count)
            {
                return;
            }

            // Show hides both buttons first, and then exactly one of them comes back according to
            // IsComplete.
            bool isComplete = info.IsComplete(index);
            Show(false, false);
            BtnSubmit.gameObject.SetActive(!isComplete);
            BtnReward.gameObject.SetActive(isComplete);
            MissionSlot.SetData(info.Missions[index], info.Progress[index]);
        }

        public void SetPrev(int index)
        {
            EventQuestMonthlyInfo info = User.Instance.EventQuestMonthly;
            if (info == null || index >= info.Missions.Count)
            {
                return;
            }

            Show(false, true);
            // This is set after Show, because Show resets the alpha to 1.
            Widget.alpha = 0.35f;
            MissionSlot.SetData(info.Missions[index], info.Progress[index], true);
        }

        public void SetNext(int index)
        {
            EventQuestMonthlyInfo info = User.Instance.EventQuestMonthly;
            if (info == null)
            {
                return;
            }

            Show(true, false);
            // The count is shown from one, against the mission total; e.g. index 2 of 5 missions
            // passes 3 and 5 to the localized text.
            LabelListCount.text = L.Format("Label.EventQuestWeeklyListCount", index + 1, info.Missions.Count);
        }

        public void OnSubmit()
        {
            // This searches up the parents; with no EventQuestMonthlyUI above, the tap is ignored.
            EventQuestMonthlyUI ui = GetComponentInParent<EventQuestMonthlyUI>();
            if (ui != null)
            {
                ui.Submit(this);
            }
        }

        public void OnReward()
        {
            EventQuestMonthlyUI ui = GetComponentInParent<EventQuestMonthlyUI>();
            if (ui != null)
            {
                ui.Reward(this);
            }
        }

        private void Show(bool isLocked, bool isCleared)
        {
            Widget.alpha = 1f;
            LockObj.SetActive(isLocked);
            Clear.SetActive(isCleared);
            BtnSubmit.gameObject.SetActive(false);
            BtnReward.gameObject.SetActive(false);
            // A locked slot hides the mission itself and shows only the lock and the order label.
            MissionSlot.gameObject.SetActive(!isLocked);
        }
    }
}
