/*
 * Shows or hides the quest slots and their check marks on a board, using Quests and Checks as
 * parallel arrays indexed by slot. On the player's own farm a coroutine refreshes every slot each
 * second from the board-quest models: slots whose regeneration time has passed are shown again and
 * an event is raised, and the check mark shows completion. When visiting another farm it shows a
 * random layout instead, limited by the visited user's level.
 */
using UnityEngine;
using System.Collections;
using Melvator.Data;
using Melvator.Model;
using Melvator.Util;
using Melvator.GameEvent;
using System.Collections.Generic;
using Melvator.UnityUtils;

namespace Melvator
{
    namespace Farm
    {
        public class BoardQuestObject : MonoBehaviour
        {
            public GameObject[] Quests;
            public GameObject[] Checks;

            public void SetInfo()
            {
                // Nothing is shown unless the user is logged in and both arrays have the same
                // length, since every slot index is used on both.
                if (!User.Instance.Login || Quests.Length != Checks.Length)
                    return;

                if (User.Instance.IsVisiting)
                {
                    ShowRandomList();
                }
                else
                {
                    StartCoroutine(SetList());
                }
            }
            /// <summary>
            /// Never ends by itself; it runs until Unity stops it because the object is disabled or
            /// destroyed.
            /// </summary>
            IEnumerator SetList()
            {
                while (true)
                {
                    UpdateList();
                    yield return new WaitForSeconds(FloatConstants.One);
                }
            }

            void OnDestroy()
            {
                if (User.Instance.IsVisiting)
                    return;
            }

            void UpdateList()
            {
                if (User.Instance.BoardQuest == null)
                    return;

                for (int i = 0; i < Quests.Length; i++)
                    BoardQuestCheck(i);
            }


            public bool BoardQuestCheck(int index)
            {
                Dictionary<string, BoardQuestModel> models = User.Instance.CurrentFarmUser.BoardQuest;
                // Models are keyed by slot index as text, so slot 2 reads key "2"; a missing key
                // hides the slot.
                string key = index.ToString();

                if (!models.ContainsKey(key))
                {
                    Quests[index].SetActive(false);
                    return false;
                }

                BoardQuestModel model = models[key];
                if (model == null || model.Orders == null)
                {
                    Quests[index].SetActive(false);
                    return false;
                }

                long timestamp = Timer.GetTimestamp();

                // A positive DeletedAt means the quest was cleared and is waiting to regenerate;
                // with DeletedAt 1000, now 1030 and RegenTime 60, remaintime is 30 and the slot
                // stays hidden; at 1060 it is 0, so the slot shows, DeletedAt is reset and the
                // event fires once.
                if (model.DeletedAt > 0)
                {
                    int llapsedtime = (int)(timestamp - (long)model.DeletedAt);
                    int remaintime = model.RegenTime - llapsedtime;

                    Quests[index].SetActive(remaintime <= 0);
                    if (remaintime <= 0)
                    {
                        model.DeletedAt = 0;
                        GameEvent.GameEvent.OnBoardQuestVisible(this, new BoardQuestVisibleArgs(index));
                    }

                }

                // Also runs right after the reset above, so a regenerated slot gets its check mark
                // in the same pass.
                if (model.DeletedAt <= 0)
                {
                    Quests[index].SetActive(true);
                    Checks[index].SetActive(model.IsCompleted(User.Instance.CurrentFarmUser));
                }

                // True only when the slot is shown and its check mark is on; a hidden slot always
                // gives false.
                return Quests[index].activeSelf && Checks[index].activeSelf;
            }

            void ShowRandomList()
            {
                string maxUnlockLevels = SettingData.GetSettingValue("BoardQuestMaxUnlockList");

                // Spaces are removed before splitting, so "5, 10, 20" gives 5, 10 and 20;
                // int.Parse throws on any entry that is not a whole number.
                string[] levels = maxUnlockLevels.Replace(" ", string.Empty).Split(',');

                int showCount = 1;
                // Counting stops at the first level above the visited user's; with levels 5, 10,
                // 20 and user level 12, showCount goes 1, 2, 3 and then stops, so three slots can
                // show.
                foreach (string level in levels)
                {
                    int levelValue = int.Parse(level);
                    if (User.Instance.VisitingUser.Info.Level < levelValue)
                        break;

                    showCount++;
                }

                for (int i = 0; i < Quests.Length; i++)
                {
                    // Each slot below showCount shows with a one-in-two chance and gets a check
                    // mark with another; hidden slots keep their previous check state.
                    Quests[i].SetActive(i < showCount && Random.Range(0, 2) != 0);
                    if (Quests[i].activeSelf)
                    {
                        Checks[i].SetActive(Random.Range(0, 2) == 0);
                    }
                }
            }
        }
    }
}
