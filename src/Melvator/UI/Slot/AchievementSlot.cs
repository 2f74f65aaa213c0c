/*
 * Fills one achievement row from ParentUI's selected tab and the id list for that tab, reading the
 * player's progress from User and the level targets from ConstData. The collect button sends the
 * collect action, and on success ParentUI refreshes. UpdateData needs ParentUI and Index to be set
 * first.
 */
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Large;
using UnityEngine;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// One achievement of AchievementUI's list: its title, its count toward the next level, and a
    /// button to collect the reward of a level reached and not yet collected.
    /// </summary>
    public class AchievementSlot : ScrollListItem
    {
        public UILabel labelTitle;
        public UILabel labelCount;
        public UIProgressBar progress;
        public UIButton btnCollect;

        public AchievementUI ParentUI { get; set; }

        private string achievementId;
        private AchievementType achievementType;

        public void UpdateData()
        {
            achievementType = ParentUI.SelectedTab;
            var ids = ParentUI.IdBag[achievementType];
            // An Index past the tab's ids leaves the row showing whatever it showed before.
            if (Index < 0 || Index >= ids.Count)
            {
                return;
            }
            achievementId = ids[Index];

            AchievementModel model;
            AchievementData data;
            if (achievementType == AchievementType.Daily)
            {
                model = User.Instance.GetAchievementDaily(achievementId);
                data = ConstData.Instance.AchievementDaily[achievementId];
                labelTitle.text = L.Get(string.Format("AchievementDaily.Title.{0}", achievementId));
            }
            else
            {
                model = User.Instance.GetAchievement(achievementId);
                data = ConstData.Instance.Achievement[achievementId];
                labelTitle.text = L.Get(string.Format("Achievement.Title.{0}", achievementId));
            }

            // The level index is clamped to the last entry, so a finished achievement keeps the
            // top level's target; e.g. Level 5 with 3 levels reads Levels[2].
            int need = data.Levels[Mathf.Min(model.Level, data.Levels.Count - 1)].Count;
            labelCount.text = string.Format("{0}/{1}", Mathf.Min(model.Count, need), need);
            // A count above need fills the bar and shows need/need; e.g. 12 toward 10 reads
            // "10/10". A need of 0 counts as full rather than dividing by zero.
            progress.value = need > 0 ? Mathf.Clamp01((float)model.Count / need) : 1f;

            // Clearing first keeps a single handler however many times the row is refilled.
            btnCollect.onClick.Clear();
            btnCollect.onClick.Add(new EventDelegate(OnCollect));
            // The button shows while any entry of Collected is still false.
            btnCollect.gameObject.SetActive(model.Collected.IndexOf(false) >= 0);
        }

        private void OnCollect()
        {
            // The id and type come from the last UpdateData call.
            AchievementCollectAction action = new AchievementCollectAction(User.Instance.Context, achievementId, achievementType);
            action.GameObject = gameObject;
            new ActionHelper<ResponseBase>(action).StartCoroutine(response =>
            {
                ParentUI.Refresh();
                return true;
            });
        }
    }
}
