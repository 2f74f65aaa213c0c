using System.Collections.Generic;
using Melvator.Model;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The NPC quest place on the farm: one basket to a quest, in the order of the shown farm's
    /// quests. Refresh and InitAll redraw the baskets from that farm's quest list; CheckHelp takes
    /// the player's quests as polling returns them, with the boxes friends have filled.
    /// </summary>
    public class NpcQuestManager : MonoBehaviour
    {
        public List<NpcQuestBasketController> BasketControllers;

        public void InitAll()
        {
            for (int i = 0; BasketControllers != null && i < BasketControllers.Count; i++)
            {
                Refresh(i);
            }
        }

        public void Refresh(int questIdx)
        {
            if (BasketControllers == null || questIdx < 0 || questIdx >= BasketControllers.Count || BasketControllers[questIdx] == null)
            {
                return;
            }

            List<NpcQuestModel> quests = User.Instance.CurrentFarmUser.NpcQuest;
            bool exists = quests != null && questIdx < quests.Count;
            BasketControllers[questIdx].SetIndicator(exists && !User.Instance.IsVisiting && quests[questIdx].SomeoneHelped());
        }

        public void CheckHelp(List<NpcQuestModel> npcQuest)
        {
            if (npcQuest == null)
            {
                return;
            }

            User.Instance.NpcQuest = npcQuest;
            InitAll();
        }
    }
}
