/*
 * Displays the details of one active quest and links each unfinished mission to a place in the
 * game where the player can work on it. Show stores the quest type as reuse data. When the object
 * is enabled, Open waits a frame and reads that data. It checks the type against the user's quests
 * and ConstData, then fills the portrait, the description balloon, the mission slots, the rewards
 * and the buttons. CheckShortcut sets either the OK button (quest complete) or a shortcut button
 * whose handler depends on the mission type. The handlers read the shared QuestType, QuestId and
 * missionParamId. OnClose resets the widgets, refreshes the farm quest list and closes the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.GameAction.Quest;
using Melvator.Action;
using Melvator.Response;
using Melvator.Tutorial;

namespace Melvator.UI.Large
{
    /// <summary>
    /// Popup built on ReusableUI. Its content comes from the QuestUIReuseData that Show adds, and
    /// it is rebuilt by Open every time the object is enabled.
    /// </summary>
    public class QuestUI : ReusableUI
    {
        public ProgressLabel labelBalloon;

        /// <summary>
        /// Slots match data.Missions by index. Null entries are skipped, and slots beyond the
        /// mission count are hidden in Open.
        /// </summary>
        public QuestMissionSlot[] missionSlots;
        public UILabel labelRewardGameMoney;
        public UILabel labelRewardExp;
        public UILabel labelRewardItem;

        public UISprite rewardItemIcon;
        public UILabel labelBtn;
        public UIGrid gridReward;
        public UIButton btnOk;
        public UIButton btnShortcut;

        public Transform Portraits;

        public GameObject CloseBtnContainer;

        /// <summary>
        /// QuestType and QuestId are filled in Open. OnOk, CompleteAndClose, OnReplay and the
        /// shortcut handlers read them.
        /// </summary>
        public string QuestType { get; set; }
        public string QuestId { get; set; }
        /// <summary>
        /// Set in Open from CheckQuestComplete. It decides between the OK and shortcut buttons,
        /// whether the close container shows, and whether OnOk completes the quest or only closes.
        /// </summary>
        public bool IsComplete { get; set; }

        /// <summary>
        /// ParamId of the mission most recently passed to CheckShortcut. Open calls CheckShortcut
        /// once per visible mission, so the shortcut handlers use the parameter of the last
        /// mission.
        /// </summary>
        private string missionParamId;
        /// <summary>
        /// Copied from Show's clear argument. When true, OnClose also drops the reuse data and the
        /// pushed QuestUI entries.
        /// </summary>
        private bool clearPushedUI;

        /// <summary>
        /// The back button uses the same teardown as the close button, so the quest list refresh
        /// and the widget reset happen on both paths.
        /// </summary>
        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            // Only a UI opened with Show(type, true) clears its reuse data and pushed QuestUI
            // entries. Otherwise the stored data stays available for a later open.
            if (clearPushedUI)
            {
                ClearReuseData();
                UIManager.Instance.ClearPushed<QuestUI>();
            }

            // Each slot is cleared so a reused instance does not show the previous quest's
            // missions before Open fills it again.
            for (int i = 0; i < missionSlots.Length; ++i)
            {
                QuestMissionSlot slot = missionSlots[i];
                if (null == slot)
                {
                    continue;
                }

                slot.Clear();
            }

            labelRewardGameMoney.text = string.Empty;
            labelRewardExp.text = string.Empty;
            labelRewardItem.text = string.Empty;
            Portraits.gameObject.SetActive(false);
            labelBalloon.gameObject.SetActive(false);
            // Both buttons are hidden here, so if the next quest has no missions (CheckShortcut is
            // then not called) they stay hidden.
            btnOk.gameObject.SetActive(false);
            btnShortcut.gameObject.SetActive(false);

            FarmUI farmUI = FarmUI.Instance;
            // The farm quest list is refreshed on every close so it reflects a completion or
            // progress change made while the popup was open.
            farmUI.questList.UpdateQuest();

            UIManager.Instance.Close(this);
        }

        public void OnOk()
        {
            // A complete quest is claimed through a coroutine; an incomplete one just closes,
            // because OK is only shown when IsComplete is true.
            if (IsComplete)
            {
                StartCoroutine(CompleteAndClose());
            }
            else
            {
                OnClose();
            }
        }

        /// <summary>
        /// Checks again that the user's quest of this type still has the id that was displayed. If
        /// it does not, the method only closes. The completion action is started through
        /// ActionHelper and not awaited, so OnClose runs right after it starts.
        /// </summary>
        private IEnumerator CompleteAndClose()
        {
            User user = User.Instance;
            if (user.Quests.ContainsKey(QuestType) == false || user.Quests[QuestType].Id != QuestId)
            {
                OnClose();
                yield break;
            }

            QuestCompleteAction action = new QuestCompleteAction(user.Context, QuestType, false);
            action.GameObject = gameObject;
            ActionHelper<ResponseBase> started = new ActionHelper<ResponseBase>(action, false, false);
            started.StartCoroutine();

            OnClose();
        }

        /// <summary>
        /// Closes this popup, plays the quest's story, and pushes a new QuestUI for the same type.
        /// Show is passed clear false, so existing reuse data is kept and the new data is appended.
        /// </summary>
        public void OnReplay()
        {
            OnClose();

            // For example, QuestId "2001" gives the story key "Story.Quest.2001".
            string storyId = string.Format("Story.Quest.{0}", QuestId);
            StoryUI storyUI = UIManager.Instance.Open<StoryUI>();
            if (storyUI != null)
            {
                storyUI.Show(storyId);
            }

            QuestUI ui = UIManager.Instance.Push<QuestUI>();
            if (ui != null)
            {
                ui.Show(QuestType, false);
            }
        }

        /// <summary>
        /// Must be called before the UI is enabled, because Open reads the reuse data added here.
        /// With clear true, older entries are removed first, so GetReuseData returns this type.
        /// </summary>
        public void Show(string type, bool clear)
        {
            clearPushedUI = clear;
            if (clear) {
                ClearReuseData();
            }
            AddReuseData(new QuestUIReuseData {QuestType = type});
        }

        /// <summary>
        /// Runs each time a reused instance becomes active, so the content is rebuilt from the
        /// current user and quest data on every open.
        /// </summary>
        void OnEnable()
        {
            StartCoroutine(Open());
        }

        private IEnumerator Open()
        {
            yield return null; // Delay

            FarmUI farmUI = FarmUI.Instance;
            // The farm quest list is refreshed before User.Instance.Quests is read below.
            farmUI.questList.UpdateQuest();

            // If no QuestUIReuseData is found (Show was not called, or the data is of another
            // type), the popup closes.
            QuestUIReuseData reuseData = GetReuseData() as QuestUIReuseData;
            if (reuseData == null)
            {
                OnClose();
                yield break;
            }

            QuestType = reuseData.QuestType;

            var user = User.Instance;
            // The quest of this type may already have been completed or replaced since Show was
            // called, so a missing entry closes the popup.
            if (user.Quests.ContainsKey(QuestType) == false)
            {
                OnClose();
                yield break;
            }

            var quest = user.Quests[QuestType];
            QuestId = quest.Id;
            // The quest id must be in ConstData, because its missions, rewards and portrait come
            // from there.
            if (ConstData.Instance.Quest.ContainsKey(quest.Id) == false)
            {
                OnClose();
                yield break;
            }

            if (!ConstData.Instance.Quest.ContainsKey(QuestId))
            {
                OnClose();
                yield break;
            }

            QuestData data = ConstData.Instance.Quest[QuestId];
            // The popup closes if the quest changed under this type or its reward was already
            // received, so a quest that has been claimed is not shown again.
            if ( user.Quests.ContainsKey(QuestType) == false || QuestId != user.Quests[QuestType].Id || user.Quests[QuestType].RewardReceived == true)
            {
                OnClose();
                yield break;
            }
            // Must be computed before the mission loop, because CheckShortcut reads IsComplete to
            // choose between OK and the shortcut.
            IsComplete = User.Instance.CheckQuestComplete(QuestType, false);
            
            SetNpcIcon(data.Portrait);
            
            string questDescKey = string.Format("Quest.{0}.Desc", QuestId);
            labelBalloon.gameObject.SetActive(true);
            labelBalloon.Show(L.Get(questDescKey));

            for (int i = 0; i < missionSlots.Length; ++i)
            {
                QuestMissionSlot slot = missionSlots[i];
                if (null == slot)
                {
                    continue;
                }
                
                // For example, with 4 slots and 3 missions, slots 0 to 2 are shown and filled, and
                // slot 3 is hidden.
                slot.gameObject.SetActive(i < data.Missions.Count);
                if (i < data.Missions.Count)
                {
                    QuestMissionData missionData = data.Missions[i];
                    // The progress count comes from the user's state for this quest type and
                    // mission index, not from the const data.
                    int count = User.Instance.GetQuestMissionCount(QuestType, i);
                    slot.SetData(missionData, count);
                    
                    // Each call rewrites the buttons and missionParamId, so the last visible
                    // mission decides where the shortcut leads.
                    CheckShortcut(missionData);
                }
            }

            labelRewardGameMoney.text = data.RewardGameMoney.ToString();
            labelRewardExp.text = data.RewardExp.ToString();

            // The item reward shows only when it has an id and a positive count. The grid then
            // uses 160-wide cells to make room for the extra column. Without it, the remaining
            // cells get 260.
            if (!string.IsNullOrEmpty(data.RewardItemId) && data.RewardItemCount > 0)
            {
                labelRewardItem.gameObject.SetActive(true);
                labelRewardItem.text = data.RewardItemCount.ToString();
                UIHelper.SetItemIcon(rewardItemIcon, data.RewardItemId, 0.6f);
                if (null != gridReward)
                {
                    gridReward.cellWidth = 160f;
                }
            }
            else
            {
                labelRewardItem.gameObject.SetActive(false);
                if (null != gridReward)
                {
                    gridReward.cellWidth = 260f;
                }
            }

            if (null != gridReward)
            {
                // Reposition applies the new cell width and the item label's active state to the
                // layout.
                gridReward.Reposition();
            }

            if (null != CloseBtnContainer)
            {
                // The close container is visible only while the quest is incomplete. A complete
                // quest is left through OK or the back button.
                CloseBtnContainer.SetActive(!IsComplete);
            }

            // One more frame passes after the content is built before the farm UI is hidden.
            yield return null;

            FarmUI farmUIHide = FarmUI.Instance;
            farmUIHide.Hide();
        }

        /// <summary>
        /// Opens the shop tab that matches the facility's type and focuses the facility in it.
        /// Unknown ids return without touching the shop. Types not listed here set the focus but
        /// open no shop.
        /// </summary>
        private void OpenShop(string facilityId)
        {
            if (ConstData.Instance.Facility.ContainsKey(facilityId) == false)
            {
                return;
            }

            FarmUI farmUI = FarmUI.Instance;
            // FocusItemId is set before ShowShop so the opened tab can focus this facility.
            farmUI.bottom.shop.FocusItemId = facilityId;

            FacilityData facilityData = ConstData.Instance.Facility[facilityId];
            if (facilityData.Type == FacilityType.Field || facilityData.Type == FacilityType.Factory)
            {
                farmUI.ShowShop(ShopType.Facility);
            }
            else if (facilityData.Type == FacilityType.Cage)
            {
                farmUI.ShowShop(ShopType.Livestock);
            }
            else if (facilityData.Type == FacilityType.Livestock)
            {
                farmUI.ShowShop(ShopType.Livestock);

                // For livestock, StrParams[0] holds the DataId of the cage that houses it. The
                // camera goes to the first cage with that id that is not full, or does not move if
                // all are full.
                if (facilityData.StrParams.Count > 0)
                {
                    foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
                    {
                        Cage cage = iter.Value as Cage;
                        if (null == cage || cage.DataId != facilityData.StrParams[0])
                        {
                            continue;
                        }

                        if (cage.IsFull)
                        {
                            continue;
                        }

                        // The target is the local point (-2, 0, -2) of the cage, moved into world
                        // space, not the cage's origin.
                        MainCamera.Instance.MoveTo(cage.transform.TransformPoint(-2f, 0f, -2f), 1f);
                        break;
                    }
                }
            }
            else if (facilityData.Type == FacilityType.FruitTree || facilityData.Type == FacilityType.FruitBush)
            {
                farmUI.ShowShop(ShopType.FruitTree);
            }
            else if (facilityData.Type == FacilityType.Deco)
            {
                farmUI.ShowShop(ShopType.Deco);
            }
            else if (facilityData.Type == FacilityType.Melvator)
            {
                farmUI.ShowShop(ShopType.Melvator);
            }
        }

        /// <summary>
        /// Activates only the child whose name equals the portrait name. If no child matches, the
        /// container is active but every portrait is hidden.
        /// </summary>
        private void SetNpcIcon(string childName)
        {
            if (Portraits == null)
            {
                return;
            }

            Portraits.gameObject.SetActive(true);
            for (int i = 0; i < Portraits.childCount; i++)
            {
                Transform portraitImg = Portraits.GetChild(i);
                portraitImg.gameObject.SetActive(portraitImg.name.Equals(childName));
            }
        }

        /// <summary>
        /// OK and the shortcut are mutually exclusive. OK is shown only for a complete quest.
        /// Otherwise the shortcut's listeners are cleared before one handler is added, so repeated
        /// calls per mission do not stack handlers.
        /// </summary>
        private void CheckShortcut(QuestMissionData missionData)
        {
            btnOk.gameObject.SetActive(IsComplete);
            
            if (IsComplete)
            {
                btnShortcut.gameObject.SetActive(false);
                return;
            }
            
            btnShortcut.gameObject.SetActive(true);

            btnShortcut.onClick.Clear();

            missionParamId = missionData.ParamId;

            // While visiting another farm, the shortcut goes home whatever the mission type, since
            // the other handlers work on the farm that is loaded.
            if (User.Instance.IsVisiting)
            {
                btnShortcut.onClick.Add(new EventDelegate(Home));
            }
            else if (missionData.Type == MissionType.ItemGather)
            {
                btnShortcut.onClick.Add(new EventDelegate(ItemGather));
            }
            else if (missionData.Type == MissionType.FacilityCount || missionData.Type == MissionType.LivestockCount)
            {
                btnShortcut.onClick.Add(new EventDelegate(FacilityCount));
            }
            else if (missionData.Type == MissionType.BoardQuestComplete)
            {
                btnShortcut.onClick.Add(new EventDelegate(BoardQuestComplete));
            }
            else if (missionData.Type == MissionType.DestroyObstacle)
            {
                btnShortcut.onClick.Add(new EventDelegate(DestroyObstacle));
            }
            else if (missionData.Type == MissionType.ItemProduce)
            {
                btnShortcut.onClick.Add(new EventDelegate(ItemProduce));
            }
            else if (missionData.Type == MissionType.VisitFarmQuest) 
            {
                btnShortcut.onClick.Add(new EventDelegate(VisitFarmQuest));
            }
            else if (missionData.Type == MissionType.DecoBuy) 
            {
                btnShortcut.onClick.Add(new EventDelegate(DecoBuy));
            }
            else if (missionData.Type == MissionType.RoadsideShopAdvertise) 
            {
                btnShortcut.onClick.Add(new EventDelegate(RoadsideShopAdvertise));
            }
            else if (missionData.Type == MissionType.ItemRequest) 
            {
                btnShortcut.onClick.Add(new EventDelegate(ItemRequest));
            }
            else if (missionData.Type == MissionType.GachaUse) 
            {
                btnShortcut.onClick.Add(new EventDelegate(GachaUse));
            }
            else if (missionData.Type == MissionType.Follow) 
            {
                btnShortcut.onClick.Add(new EventDelegate(Follow));
            }
            else if (missionData.Type == MissionType.CommentChange) 
            {
                btnShortcut.onClick.Add(new EventDelegate(CommentChange));
            }
            else if (missionData.Type == MissionType.BoardWrite) 
            {
                btnShortcut.onClick.Add(new EventDelegate(BoardWrite));
            }
            else if (missionData.Type == MissionType.AdvComplete) 
            {
                btnShortcut.onClick.Add(new EventDelegate(AdvComplete));
            }
            else if (missionData.Type == MissionType.AdvHelp) 
            {
                btnShortcut.onClick.Add(new EventDelegate(AdvHelp));
            }
            else if (missionData.Type == MissionType.DecoMove) 
            {
                btnShortcut.onClick.Add(new EventDelegate(DecoMove));
            }
            else if (missionData.Type == MissionType.FruitTreeBuy) 
            {
                btnShortcut.onClick.Add(new EventDelegate(FruitTreeBuy));
            }
            else if (missionData.Type == MissionType.LivestockFeed) 
            {
                btnShortcut.onClick.Add(new EventDelegate(LivestockFeed));
            }
            else if (missionData.Type == MissionType.FarmExpand) 
            {
                btnShortcut.onClick.Add(new EventDelegate(FarmExpand));
            }
            else if (missionData.Type == MissionType.WarehouseExpand) 
            {
                btnShortcut.onClick.Add(new EventDelegate(WarehouseExpand));
            }
            else if (missionData.Type == MissionType.RepairFacility) 
            {
                btnShortcut.onClick.Add(new EventDelegate(FacilityRepair));
            }
            else if (missionData.Type == MissionType.MelvatorFeed) 
            {
                btnShortcut.onClick.Add(new EventDelegate(MelvatorFeed));
            }
            else
            {
                // Mission types with no handler hide the shortcut. OnClose is still added below,
                // but a hidden button is not clicked.
                btnShortcut.gameObject.SetActive(false);
            }

            // OnClose is added after the handler, so the handler runs first and then the popup
            // closes.
            btnShortcut.onClick.Add(new EventDelegate(OnClose));
        }

        private void Home()
        {   
            FarmUI farmUI = FarmUI.Instance;
            farmUI.OnClickHome();
        }

        /// <summary>
        /// Looks for a facility of the item's producing type whose first production entry is this
        /// item. If none is found, it falls back to any facility of that type, and if there is
        /// still none, the camera does not move.
        /// </summary>
        private void ItemGather()
        {
            if (ConstData.Instance.Item.ContainsKey(missionParamId) == false)
            {
                return;
            }

            Facility producingFacility = null;
            ItemData itemData = ConstData.Instance.Item[missionParamId];
            foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
            {
                // For example, a facility of the right type with an empty Producing list, or one
                // producing another item first, is skipped in this first pass.
                if (null == iter.Value || iter.Value.DataId != itemData.FacilityId || iter.Value.Model.Producing.Count == 0 || iter.Value.Model.Producing[0] != missionParamId)
                {
                    continue;
                }

                producingFacility = iter.Value;
                break;
            }
            
            if (null == producingFacility)
            {
                foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
                {
                    if (null == iter.Value || iter.Value.DataId != itemData.FacilityId)
                    {
                        continue;
                    }

                    producingFacility = iter.Value;
                    break;
                }
            }

            if (null == producingFacility)
            {
                return;
            }

            MainCamera.Instance.MoveTo(producingFacility.transform.position, 1f);
        }

        /// <summary>
        /// The mission parameter is passed to OpenShop as a facility id.
        /// </summary>
        private void FacilityCount()
        {
            OpenShop(missionParamId);
        }

        /// <summary>
        /// With no board object on the farm, the board quest UI opens directly. Otherwise the
        /// camera moves to the board, and a press followed by a click is sent to its UIFacility as
        /// if the player had tapped it.
        /// </summary>
        private void BoardQuestComplete()
        {
            if (Farm.Farm.Instance.Board == null)
            {
                BoardQuestUI ui = UIManager.Instance.Open<BoardQuestUI>();
                if (null != ui)
                {
                    ui.Show();
                }
                return;
            }

            MainCamera.Instance.MoveTo(Farm.Farm.Instance.Board.transform.position, 1f);
            UIFacility board = Farm.Farm.Instance.Board.GetComponent<UIFacility>();
            board.OnPress(true);
            board.OnClick();
        }

        /// <summary>
        /// For quests whose id starts with "105" and whose first mission destroys an obstacle, the
        /// tutorial check runs first. The camera then goes to one matching obstacle.
        /// </summary>
        private void DestroyObstacle()
        {
            QuestData data;
            if (ConstData.Instance.Quest.TryGetValue(QuestId, out data) == true)
            {
                if (data.Id.StartsWith("105") == true)
                {
                    if (data.Missions != null && data.Missions.Count > 0)
                    {
                        if (data.Missions[0].Type == MissionType.DestroyObstacle)
                        {
                            Tutorial.Tutorial.Instance.CheckDestroyObstacleTutorial();
                        }
                    }
                }
            }

            Facility targetObstacle = null;
            foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
            {
                Facility obstacle = iter.Value;
                if (obstacle == null)
                {
                    continue;
                }

                if (obstacle.DataId != missionParamId)
                {
                    continue;
                }

                // Obstacles for which IsLandable returns false are skipped.
                if (User.Instance.IsLandable(obstacle.Col, obstacle.Row, obstacle.ColSize, obstacle.RowSize, obstacle.ObjectId, obstacle.Data) == false)
                {
                    continue;
                }

                // Picks the lowest Row and breaks ties with the highest Col. For example, among
                // (row 3, col 2), (row 3, col 5) and (row 4, col 0), the one at row 3, col 5 is
                // chosen.
                if (targetObstacle == null || obstacle.Row < targetObstacle.Row || (obstacle.Row == targetObstacle.Row && obstacle.Col > targetObstacle.Col))
                {
                    targetObstacle = obstacle;
                }
            }

            if (targetObstacle != null)
            {
                MainCamera.Instance.MoveTo(targetObstacle.transform.position, 1f);
            }
        }

        /// <summary>
        /// Moves to the first facility that produces the item. If the farm has none, it opens the
        /// shop for that facility instead.
        /// </summary>
        private void ItemProduce()
        {
            if (ConstData.Instance.Item.ContainsKey(missionParamId) == false)
            {
                return;
            }

            ItemData itemData = ConstData.Instance.Item[missionParamId];
            foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (iter.Value.DataId != itemData.FacilityId)
                {
                    continue;
                }

                MainCamera.Instance.MoveTo(iter.Value.transform.position, 1f);
                return;
            }

            OpenShop(itemData.FacilityId);
        }

        /// <summary>
        /// The friends UI opens on the Follow tab.
        /// </summary>
        private void VisitFarmQuest()
        {
            FriendsUI friendsUI = UIManager.Instance.Open<FriendsUI>();
            if (friendsUI != null)
            {
                friendsUI.SelectTab(FriendsUITab.Follow);
            }
        }

        private void DecoBuy()
        {
            FarmUI farmUI = FarmUI.Instance;
            farmUI.ShowShop(ShopType.Deco);
        }

        /// <summary>
        /// Same pattern as the board: with no roadside shop object its UI opens directly; otherwise
        /// the camera moves there and a tap is sent to its UIFacility.
        /// </summary>
        private void RoadsideShopAdvertise()
        {
            GameObject roadsideShop = Farm.Farm.Instance.RoadsideShop;
            if (null == roadsideShop)
            {
                RoadSideShopUI ui = UIManager.Instance.Open<RoadSideShopUI>();
                if (null != ui)
                {
                    ui.Show();
                }
                return;
            }

            MainCamera.Instance.MoveTo(roadsideShop.transform.position, 1f);
            UIFacility ui2 = roadsideShop.GetComponent<UIFacility>();
            ui2.OnPress(true);
            ui2.OnClick();
        }

        /// <summary>
        /// Same lookup as ItemProduce: the producing facility if one exists, otherwise the shop for
        /// it.
        /// </summary>
        private void ItemRequest()
        {
            if (ConstData.Instance.Item.ContainsKey(missionParamId) == false)
            {
                return;
            }

            ItemData itemData = ConstData.Instance.Item[missionParamId];
            foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (iter.Value.DataId != itemData.FacilityId)
                {
                    continue;
                }

                MainCamera.Instance.MoveTo(iter.Value.transform.position, 1f);
                return;
            }

            OpenShop(itemData.FacilityId);
        }

        /// <summary>
        /// Does nothing below the unlock level. Otherwise it jumps to the placed gacha facility and
        /// clicks it, or opens GachaUI when none is placed.
        /// </summary>
        private void GachaUse()
        {
            int unlockLevel = CommonHelper.GetUnlockLevel(Define.GachaId);
            if ((int) User.Instance.Info.Level < unlockLevel)
            {
                return;
            }

            // When nothing matches, FirstOrDefault returns a default pair whose Value is null, so
            // the next line yields a null target instead of throwing.
            KeyValuePair<string, Facility> iter = Farm.Farm.Instance.Terrain.Facilities.Where(x => x.Value.DataId == Define.GachaId).FirstOrDefault();
            GameObject target = iter.Value != null ? iter.Value.gameObject : null;
            if (target == null)
            {
                UIManager.Instance.Open<GachaUI>();
                return;
            }

            MainCamera.Instance.MoveTo(target.transform.position, 1f);
            BasicObj basicObj = target.GetComponent<BasicObj>();
            if (basicObj != null)
            {
                basicObj.OnClickFromOther();
            }
        }

        /// <summary>
        /// The friends UI opens on the Recommend tab.
        /// </summary>
        private void Follow()
        {
            FriendsUI friendsUI = UIManager.Instance.Open<FriendsUI>();
            if (friendsUI != null)
            {
                friendsUI.SelectTab(FriendsUITab.Recommend);
            }
        }

        /// <summary>
        /// Opens the profile and shows the comment indicator.
        /// </summary>
        private void CommentChange()
        {
            ProfileUI profileUI = UIManager.Instance.Open<ProfileUI>();
            if (profileUI != null)
            {
                profileUI.ShowCommentIndicator();
            }
        }

        /// <summary>
        /// The friends UI opens on the Follow tab.
        /// </summary>
        private void BoardWrite()
        {
            FriendsUI friendsUI = UIManager.Instance.Open<FriendsUI>();
            if (friendsUI != null)
            {
                friendsUI.SelectTab(FriendsUITab.Follow);
            }
        }

        /// <summary>
        /// With no AdvQuest, a floating message is shown. Otherwise the main UI opens while the
        /// quest is in progress, and the wait UI opens when it is not.
        /// </summary>
        private void AdvComplete()
        {
            if( null == User.Instance.AdvQuest)
            {
                FloatingMessage.Create(L.Get("Adv.Wait.Come"));
                return;
            }

            if(User.Instance.AdvQuest.IsInProgress() == true)
            {
                UIManager.Instance.Open<AdvMainUI>();
            }
            else
            {
                UIManager.Instance.Open<AdvWaitUI>();
            }
        }

        /// <summary>
        /// The friends UI opens on the Help tab.
        /// </summary>
        private void AdvHelp()
        {
            FriendsUI friendsUI = UIManager.Instance.Open<FriendsUI>();
            if (friendsUI != null)
            {
                friendsUI.SelectTab(FriendsUITab.Help);
            }
        }

        /// <summary>
        /// The tutorial check runs first, then the camera moves to the first Deco facility found.
        /// With no deco on the farm the camera does not move.
        /// </summary>
        private void DecoMove()
        {
            Tutorial.Tutorial.Instance.CheckBuildingMoveTutorial();
            foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (iter.Value.Data.Type != FacilityType.Deco)
                {
                    continue;
                }

                MainCamera.Instance.MoveTo(iter.Value.transform.position, 1f);
                return;
            }
        }

        /// <summary>
        /// The mission parameter is passed to OpenShop as a facility id.
        /// </summary>
        private void FruitTreeBuy()
        {
            OpenShop(missionParamId);
        }

        private void LivestockFeed()
        {
            string livestockId = string.Empty;
            // Four fixed mission parameter values map to cage ids from Define. Any other value
            // leaves livestockId empty and the method returns.
            switch (missionParamId)
            {
            case "20400010":
                livestockId = Define.ChickenCageId;
                break;
            case "20400020":
                livestockId = Define.CowCageId;
                break;
            case "20400030":
                livestockId = Define.BeeCageId;
                break;
            case "20400040":
                livestockId = Define.PigCageId;
                break;
            }
            
            if (string.IsNullOrEmpty(livestockId))
            {
                return;
            }
            
            foreach (var iter in Farm.Farm.Instance.Terrain.Facilities)
            {
                Cage cage = iter.Value as Cage;
                if (null == cage || cage.DataId != livestockId)
                {
                    continue;
                }

                // Like the livestock shop jump, the camera targets the local point (-2, 0, -2) of
                // the first cage of that id.
                MainCamera.Instance.MoveTo(cage.transform.TransformPoint(-2f, 0f, -2f), 1f);
                break;
            }
        }

        /// <summary>
        /// Checks active area objects whose keys parse as integers. If an area id is below bridge
        /// "0"'s AreaIdMin, the camera goes there at once. Otherwise it goes there only if a bridge
        /// in the list covers the id and is repaired. For example, if bridge "0" covered ids 10 to
        /// 19, area 5 is taken at once, and area 12 is taken only once bridge "0" is repaired.
        /// </summary>
        private void FarmExpand()
        {
            List<string> bridgeKeyList = new List<string>()
            {
                "0",
                "1",
            };

            foreach (var iter in Farm.Farm.Instance.AreaManager.areaObject)
            {
                if (null == iter.Value || iter.Value.activeSelf == false)
                {
                    continue;
                }

                int id;
                // Area keys that are not integers cannot be compared with the bridge ranges and
                // are skipped.
                if (int.TryParse(iter.Key, out id) == false)
                {
                    continue;
                }

                FarmBridgeData coreMinoData = ConstData.Instance.FarmBridge["0"];
                if (id < coreMinoData.AreaIdMin)
                {
                    MainCamera.Instance.MoveTo(iter.Value.transform.position, 1f);
                    return;
                }

                for (int i = 0; i < bridgeKeyList.Count; i++)
                {
                    string bridgeKey = bridgeKeyList[i];
                    FarmBridgeData data = ConstData.Instance.FarmBridge[bridgeKey];
                    if ((data.AreaIdMin <= id && id <= data.AreaIdMax) == false)
                    {
                        continue;
                    }
                    
                    if (User.Instance.Area.IsRepairedBridge(bridgeKey) == false)
                    {
                        continue;
                    }
                    
                    MainCamera.Instance.MoveTo(iter.Value.transform.position, 1f);
                    return;
                }
            }
        }

        /// <summary>
        /// With no parameter, the camera goes to a random storage facility, or does not move if
        /// there is none. With a parameter, it goes to the first facility with that DataId.
        /// </summary>
        private void WarehouseExpand()
        {
            if (string.IsNullOrEmpty(missionParamId))
            {
                List<Facility> storageList = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.Data.Type == FacilityType.Storage).ToList();
                if (storageList.Count <= 0)
                {
                    return;
                }
                
                int rn = RandomHelper.Instance.Next(0, storageList.Count);
                MainCamera.Instance.MoveTo(storageList[rn].transform.position, 1f);
            }
            else
            {
                Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == missionParamId).FirstOrDefault();
                if (facility == null)
                {
                    return;
                }
                MainCamera.Instance.MoveTo(facility.transform.position, 1f);
            }
        }

        /// <summary>
        /// Only a specific parameter is handled. The camera goes to the first facility with that
        /// DataId, or stays put if the id is empty or no facility has it.
        /// </summary>
        private void FacilityRepair()
        {
            if (string.IsNullOrEmpty(missionParamId))
            {
                return;
            }

            Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == missionParamId).FirstOrDefault();
            if (facility == null)
            {
                return;
            }

            MainCamera.Instance.MoveTo(facility.transform.position, 1f);
        }

        /// <summary>
        /// With no parameter, the order is: the factory, if placed and the user's model reports
        /// level above 0; then any Melvator-type facility; then the Melvator shop. With a
        /// parameter, the camera goes to the facility with that id, or the shop for it if there is
        /// none.
        /// </summary>
        private void MelvatorFeed()
        {
            var facilities = Farm.Farm.Instance.Terrain.Facilities.Values;
            if (string.IsNullOrEmpty(missionParamId))
            {
                FacilityModel facilityModel;
                Facility quertonFactory = facilities.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
                // The factory object must exist on the terrain and also have a user facility model
                // with level above 0. A factory placed at level 0 falls through to the next
                // option.
                if (quertonFactory != null && User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out facilityModel) && facilityModel.Level > 0)
                {
                    MainCamera.Instance.MoveTo(quertonFactory.transform.position, 1f);
                    return;
                }

                Facility quertonTrompetInFarm = facilities.Where(x => x.Data.Type == FacilityType.Melvator).FirstOrDefault();
                if (quertonTrompetInFarm != null)
                {
                    MainCamera.Instance.MoveTo(quertonTrompetInFarm.transform.position, 1f);
                    return;
                }
                
                FarmUI.Instance.ShowShop(ShopType.Melvator);
            }
            else
            {
                Facility melvatorData = facilities.Where(x => x.DataId == missionParamId).FirstOrDefault();
                if (melvatorData != null)
                {
                    MainCamera.Instance.MoveTo(melvatorData.transform.position, 1f);
                    return;
                }
                OpenShop(missionParamId);
            }
        }
    }
}
