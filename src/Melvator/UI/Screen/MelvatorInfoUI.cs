/*
 * Details of one of the player's creatures: level, experience, energy, skill, the feed queue and
 * the time left until its next reward. Show opens the screen that fits the creature's state
 * (Level when its experience is full, Energy when it cannot pay for its next work, else Basic).
 * From here the player feeds the next queued item, collects a ready reward, finishes the wait with
 * cash and opens the level-up panel. Each successful request refreshes the screen, the farm
 * creature and the callback given through SetCallback.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// Show must run first, because it sets objectId, which every other method reads. Unlike Show,
    /// Refresh and the handlers look the creature up by indexer with no presence check.
    /// </summary>
    public class MelvatorInfoUI : UIBase
    {
        /// <summary>
        /// One container for each MelvatorInfoScreen, in the enum's order.
        /// </summary>
        public List<GameObject> Screens;

        public UILabel LabelName;
        public UILabel LabelLevel;
        public UISprite IconMelvator;
        public Transform IconSkill;
        public UILabel LabelSkill;

        public UIProgressBar ProgressExp;
        public UILabel LabelExp;
        public UIProgressBar ProgressEnergy;
        public UILabel LabelEnergy;

        public UILabel LabelAction;
        public GameObject BtnReward;
        public GameObject BtnInstantComplete;
        public UILabel LabelInstantCash;
        public GameObject BtnLevelUp;

        public List<UISprite> IconFeed;
        public List<UILabel> LabelFeed;

        private string objectId;
        /// <summary>
        /// Run after every successful request, after this screen has refreshed.
        /// </summary>
        private EventDelegate callback;

        public void Show(string objectId)
        {
            MelvatorModel melvator;
            // Closes at once when the creature is not among the user's own.
            if (!User.Instance.Qltons.TryGetValue(objectId, out melvator))
            {
                Close();
                return;
            }

            this.objectId = objectId;
            // The level row for the creature's kind and current level; without it there is nothing
            // to show.
            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            if (data == null)
            {
                Close();
                return;
            }

            // Full experience takes priority: a creature with full experience and too little
            // energy still opens the Level screen.
            MelvatorInfoScreen screen = MelvatorInfoScreen.Basic;
            if (melvator.CheckFullExp())
            {
                screen = MelvatorInfoScreen.Level;
            }
            else if (!melvator.CheckSpendEnergy(data.SpendEnergy))
            {
                screen = MelvatorInfoScreen.Energy;
            }
            for (int i = 0; Screens != null && i < Screens.Count; i++)
            {
                // Exactly one container is active, the one whose index matches the chosen screen.
                Screens[i].SetActive(i == (int)screen);
            }

            Refresh();
        }

        public void SetCallback(EventDelegate callback)
        {
            this.callback = callback;
        }

        public void Refresh()
        {
            MelvatorModel melvator = User.Instance.Qltons[objectId];
            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            // nextData is null when the current level is the last one, and the experience display
            // then shows max.
            QltonsData nextData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level + 1);

            LabelName.text = melvator.Name;
            LabelLevel.text = melvator.Level.ToString();
            UIHelper.SetFacilityIcon(IconMelvator, melvator.DataId, 0.666f);
            // Shows only the child whose name equals the skill type's name, so child names must
            // match the enum values.
            for (int i = 0, n = IconSkill.childCount; i < n; i++)
            {
                GameObject go = IconSkill.GetChild(i).gameObject;
                go.SetActive(go.name == data.Type.ToString());
            }
            LabelSkill.text = L.Get(string.Format("Melvator.Skill.{0}", data.Type.ToString()));

            // Example: 30 experience against a level need of 120 shows a bar at 0.25 and "30/120";
            // at the last level the bar is full and the text reads MAX.
            ProgressExp.value = nextData != null ? (float)melvator.Exp / (float)data.Exp : 1.0f;
            LabelExp.text = nextData != null ? string.Format("{0}/{1}", melvator.Exp, data.Exp) : "MAX";
            // Example: 5 energy of 20 shows 0.25 and "5/20".
            ProgressEnergy.value = (float)melvator.Energy / (float)data.Energy;
            LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, data.Energy);
            BtnLevelUp.SetActive(melvator.CheckFullExp());

            // Feed slot i is shown only while the queue has an i-th entry; with two queued items
            // and three slots, the third slot hides. IconFeed needs at least as many entries as
            // LabelFeed.
            for (int i = 0; i < LabelFeed.Count; i++)
            {
                bool hasFeed = melvator.Queue != null && i < melvator.Queue.Count;
                LabelFeed[i].gameObject.SetActive(hasFeed);
                IconFeed[i].gameObject.SetActive(hasFeed);
                if (hasFeed)
                {
                    UIHelper.SetItemIcon(IconFeed[i], melvator.Queue[i].DataId);
                    LabelFeed[i].text = string.Format("x {0}", melvator.Queue[i].Count);
                }
            }

            // StopAllCoroutines ends every coroutine on this component, those started by Request
            // included, so that only one countdown ever ticks.
            StopAllCoroutines();
            StartCoroutine(RemainsTime());
        }

        /// <summary>
        /// Counts down to the next reward each second; at zero the reward button replaces the
        /// countdown and the instant-complete offer.
        /// </summary>
        private IEnumerator RemainsTime()
        {
            while (true)
            {
                // Re-read each tick, so the display follows FinishAt even after a request changes
                // it.
                int remains = RemainSeconds();
                LabelAction.gameObject.SetActive(remains > 0);
                BtnInstantComplete.SetActive(remains > 0);
                BtnReward.SetActive(remains <= 0);
                if (remains <= 0)
                {
                    // Ends the countdown once the reward button shows; only a later Refresh starts
                    // it again.
                    yield break;
                }

                LabelAction.text = Timer.ToString(remains);
                // The cash price is recomputed every second, so it shrinks as the wait runs down.
                LabelInstantCash.text = Calculator.TimeToCashValue(remains).ToString();
                yield return new WaitForSeconds(1.0f);
            }
        }

        private int RemainSeconds()
        {
            // Seconds until FinishAt, truncated to int; the result is zero or negative once the
            // time has passed, and callers treat both as ready.
            return (int)(User.Instance.Qltons[objectId].FinishAt - Timer.GetTimestamp());
        }

        /// <summary>
        /// Feeds the first item of the creature's queue; an empty item id tells the action to take
        /// it from the queue and queue the next one.
        /// </summary>
        public void OnFeed()
        {
            MelvatorModel melvator = User.Instance.Qltons[objectId];
            if (melvator.Queue == null || melvator.Queue.Count <= 0)
            {
                return;
            }

            // Checks that the user holds the first queued item in its queued count before asking
            // the server, and shows the not-enough-item alert when they don't.
            if (!User.Instance.CheckSpendItem(melvator.Queue[0].DataId, melvator.Queue[0].Count))
            {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Get("ResultType.NotEnoughItem"));
                }
                return;
            }

            // No extra success handler; RequestCoroutine already refreshes the farm, this screen
            // and the callback.
            Request(new MelvatorFeedItemAction(User.Instance.Context, objectId, string.Empty, 0), null);
        }

        public void OnReward()
        {
            // Ignores the press while time remains, since the reward button should only be
            // reachable at zero.
            if (RemainSeconds() > 0)
            {
                return;
            }

            // Read before the request, so the result screen gets the kind the creature had when
            // the reward was claimed.
            string dataId = User.Instance.Qltons[objectId].DataId;
            Request(new ShopMelvatorRewardAction(User.Instance.Context, objectId), (ResponseBase response) =>
            {
                ResponseMelvatorReward reward = response as ResponseMelvatorReward;
                MelvatorWorkResultUI ui = UIManager.Instance.Open<MelvatorWorkResultUI>();
                if (ui != null && reward != null)
                {
                    ui.Init(dataId, reward.Exp, reward.Energy, reward.EarnedLevel, reward.Reward);
                }
            });
        }

        public void OnInstantComplete()
        {
            int remains = RemainSeconds();
            if (remains <= 0)
            {
                return;
            }

            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();
            if (ui != null)
            {
                ui.Show(L.Get("Label.Cash.InstantComplete"), Calculator.TimeToCashValue(remains), new EventDelegate(() =>
                {
                    // The seconds are measured again when the player confirms, not taken from the
                    // price shown when the dialog opened.
                    Request(new MelvatorActionInstantCompleteAction(User.Instance.Context, objectId, RemainSeconds()), null);
                }));
            }
        }

        public void OnLevelUp()
        {
            MelvatorLevelUI ui = UIManager.Instance.Open<MelvatorLevelUI>();
            if (ui != null)
            {
                // Passes this screen along with the creature and its id.
                ui.Init(User.Instance.Qltons[objectId], objectId, this);
            }
        }

        public void OnShowSkill()
        {
            MelvatorSkillInfoUI ui = UIManager.Instance.Open<MelvatorSkillInfoUI>();
            if (ui != null)
            {
                ui.Init(objectId, User.Instance.Qltons[objectId].DataId);
            }
        }

        private void Request(ActionBase action, System.Action<ResponseBase> onSuccess)
        {
            StartCoroutine(RequestCoroutine(action, onSuccess));
        }

        private IEnumerator RequestCoroutine(ActionBase action, System.Action<ResponseBase> onSuccess)
        {
            // The indicator shown here is hidden in both the success and failure handlers.
            UIManager.Instance.ShowIndicator();
            action.GameObject = gameObject;
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action, false, false);
            yield return helper.StartCoroutine(delegate(ResponseBase response)
            {
                UIManager.Instance.HideIndicator();
                Facility facility;
                // Only a farm facility with this id that is a ShopMelvator gets ActionCallback;
                // other facilities are skipped.
                if (Farm.Farm.Instance.Terrain.Facilities.TryGetValue(objectId, out facility) && facility is ShopMelvator)
                {
                    ((ShopMelvator)facility).ActionCallback();
                }
                // The farm's reward timers and this creature's indicator are updated before this
                // screen refreshes, the outside callback runs, and finally onSuccess.
                Farm.Farm.Instance.MelvatorManager.RewardTimerRefreshNow();
                Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);
                Refresh();
                if (callback != null)
                {
                    callback.Execute();
                }
                if (onSuccess != null)
                {
                    onSuccess(response);
                }
                return true;
            }, delegate(ResponseBase response)
            {
                UIManager.Instance.HideIndicator();
                return false;
            });
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
