/*
 * Start runs as a coroutine. It closes the window when there is no weekly info, and otherwise
 * fills one slot per mission and hides the extra slots. It then rewrites the time left once a
 * second until the label is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 이번 주 이벤트 퀘스트. 미션마다 진행(마친 미션은 다 찬 것으로)과 남은 시간을 보여 준다.
    /// 미션은 농장에서 일을 하면 채워진다.
    /// </summary>
    public class EventQuestWeeklyUI : UIBase
    {
        public List<QuestMissionSlot> Slots;
        public UILabel LabelTimeLeft;

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        private IEnumerator Start()
        {
            EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
            if (info == null)
            {
                Close();
                yield break;
            }

            for (int i = 0; i < Slots.Count; i++)
            {
                bool visible = i < info.Missions.Count;
                Slots[i].gameObject.SetActive(visible);
                if (visible)
                {
                    // The completion and progress lists can be shorter than Missions. Missing
                    // entries count as open with zero progress.
                    bool isCompleted = i < info.IsCompleted.Count && info.IsCompleted[i];
                    int progress = i < info.Progress.Count ? info.Progress[i] : 0;
                    Slots[i].SetData(info.Missions[i], progress, isCompleted);
                }
            }

            // Unity's null comparison is true for a destroyed label, which ends the loop.
            while (null != LabelTimeLeft)
            {
                LabelTimeLeft.text = StaticObjects.Instance.EventQuestWeeklyRemainTimeStr;
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
