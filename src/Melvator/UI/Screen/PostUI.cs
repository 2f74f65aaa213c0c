/*
 * Drives the post screen. On Start it shows the gift coin balance, hides the post mail indicator,
 * fetches gift coin letters into the left page, and builds one slot per gift box reward in the
 * grid. Buying a gift box first checks the daily exchange limit and the coin balance locally, then
 * sends a buy action. On success the user's gift coin, exchange count and gift box items are
 * replaced with the server's values, the pelican delivery starts, and the screen closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Struct;
using CodeStage.AntiCheat.ObscuredTypes;

using Melvator;
using Melvator.UnityUtils;
using Melvator.UI;
using Melvator.Action;
using Melvator.Farm;
using Melvator.Response;
using Melvator.Data;
using Melvator.GameAction.GiftBox;
using Melvator.Model;
using Melvator.UI.Slot;
using Melvator.Types;
using Melvator.UI.Large;

namespace Melvator.UI.Screen
{
    public class PostUI : UIBase
    {
        public UIBook book;
        public UILabel LabelGiftCoin;
        public PostPage LeftPage;
        public UILabel LabelGiftBoxPrice;
        public UIGrid Grid;
        public PostSlot SlotPrefab;
        public UIScrollView ScrollView;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            UpdateGiftCoin();
            Init();

            InitGiftBox();
        }

        public void UpdateGiftCoin()
        {
            // Reads the currency with id "10500000"; the same id is checked as the price currency
            // in OnClickBuyGiftBox.
            LabelGiftCoin.text = User.Instance.GetCurrency("10500000").ToString();
        }

        private void InitGiftBox()
        {
            // Uses the same setting and default of 2000 as OnClickBuyGiftBox, so the label matches
            // the price that is checked.
            LabelGiftBoxPrice.text = SettingData.GetSettingValueAsInteger("GiftBoxExchangeRequiredCoin", 2000).ToString();

            JsonStore<GiftBoxData> giftBoxData = ConstData.Instance.GiftBox;
            int count = giftBoxData.Count;
            // i counts slots from 1 so the last one (i == count) can hide its separator line.
            int i = 0;
            foreach (KeyValuePair<string, GiftBoxData> gift in giftBoxData)
            {
                ++i;
                GameObject go = NGUITools.AddChild(this.Grid.gameObject, this.SlotPrefab.gameObject);
                go.SetActive(true);

                PostSlot postSlot = go.GetComponent<PostSlot>();
                if (postSlot != null)
                {
                    switch (gift.Value.RewardType)
                    {

                        case ObjectType.Item:
                        case ObjectType.Cash:
                        case ObjectType.Currency:
                        case ObjectType.Various:
                            // Item-like rewards use the item icon and localized item name; this
                            // one reward id also gets a fixed icon width of 67 before the icon is
                            // set.
                            if ("10400000".Equals(gift.Value.RewardId))
                            {
                                postSlot.IconDeco.width = 67;
                            }
                            UIHelper.SetItemIcon(postSlot.IconDeco, gift.Value.RewardId, 0.57f, true);
                            postSlot.LabelDetail.text = string.Format("{0}x{1}", L.Item(gift.Value.RewardId), gift.Value.RewardCount);
                            break;
                        // Facility rewards use the decoration icon and facility name; other reward
                        // types get an active slot with nothing filled in.
                        case ObjectType.Facility:
                            UIHelper.SetDecoIcon(postSlot.IconDeco, gift.Value.RewardId, 0.57f, false, false);
                            postSlot.LabelDetail.text = string.Format("{0}x{1}", L.Facility(gift.Value.RewardId), gift.Value.RewardCount);
                            break;
                    }
                }

                // The separator line shows after every slot except the last. For example, with 3
                // gifts, slots 1 and 2 show it and slot 3 hides it.
                if (postSlot.Line != null)
                {
                    if (i == count)
                    {
                        postSlot.Line.SetActive(false);
                    }
                    else
                    {
                        postSlot.Line.SetActive(true);
                    }
                }
            }
            // Reposition lays out the slots added above, and the scroll view is reset to show the
            // start of the list.
            Grid.Reposition();

            if (ScrollView != null)
            {
                ScrollView.ResetPosition();
            }
        }

        private void Init()
        {
            // Turns off the activity indicator on the farm's post mail object, if present, before
            // letters are fetched.
            if (Farm.Farm.Instance.PostMail != null)
            {
                Melvator.Farm.UIPost postMail = Farm.Farm.Instance.PostMail.GetComponent<Melvator.Farm.UIPost>();
                if (postMail != null)
                {
                    postMail.SetActiveIndicator(false);
                }
            }
            StartCoroutine(InitCoroutine());
        }

        private IEnumerator InitCoroutine()
        {
            // The loading indicator stays up until the fetch coroutine finishes, whatever its
            // result.
            UIManager.Instance.ShowIndicator();

            GiftCoinLetterFetchAction action = new GiftCoinLetterFetchAction(User.Instance.Context);

            var helper = new ActionHelper<ResponseGiftCoinLetterList>(action);
            yield return helper.StartCoroutine((response) =>
            {
                LeftPage.Init(response.UserInfoList);
                return true;
            });

            UIManager.Instance.HideIndicator();
        }

        public void OnClickBuyGiftBox()
        {
            // Compares the user's exchange count for the day with the configured maximum. At or
            // above it, a message naming the maximum is shown and nothing is sent.
            string maxCount = SettingData.GetSettingValue("GiftBoxExchangeMaxCountPerDay");
            if (User.Instance.GiftBoxExchangeMaxCountPerDay >= int.Parse(maxCount))
            {
                Melvator.UI.small.CommonUI.Show(L.Get("Title.GiftBoxExchange.Max"), L.Format("Text.GiftBoxExchange.Max", maxCount));
                return;
            }

            int price = SettingData.GetSettingValueAsInteger("GiftBoxExchangeRequiredCoin", 2000);
            // Coin is checked locally first, so a short balance gets an alert without a server
            // request; the server can still answer NotEnoughCoin.
            if (User.Instance.CheckCurrency("10500000", price) == false)
            {
                var alartUi = UIManager.Instance.Open<Melvator.UI.small.AlertUI>();
                if (alartUi != null)
                {
                    alartUi.Show(L.Get("Alert.NotEnoughCoin"));
                }
                return;
            }

            StartCoroutine(BuyGiftBox());
        }

        private IEnumerator BuyGiftBox()
        {
            UIManager.Instance.ShowIndicator();

            GiftBoxBuyAction action = new GiftBoxBuyAction(User.Instance.Context);
            action.GameObject = this.gameObject;

            var helper = new ActionHelper<ResponseGiftContent>(action);
            // Success path: the server's coin, exchange count and gift box contents replace the
            // local values before the pelican delivery, so UIPostBox later hands out these items.
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();

                var user = User.Instance;
                user.Info.GiftCoin = response.GiftCoin;
                user.GiftBoxExchangeMaxCountPerDay = response.GiftBoxExchangeMaxCountPerDay;
                user.GiftBoxItem = response.GiftBoxContent;

                Farm.Farm.Instance.pelican.Delivery();

                UpdateGiftCoin();
                Close();
                return true;

            }, (response) =>
            {
                // Failure path: hides the indicator, then handles NotEnoughCoin and
                // ExceedCountLimit with messages and returns true; any other result returns false.
                UIManager.Instance.HideIndicator();

                if (helper.Response.Result == ResultType.NotEnoughCoin)
                {
                    var alartUi = UIManager.Instance.Open<Melvator.UI.small.AlertUI>();
                    if (alartUi != null)
                    {
                        alartUi.Show(L.Get("Alert.NotEnoughCoin"));
                    }
                    return true;
                }
                else if (response.Result == ResultType.ExceedCountLimit)
                {
                    string maxCount = SettingData.GetSettingValue("GiftBoxExchangeMaxCountPerDay");
                    Melvator.UI.small.CommonUI.Show(L.Get("Title.GiftBoxExchange.Max"), L.Format("Text.GiftBoxExchange.Max", maxCount));
                    return true;
                }

                return false;
            });
        }

        public void OpenGiftCoinGuide()
        {
            UIManager.Instance.Open<GiftCoinGuideUI>();
        }
    }
}
