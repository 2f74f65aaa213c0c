/*
 * Shows how many of each New Year event piece the player holds and claims the event reward. Start
 * checks the inspector lists, then ShowStatus reads User.Instance.EventNewYear, a dictionary keyed
 * by slot index, and dims any slot the player holds none of. OnReward checks every required index
 * on the client before StartCoroutine sends NewYearGetRewardAction. On success the coroutine
 * overwrites the user's event counts with the server's values, redraws through ShowStatus and
 * opens the reward popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.UI.Large
{
    public class EventNewYearUI : UIBase
    {
        /// <summary>
        /// Icon and LabelOwnCount are paired by index, and index i is also the key looked up in
        /// User.Instance.EventNewYear, so both lists must be ordered the same way as the event
        /// pieces.
        /// </summary>
        public List<UISprite> Icon;
        public List<UILabel> LabelOwnCount;
        public UILabel LabelCompleteCount;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        #region MonoBehaviour functions

        private void Start()
        {
            // A missing, empty or mismatched pair of lists closes the panel at once, because
            // ShowStatus indexes Icon with the LabelOwnCount index and would go out of range
            // otherwise.
            if (LabelOwnCount == null || LabelOwnCount.Count <= 0
                || Icon == null || Icon.Count <= 0 || Icon.Count != LabelOwnCount.Count)
            {
                OnClose();
                return;
            }

            ShowStatus();
        }

        #endregion

        #region Private: Member functions

        private void ShowStatus()
        {
            Dictionary<int, int> eventNewYear = User.Instance.EventNewYear;
            for (int i = 0; i < LabelOwnCount.Count; i++)
            {
                // A null dictionary or a missing key counts as zero. For example, if the
                // dictionary holds {0:2, 3:1}, slots 1 and 2 show 0 and are dimmed.
                int count = (eventNewYear != null && eventNewYear.ContainsKey(i)) ? eventNewYear[i] : 0;
                // Held pieces draw at full alpha and pieces not held draw at 0.35.
                Icon[i].alpha = (count > 0) ? 1f : 0.35f;
                LabelOwnCount[i].text = string.Format("{0}{1}", count, L.Get("Unit.Count"));
            }
            if (LabelCompleteCount != null)
            {
                LabelCompleteCount.text = User.Instance.EventNewYearCompleteCount.ToString();
            }
        }

        #endregion

        #region Public: Member functions

        public void OnReward()
        {
            // The number of required pieces comes from the setting "EventNewYearCharacterCount"
            // (12 if unset), not from the number of labels, so indexes 0 to count-1 must all be
            // held.
            int count = SettingData.GetSettingValueAsInteger("EventNewYearCharacterCount", 12);
            Dictionary<int, int> eventNewYear = User.Instance.EventNewYear;
            for (int i = 0; i < count; i++)
            {
                // The first index that is absent or at zero or below shows the failure alert and
                // returns without any server call.
                if (eventNewYear == null || !eventNewYear.ContainsKey(i) || eventNewYear[i]  <= 0)
                {
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("Event.NewYear.Reward.Failed"));
                    }
                    return;
                }
            }

            StartCoroutine(OnRewardCoroutine());
        }

        #endregion

        #region Private: Member functions

        private IEnumerator OnRewardCoroutine()
        {
            UIManager.Instance.ShowIndicator();

            ActionHelper<ResponseEventNewYear> helper = new ActionHelper<ResponseEventNewYear>(new NewYearGetRewardAction(User.Instance.Context) { GameObject = gameObject }, false, false);
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();

                // The server response replaces both user values before ShowStatus runs, so the
                // redrawn counts match the server rather than any local subtraction.
                User.Instance.EventNewYear = response.EventNewYear;
                User.Instance.EventNewYearCompleteCount = response.EventNewYearCompleteCount;
                ShowStatus();

                // Only a Facility reward is added to local state here through EarnDeco; other
                // reward types only appear in the popup.
                if (response.Reward.ObjectType == ObjectType.Facility)
                {
                    User.Instance.EarnDeco(response.Reward.DataId, response.Reward.Count);
                }

                List<DataInfo> resultReward = new List<DataInfo>();
                resultReward.Add(response.Reward);

                UI.Medium.RewardReceiveUI rewardReceive = UIManager.Instance.Open<UI.Medium.RewardReceiveUI>();
                if (rewardReceive != null)
                {
                    rewardReceive.Show(resultReward, "Event.NewYear.Reward.Title", "Event.NewYear.Reward.Text");
                }

                return true;
            }, (response) =>
            {
                UIManager.Instance.HideIndicator();

                // Only NotEnoughItem gets its own alert and a true return; every other failure
                // result returns false.
                if (response.Result == ResultType.NotEnoughItem)
                {
                    AlertUI alert = UIManager.Instance.Open<AlertUI>();
                    if (alert != null)
                    {
                        alert.Show(L.Get("Event.NewYear.Reward.Failed"));
                    }
                    return true;
                }
                return false;
            }, false);
        }

        #endregion
    }
}
