/*
 * Builds the level-up reward screen and grants the rewards it shows when the screen closes. Awake
 * fills the grid with slots in a fixed order: unlocked facilities, unlocked items, unlocked
 * decorations, then bonus items and bonus facilities. At the same time it records what the player
 * earns in earnItems and earnFacilities. Start lays out the grid, plays a jingle, pops the slots
 * in one after another and then slides in the button. Close runs Closing once, which raises the
 * earn events, refreshes quests during the tutorial, closes the screen and may follow up with a
 * story or an account-link prompt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Types;
using Melvator.Struct;
using Melvator.UI.Screen;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.Action;
using Melvator.Response;
using Melvator.GameAction.Quest;

namespace Melvator.UI.Large
{
    public class LevelUpUI : UIBase
    {
        public UILabel labelPrevLevel;
        public UILabel labelCurrLevel;
        public UILabel labelBtn;
        public TweenPosition BtnTweenPosition;
        public UIGrid grid;
        public GameObject slotPrefab;
        /// <summary>
        /// Every slot made by CreateSlot, in grid order; Start animates them in this order.
        /// </summary>
        private List<GameObject> slots;
        /// <summary>
        /// Item id mapped to count, filled by AddUnlockItem and AddBonus. Add throws if both supply
        /// the same id, so an id must not appear twice.
        /// </summary>
        private Dictionary<string, int> earnItems = new Dictionary<string, int>();
        /// <summary>
        /// Ids of bonus facilities; each raises one earn event on close.
        /// </summary>
        private List<string> earnFacilities = new List<string>();
        /// <summary>
        /// Set by the first Close, so the back button and a button press cannot start Closing
        /// twice.
        /// </summary>
        private bool isClose;
        /// <summary>
        /// Delay before the first slot appears. Start adds 0.3 s per slot and uses the result to
        /// time the button.
        /// </summary>
        private float delay = 1.4f;

        /// <summary>
        /// Back 버튼 오버라이드
        /// </summary>
        public override void OnBackBtn()
        {
            Close();
        }

        /// <summary>
        /// UI를 닫습니다. 가능할 경우 Animation도 같이 실행됩니다.
        /// </summary>
        public void Close()
        {
            if (!isClose)
            {
                this.isClose = true;
                StartCoroutine(Closing());
            }
        }

        private IEnumerator Closing()
        {
            // The indicator covers the screen while rewards are dispatched, which takes 0.2 s per
            // reward.
            UIManager.Instance.ShowIndicator();

            // Waits until every earn event has been raised, so rewards are handed out before the
            // screen goes away.
            yield return StartCoroutine(DispatchEvents());

            // 하단 패널 오픈 시에 서버로 만들 질의를 호출하지 않으면 튜토리얼의 다음 목표가 늦게 출력되는 문제가 발생
            if (Tutorial.Tutorial.Instance.IsEnable())
            {
                RequestQuestList();
            }

            // 루튼 레벨업 이벤트 확인하여 파티 출현시키기
            Farm.Farm.Instance.MelvatorManager.SetMelvatorParty();

            UIManager.Instance.HideIndicator();

            Farm.Farm.Instance.TryToShowAppReviewDialogForGlobal();

            // The screen is closed before the follow-up prompts below, which open as screens of
            // their own.
            UIManager.Instance.Close(this);

            // At max level the full-exp story is shown. Otherwise, at the level set by
            // "SuggestPlatformLinkLevel" (default 8), a guest on the global SDK who is logged into
            // neither Google nor Facebook gets the account-link warning.
            if (User.Instance.IsMaxLevel())
            {
                UI.Screen.StoryUI ui = UIManager.Instance.Open<UI.Screen.StoryUI>();
                if (null != ui)
                {
                    ui.Show("Story.FullExp.1");
                }
            }
            else if ((int)User.Instance.Info.Level == SettingData.GetSettingValueAsInteger("SuggestPlatformLinkLevel", 8))
            {
                if (SDKTypeUtil.GetSdkType() != SDKType.GLOBAL ||
                    Social.SocialPlugin.GetInstance(SocialType.GOOGLE).IsLoggedIn() ||
                    Social.SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn())
                {
                    // Ends the coroutine without showing the warning.
                    yield break;
                }

                Medium.WarningPlatformLinkUI ui = UIManager.Instance.Open<Medium.WarningPlatformLinkUI>();
                if (null != ui)
                {
                    ui.Init(L.Get("GuestWarning.Title"), L.Get("GuestWarning.Text.1"), false);
                }
            }
        }

        void Awake()
        {
            int level = User.Instance.Info.Level;
            // Assumes exactly one level was gained: at level 10 the labels read 9 and 10.
            labelPrevLevel.text = (level - 1).ToString();
            labelCurrLevel.text = level.ToString();

            slots = new List<GameObject>();

            // Only sales entries unlocked at exactly this level, excluding non-sale ones, feed the
            // facility and decoration slots.
            List<SalesInformationData> salesList = ConstData.Instance.SalesInformation.FindAll(x => x.UnlockLevel == level && x.ShopType != ShopType.NonSale);
            // The order of the calls below sets the order of the slots in the grid.
            SortSalesList(ref salesList);
            AddUnlockFacility(ref salesList);
            AddUnlockItem(level);
            AddUnlockDeco(ref salesList);
            AddBonus(level);
        }

        private void SortSalesList(ref List<SalesInformationData> salesList)
        {
            // Rank order for the slots. Types not in this list, such as FacilitySpecial, get index
            // -1 from FindIndex and so sort before Melvator.
            List<ShopType> shopTypeRank = new List<ShopType>
            {
                ShopType.Melvator,
                ShopType.Facility,
                ShopType.Livestock,
                ShopType.FruitTree,
                ShopType.UseDeco,
                ShopType.Deco,
                ShopType.RoadFence
            };

            // List.Sort is not stable, so entries with the same shop type may come out in any
            // order.
            salesList.Sort(delegate(SalesInformationData x, SalesInformationData y)
            {
                int idx1 = shopTypeRank.FindIndex(z => z == x.ShopType);
                int idx2 = shopTypeRank.FindIndex(z => z == y.ShopType);

                if (idx1 > idx2)
                {
                    return 1;
                }
                else if (idx1 < idx2)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
        }

        IEnumerator Start()
        {
            // Waits one frame so the slots added in Awake are in place before Reposition lays out
            // the grid, then one more frame before the animation starts.
            yield return null;

            grid.Reposition();

            yield return null;

            SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("jingle001_lvup.ogg");

            for(int i = 0; i < slots.Count; ++i)
            {
                // Each slot stays hidden at scale zero until its own tween starts.
                slots[i].transform.localScale = new Vector3(0, 0, 0);

                TweenScale tweenScale = slots[i].GetComponent<TweenScale>();
                tweenScale.GetComponent<TweenScale>().delay = delay;
                tweenScale.PlayForward();

                // With three slots, the delays are 1.4, 1.7 and 2.0 s, and delay ends at 2.3.
                delay += 0.3f;
            }

            // The button starts 0.5 s after the last slot: 2.3 - 0.3 + 0.5 = 2.5 s with three
            // slots, or 1.6 s with no slots.
            float btnDelay = delay - 0.3f + 0.5f;
            BtnTweenPosition.delay = btnDelay;
            BtnTweenPosition.PlayForward();
        }

        /// <summary>
        /// Instantiates and activates a slot, parents it under the grid and records it in slots.
        /// The prefab must carry both LevelUpSlot and TweenScale.
        /// </summary>
        private Slot.LevelUpSlot CreateSlot()
        {
            GameObject obj = GameObject.Instantiate(slotPrefab);
            obj.SetActive(true);
            grid.AddChild( obj.transform );
            slots.Add( obj );

            return obj.GetComponent<Slot.LevelUpSlot>();
        }

        private void AddUnlockFacility(ref List<SalesInformationData> salesList )
        {
            foreach(SalesInformationData sales in salesList)
            {
                // Only buildable types get a slot here; decorations are left to AddUnlockDeco.
                // These entries are shown but not granted.
                if(sales.ShopType != ShopType.Facility && sales.ShopType != ShopType.FruitTree && sales.ShopType != ShopType.Livestock &&
                    sales.ShopType != ShopType.Melvator && sales.ShopType != ShopType.FacilitySpecial)
                {
                    continue;
                }
                Slot.LevelUpSlot slot = CreateSlot();
                if(slot.iconNew != null)
                {
                    slot.iconNew.SetActive(true);
                }
                // Facility icons use zoom 0.7 for the field id and 0.8 otherwise, Melvator 0.75,
                // and fruit trees and livestock 1.0.
                float zoom = 1.0f;
                if (sales.ShopType == ShopType.Facility || sales.ShopType == ShopType.FacilitySpecial)
                {
                    zoom = sales.ObjectId == Define.FieldId ? 0.7f : 0.8f;
                }

                zoom = sales.ShopType == ShopType.Melvator ? 0.75f : zoom;

                UIHelper.SetFacilityIcon(slot.iconItem, sales.ObjectId, zoom);
                slot.labelCount.text = string.Empty;
                // A count is shown only for the field and for livestock, and only when above one:
                // MaxCount 3 shows "+3", while 1 shows nothing.
                if(sales.ObjectId.Equals(Define.FieldId) || sales.ShopType == ShopType.Livestock)
                {
                    slot.labelCount.text = (sales.MaxCount > 1) ? string.Format("+{0}", sales.MaxCount) : string.Empty;
                }
            }
        }

        private void AddUnlockDeco(ref List<SalesInformationData> salesList)
        {
            foreach (SalesInformationData sales in salesList)
            {
                if (sales.ShopType != ShopType.Deco && sales.ShopType != ShopType.RoadFence && sales.ShopType != ShopType.UseDeco)
                {
                    continue;
                }
                Slot.LevelUpSlot slot = CreateSlot();
                if (slot.iconNew != null)
                {
                    slot.iconNew.SetActive(true);
                }

                // Landmark decorations use the highest PrefabIdx among their Landmark entries,
                // starting from 1, so entries 1, 2 and 3 give 3. Other decorations use the plain
                // facility icon.
                bool isLandmark = false;
                if (ConstData.Instance.Facility.ContainsKey(sales.ObjectId) && ConstData.Instance.Facility[sales.ObjectId].DecoType == DecoType.Landmark)
                {
                    var landmark = ConstData.Instance.Landmark.FindAll(t => t.DataId == sales.ObjectId);
                    if (null != landmark)
                    {
                        int idx = 1;
                        for (int j = 0; j < landmark.Count; ++j)
                        {
                            if (landmark[j].PrefabIdx > idx)
                            {
                                idx = landmark[j].PrefabIdx;
                            }
                        }

                        isLandmark = true;
                        UIHelper.SetDecoIcon(slot.iconItem, sales.ObjectId, idx);
                    }
                }

                if (false == isLandmark)
                {
                    UIHelper.SetFacilityIcon(slot.iconItem, sales.ObjectId, 1.0f);
                }
                slot.labelCount.text = string.Empty;
            }
        }

        private void AddUnlockItem(int level)
        {
            // Free amount given for each newly unlocked vegetable or feed item, read from the
            // "FreeCountByUnlockLevel" setting with a default of 6.
            int count = SettingData.GetSettingValueAsInteger("FreeCountByUnlockLevel", 6);
            foreach (var itemData in ConstData.Instance.Item)
            {
                if (itemData.Value.UnlockLevel != level)
                {
                    continue;
                }

                // Items that have an ItemMapping entry get no slot.
                if (ConstData.Instance.ItemMapping.ContainsKey(itemData.Key))
                {
                    continue;
                }

                Slot.LevelUpSlot slot = CreateSlot();
                if (slot.iconNew != null)
                {
                    slot.iconNew.SetActive(true);
                }

                UIHelper.SetItemIcon(slot.iconItem, itemData.Value.Id, 0.9f);
                slot.labelCount.text = string.Empty;
                // Only vegetables and feed get the free count and are granted on close; other
                // unlocked items are only shown.
                if (itemData.Value.Type == ItemType.Vegetable || itemData.Value.Type == ItemType.LivestockFeed)
                {
                    slot.labelCount.text = string.Format("+{0}", count);
                    earnItems.Add(itemData.Value.Id, count);
                }
            }
        }

        private void AddBonus(int level)
        {
            PlayerData data;
            // A level with no PlayerData entry gets no bonus slots.
            if (!ConstData.Instance.Player.TryGetValue(level, out data))
            {
                return;
            }

            if (null != data.BonusItems)
            {
                foreach (CountData countData in data.BonusItems)
                {
                    Slot.LevelUpSlot slot = CreateSlot();
                    if (slot.iconNew != null)
                    {
                        // Bonus slots never show the new mark, unlike unlock slots.
                        slot.iconNew.SetActive(false);
                    }

                    UIHelper.SetItemIcon(slot.iconItem, countData.DataId, 1.0f);
                    // Counts above one are shown as "+N", and every count is granted on close.
                    slot.labelCount.text = (countData.Count > 1) ? string.Format("+{0}", countData.Count) : string.Empty;
                    earnItems.Add(countData.DataId, countData.Count);
                }
            }

            if (null != data.BonusFacilityIds)
            {
                foreach (string facilityId in data.BonusFacilityIds)
                {
                    Slot.LevelUpSlot slot = CreateSlot();
                    if (slot.iconNew != null)
                    {
                        slot.iconNew.SetActive(false);
                    }
                    
                    // The field bonus uses zoom 0.9 and other facilities 0.625. Each facility id
                    // is granted once and always shows "+1".
                    float zoom = facilityId.Equals(Define.FieldId) ? 0.9f : 0.625f;

                    UIHelper.SetFacilityIcon(slot.iconItem, facilityId, zoom);
                    slot.labelCount.text = string.Format("+1");
                    earnFacilities.Add(facilityId);
                }
            }
        }

        private IEnumerator DispatchEvents()
        {
            // Items are raised first, then facilities, 0.2 s apart, each with this screen as the
            // sender.
            foreach (var event_item in this.earnItems)
            {
                Farm.User.Instance.EventEarnItem(this.gameObject, event_item.Key, event_item.Value);
                yield return new WaitForSeconds(0.2f);
            }

            foreach (string id in this.earnFacilities)
            {
                GameEvent.GameEvent.OnDecoEarn(this.gameObject, new GameEvent.CommonEventArgs(id));

                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// 루튼으로 오더 확인
        /// </summary>
        private void RequestQuestList()
        {
            // Asks the server for the quest list at the current level. The callback rebuilds the
            // quest index by "Type" and creates the user's quests. Closing does not wait for the
            // reply.
            QuestListAction action = new QuestListAction(Farm.User.Instance.Context, Farm.User.Instance.Info.Level);
            ActionHelper<ResponseQuestList> act = new ActionHelper<ResponseQuestList>(action);
            action.GameObject = this.gameObject;
            act.StartCoroutine(
                delegate (ResponseQuestList res)
                {
                    ConstData.Instance.Quest.CreateIndex("Type");

                    Farm.User.Instance.CreateQuest();
                    return true;
                }
            );
        }
    }
}
