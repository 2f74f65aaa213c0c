using System.Linq;
using Melvator.Action;
using Melvator.GameAction.Adv;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Util;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The adventure place on the farm: the dock, the broken dock, the airship, and the mark that
    /// friends have filled orders of the player's quest.
    /// </summary>
    public class AdvManager : MonoBehaviour
    {
        public GameObject AdvDock;
        public GameObject AdvBreakDock;
        public AdvAirship AdvAirship;
        public GameObject Indicator;

        /// <summary>
        /// Asks the server for the user's first quest; the airship then comes with it.
        /// </summary>
        public void CreateFirstQuest()
        {
            ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest>(
                new AdvFirstCreateAction(User.Instance.Context) { GameObject = gameObject });
            helper.StartCoroutine(response =>
            {
                User.Instance.AdvQuest = response.AdvQuest;
                if (AdvAirship != null)
                {
                    AdvAirship.Come();
                }
                return true;
            });
        }

        /// <summary>
        /// Takes the player's quest as polling returns it and marks the dock when a friend has
        /// filled one of its orders.
        /// </summary>
        public void CheckHelp(AdvInfo advQuest)
        {
            if (advQuest == null)
            {
                return;
            }

            User.Instance.AdvQuest = advQuest;
            bool helped = advQuest.Orders != null &&
                Enumerable.Range(0, advQuest.Orders.Count).Any(i => advQuest.Orders[i].IsCompleted && advQuest.IsHelpedSlot(i));
            SetIndicator(helped);
        }

        // Whether the quest was waiting for its airship at the last frame.
        bool waiting;

        /// <summary>
        /// Keeps the time left that the adventure screens read: until the airship arrives while
        /// the quest waits, until the quest's time runs out while it is in progress; none while
        /// the airship flies in. When the wait ends, the airship comes by itself (a call for cash
        /// brings it from its own answer).
        /// </summary>
        void Update()
        {
            AdvInfo quest = User.Instance.AdvQuest;
            bool inProgress = quest != null && quest.IsInProgress();
            if (waiting && inProgress && AdvAirship != null && !StaticObjects.Instance.IsAdvDoingAction)
            {
                AdvAirship.Come();
            }
            waiting = quest != null && !inProgress;
            long end = quest == null || (AdvAirship != null && AdvAirship.IsMoving) ? 0 : inProgress ? quest.EndAt : quest.StartedAt;
            StaticObjects.Instance.AdvRemainTime = System.Math.Max(0, end - Timer.GetTimestamp());
        }

        public void SetIndicator(bool isActive)
        {
            if (Indicator != null)
            {
                Indicator.SetActive(isActive);
            }
        }
    }
}
