/*
 * Handles a click on the farm's post box. The click is accepted only if the pelican can be opened,
 * edit mode is off, the user is not visiting and no request is running. The coroutine then
 * snapshots the gift box items and sends a get-item action to the server. On success it shows
 * those items in a reward window and hides the post box. The isTouched flag blocks repeat clicks
 * until the coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator;
using Melvator.Action;
using Melvator.GameAction.GiftBox;
using Melvator.Farm;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.UnityUtils;

namespace Melvator.Farm
{
    public class UIPostBox : MonoBehaviour
    {
        /// <summary>
        /// Set on an accepted click and cleared when OnGetGift ends or finds no items, so
        /// overlapping requests are not started.
        /// </summary>
        private bool isTouched;

        public void Start()
        {
        }

        public void OnPress()
        {

        }

        public void OnClick()
        {
            if (Farm.Instance.pelican.IsPossibleToOpen == false)
            {
                return;
            }

            if (Farm.Instance.EditModeMgr.IsOnEditMode() == true)
            {
                return;
            }

            if (User.Instance.IsVisiting == true)
            {
                return;
            }

            if (isTouched == true)
            {
                return;
            }

            isTouched = true;

            StartCoroutine(OnGetGift());
        }

        IEnumerator OnGetGift()
        {
            List<DataInfo> data = User.Instance.GiftBoxItem;
            if (data == null || data.Count <= 0)
            {
                isTouched = false;
                yield break;
            }

            // Copies are taken before the request so the reward window shows the items as they
            // stood then, whatever later happens to the user's list.
            List<DataInfo> copiedData = new List<DataInfo>();
            for (int i = 0; i < data.Count; ++i)
            {
                copiedData.Add(new DataInfo()
                {
                    ObjectType = data[i].ObjectType,
                    DataId = data[i].DataId,
                    Count = data[i].Count,
                });
            }

            GiftBoxGetItemAction action = new GiftBoxGetItemAction(User.Instance.Context);
            action.GameObject = this.gameObject;

            var helper = new ActionHelper<ResponseBase>(action);
            yield return helper.StartCoroutine((response) =>
            {
                RewardReceiveUI rewardReceiveUi = Melvator.UI.UIManager.Instance.Open<RewardReceiveUI>();
                if (rewardReceiveUi != null)
                {
                    rewardReceiveUi.Show(copiedData, "Reward.Title.Gift", "GiftReceive");
                }

                if (Farm.Instance.PostBox != null)
                {
                    Farm.Instance.PostBox.SetActive(false);
                }

                return true;

            }, (response) =>
            {
                // Failure callback: only an Invalid result is handled here, with an alert, and
                // reported as handled by returning true.
                if (helper.Response.Result == ResultType.Invalid)
                {
                    AlertUI alertUi = Melvator.UI.UIManager.Instance.Open<AlertUI>();
                    if (alertUi != null)
                    {
                        alertUi.Show(L.Get("Alert.Invalid"));
                    }
                    return true;
                }

                return false;
            });

            isTouched = false;
        }
    }
}
