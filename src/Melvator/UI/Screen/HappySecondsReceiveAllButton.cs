/*
 * Shows a farm-screen button that claims every pending Happy Seconds reward at once and plays
 * their collection effects. Create adds at most one button, tracked in StaticObjects, and only for
 * a non-visiting user at or above the unlock level with enough unclaimed rewards; Remove destroys
 * it unless a claim is running. After the player confirms, two coroutines run side by side: one
 * sends the receive-all request and updates User, the other locks and empties each indicator on
 * screen. The button destroys itself only after the effects have finished and the request has
 * returned.
 */
using UnityEngine;
using Melvator.GameAction.HappySeconds;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Data;
using Melvator.GameEvent;
using Melvator.IAP;
using Melvator.Log;
using Melvator.UI.small;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;
using Melvator.Analytics;
using SolJSON.Convert;
using JetBrains.Annotations;
using SolJSON;
using Melvator.Helper;

namespace Melvator.UI.Screen
{
    public class HappySecondsReceiveAllButton : MonoBehaviour
    {
        #region Serialized Field

        public UILabel Label;

        #endregion

        /// <summary>
        /// isProgress is set once a claim is confirmed and never cleared; it blocks a second claim
        /// and stops Remove from destroying the button mid-claim.
        /// </summary>
        private bool isProgress;
        private bool waitNetwork;

        public static void Create()
        {
            // Visiting another farm removes any existing button instead of creating one.
            if (User.Instance.IsVisiting)
            {
                Remove();
                return;
            }

            if (null != StaticObjects.Instance.HappySecondsReceiveAllButton)
            {
                return;
            }

            // Thresholds come from settings with defaults: unlock level 5 and 30 pending rewards.
            int openLevel = SettingData.GetSettingValueAsInteger("HappySecondsUnlockLevel", 5);

            if (User.Instance.ReceivedHappySeconds == null || User.Instance.ReceivedHappySeconds.Count == 0 || User.Instance.Info.Level < openLevel)
            {
                return;
            }

            int count = SettingData.GetSettingValueAsInteger("HappySecondsReceiveAllCount", 30);
            // Pending means ReceivedAt is 0; with the default 30, 29 pending entries show no
            // button and 30 do.
            int receivingItemCount = (User.Instance.ReceivedHappySeconds.Count(x => x.Value.ReceivedAt == 0));
            if (receivingItemCount < count)
            {
                return;
            }

            GameObject original = Assets.Load<GameObject>("UI/Prefab/UI/HappySecondsReceiveAllButton.prefab");
            // No button is made if the prefab doesn't load or FarmUI isn't there.
            if (null == original || null == FarmUI.Instance)
            {
                return;
            }

            GameObject obj = NGUITools.AddChild(FarmUI.Instance.gameObject, original);
            UIHelper.ChangeFont(obj);

            HappySecondsReceiveAllButton scene = obj.GetComponent<HappySecondsReceiveAllButton>();
            if (null != scene)
            {
                // Registered so later Create calls return early and Remove can find it.
                StaticObjects.Instance.HappySecondsReceiveAllButton = scene;
            }
        }

        public static void Remove()
        {
            if (null == StaticObjects.Instance.HappySecondsReceiveAllButton)
            {
                return;
            }

            if (StaticObjects.Instance.HappySecondsReceiveAllButton.isProgress)
            {
                return;
            }

            Destroy(StaticObjects.Instance.HappySecondsReceiveAllButton.gameObject);
            StaticObjects.Instance.HappySecondsReceiveAllButton = null;
        }

        public void Hide()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (null != panel)
            {
                panel.alpha = 0f;
            }
        }

        public void Show()
        {
            var panel = GetComponent<UIPanel>();
            if (null == panel)
            {
                return;
            }

            // During a claim Show keeps the half alpha that OkCallback set.
            if (isProgress)
            {
                panel.alpha = 0.5f;
            }
            else
            {
                panel.alpha = 1f;
            }
        }

        public void ReceiveAll()
        {
            if (isProgress)
            {
                return;
            }

            var popupUI = UI.UIManager.Instance.Open<AlertUI>();
            if (popupUI != null)
            {
                // Nothing happens until the player confirms; OkCallback then starts the claim.
                popupUI.Show(L.Get("Msg.HappySecondsReceiveAll.Desc"), new EventDelegate(OkCallback));
            }
        }

        #region Private

        private void OkCallback()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (null != panel)
            {
                panel.alpha = 0.5f;
            }

            if (null != Label)
            {
                Label.text = L.Get("Text.Loading");
            }

            // Both flags are set before the coroutines start, so the effect coroutine is sure to
            // wait for the request.
            isProgress = true;
            waitNetwork = true;

            StartCoroutine(ReceiveAllAsync());
            StartCoroutine(HappySecondsReceiveCoroutine());
        }

        private IEnumerator ReceiveAllAsync()
        {
            var helper = new ActionHelper<ResponseHappySeconds>(new HappySecondsReceiveAllAction(User.Instance.Context)
            {
                GameObject = gameObject
            });

            yield return helper.StartCoroutine((ResponseHappySeconds response) =>
            {
                // The response's updated entries are written into User before waitNetwork clears.
                User.Instance.UpdateHappySecondsReceived(response.UpdateHappySeconds);
                
                return true;
            });

            // Cleared once the helper coroutine ends, releasing the wait at the end of the effect
            // coroutine.
            waitNetwork = false;
        }

        private IEnumerator HappySecondsReceiveCoroutine()
        {
            List<HappySecondsIndicator> list = StaticObjects.Instance.HappySecondsIndicatorList;
            if (list == null)
            {
                yield break;
            }

            // 을 대비해서 복사
            List<HappySecondsIndicator> itemList = new List<HappySecondsIndicator>(list);
            if (itemList == null)
            {
                yield break;
            }

            // Every indicator is locked first, then each is drained in turn.
            for (int i=0; i<itemList.Count; i++)
            {
                HappySecondsIndicator item = itemList[i];
                if (item != null)
                {
                    item.Lock = true;
                }
            }

            for (int i = 0; i < itemList.Count; i++)
            {
                HappySecondsIndicator item = itemList[i];
                // Each pass relies on Receive shrinking infoList and raises one unit of currency
                // 10500000 with its drop, which GameEventManager's OnCurrencyEarn routes to
                // EarnEtc; three indicators with two entries each wait at least 6 × 0.02 + 3 ×
                // 0.02 = 0.18 seconds.
                while (item != null && item.infoList != null && item.infoList.Count > 0)
                {
                    item.Receive(false);

                    User.Instance.EventEarnCurrency(item.gameObject, "10500000", 1, true);

                    yield return new WaitForSeconds(0.02f); 
                }

                yield return new WaitForSeconds(0.02f);
            }

            // 클릭으로 눌러진 녀석들이 네트워크를 타는 동안 기다린다.
            while (waitNetwork)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Reached only after both the effects and the request are done; the destroy is delayed
            // 0.1 seconds.
            Destroy(gameObject, 0.1f);
        }
        #endregion
    }
}
