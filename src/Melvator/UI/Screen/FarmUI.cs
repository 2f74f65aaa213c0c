/*
 * Drives the farm screen's heads-up display from the shared User and Farm singletons, switching
 * between the home layout and the layout shown while visiting another farm. Init must run first to
 * set that layout. SetEventModules then decides which event buttons appear and starts
 * once-a-second coroutines that refresh countdown labels until the event data goes away. Button
 * handlers check the tutorial gate, then open popups through UIManager or send server actions
 * through ActionHelper, whose callbacks update the local follow list, the stored decorations and
 * the HUD. Per-user "new" badge counts and daily reward flags are kept in PlayerPrefs, under keys
 * built from the user id.
 */
namespace Melvator.UI.Screen { using System.Collections;using System.Collections.Generic;using Melvator.GameAction.Friend;using Melvator.UI.small;using Melvator.Helper;using Melvator.Response;using Melvator.Data;
using Melvator.Farm;
using Melvator.Action; using Melvator.GameAction; using Melvator.GameAction.Facility; using Melvator.Types; using Melvator.UI.FloatingUI; using Melvator.UI.Large; using Melvator.Effect; using Melvator.Util; using Melvator.UnityUtils; using UnityEngine; using Holoville.HOTween; using EventType = Melvator.Types.EventType; public class FarmUI : MonoBehaviour { 
		/// <summary>
		/// Cached by the Instance getter below; it stays null until a UIRoot exists.
		/// </summary>
		private static FarmUI _instance; 

		/// <summary>
		/// Badge background widths, indexed by the length of the count text minus one: one digit
		/// uses 30, two digits use 40, and "99+" uses 50.
		/// </summary>
		private readonly List<int> newCountBgSize = new List<int> { 30, 40, 50 };

		public UserStateUI userState;
		public FriendFarmUI friendState;

		public StorageGaugeUI storageGauge;
		public UIToggle menu;
		public FarmBottomUI bottom;
		public UIButton HomeButton;

		public HomeContainer homeContainer;
		public GameObject friendContainer;
		public GameObject recommendIcon;
		public UILabel recommendLabel;

		public GameObject cashDiscountIcon;
		public UILabel cashDiscountLabel;

		public GameObject BtnCashShopEvent;
		public UILabel LabelCashShopEvent;

		public QuestListUI questList;
		public TweenTransform questListTween;

		public GameObject BtnShopOrigin;
		public GameObject BtnDecoOrigin;
		public GameObject WorldBtn;

		public GameObject newMenu;
		public GameObject newCollection;
		public GameObject newFriend;
		public GameObject newBoard;
		public GameObject newGift;
		public UILabel LabelNewFriend;
		public UILabel LabelNewBoard;
		public UILabel LabelNewGift;

		public GameObject PageForGlobal;
		public GameObject BtnShowOtherCurrency;

		public FarmShopBalloon Tooltip;

		public UIGrid EventGrid;
		public GameObject EventModule;
		public GameObject EventCowork;
		public UILabel LabelEventCowork;
		public GameObject EventNewYearModule;
		public GameObject EventFriendInviteModule;
		public GameObject EventArborDay;
		public GameObject EventWeekly;
		public UILabel WeeklyTimeLabel;
		public GameObject WeeklyCheckMark;
		public GameObject EventNewbie;
		public UILabel NewbieTimeLabel;

		public GameObject EditModeIndicator;
		public GameObject BtnEditModeOff;
		public GameObject BtnDecoStoreAll;
		public GameObject BtnLandScapeMode;
		public GameObject BtnLandScapeModeUp;
		public GameObject BtnFloorMode;
		public GameObject BtnFloorModeUp;
		public EditSubModeUI EditSubModeUI;

		public TweenPosition ContainerNoticeTweener;
		public UILabel LabelNotice;
		/// <summary>
		/// Text currently shown in the notice bar; empty means the bar is hidden. SetNoticeMsg
		/// compares against it to decide whether to slide the bar in or out.
		/// </summary>
		private string noticeMsg = string.Empty;

		/// <summary>
		/// Coroutine names kept as strings so that StopCoroutine(string) can stop the running copy
		/// before StartCoroutine(string) starts a new one; Unity only stops it by name when it was
		/// also started by name.
		/// </summary>
		private readonly string CashShopEventCoroutineFunction = "CashShopEventCoroutine";
		private readonly string CashDiscountCoroutineFunction = "CashDiscountCoroutine";

		public GameObject LoginRewardUIBtn;

		/// <summary>
		/// WaitToggleFollow is set when a follow or unfollow request is sent and cleared in
		/// OnToggleFriend. This blocks a second request while one is in flight.
		/// </summary>
		public bool IsCashUsageAlerted = false;
		public bool WaitToggleFollow = false;

		/// <summary>
		/// Time.time of the last accepted message-button tap, used for a one-second debounce.
		/// </summary>
		private float messageButtonClickTime = 0;

		#region BUILD INSTANCE
		/// <summary>
		/// Lazily binds to the preloaded FarmUI prefab under the UI root, loading and parenting it
		/// the first time. If the root is missing it returns null. If the prefab can't be loaded it
		/// logs the user out and returns a component on a bare new GameObject, which is not cached,
		/// so the next call tries again.
		/// </summary>
		public static FarmUI Instance {
			get {
				if (_instance == null) {
					UIRoot root = StaticObjects.UIRoot;

					if (null != root) {
						if (StaticObjects.Instance.FarmUIPreload == null) {
							GameObject prefab = Resources.Load<GameObject>("Assets/FarmUIPreload");

							if (prefab == null) {
								User.Instance.Logout();
								var go = new GameObject();
								return go.AddComponent<FarmUI>();
							}

							StaticObjects.Instance.FarmUIPreload = NGUITools.AddChild(root.gameObject, prefab);
						}

						GameObject obj = StaticObjects.Instance.FarmUIPreload;

						// Renamed and activated every time the cache is empty, so code that looks
						// the object up by the name "FarmUI" still finds it after a reload.
						obj.name = "FarmUI";

						obj.SetActive(true);
						_instance = obj.GetComponent<FarmUI>();
					}
				}

				return _instance;
			}
		}
		#endregion
		/// <summary>
		/// Must run before the other setup methods, because it decides between the home layout and
		/// the visiting layout. While visiting, the whole panel starts at alpha 0 and fades in
		/// after a 3 second delay; at home the fade has no delay, and event modules and menu badges
		/// are set up.
		/// </summary>
		public void Init() {
			UIHelper.ChangeFont(this.gameObject);

			if (!SystemOption.IsDisableVersionStrDisplay) {
				VersionView.Create();
			}

			bool isOnEditMode = Farm.Instance.EditModeMgr.IsOnEditMode();

			userState.Refresh ();
			homeContainer.gameObject.SetActive (!User.Instance.IsVisiting);
			userState.level.SetActive (!User.Instance.IsVisiting);
			bottom.btnShop.SetActive (!User.Instance.IsVisiting);
			// The deco buttons show only at home while edit mode is already on.
			bottom.btnDeco.SetActive (!User.Instance.IsVisiting && isOnEditMode);
			homeContainer.BtnDeco.SetActive (!User.Instance.IsVisiting && isOnEditMode);

			EventModule.SetActive (!User.Instance.IsVisiting);
			if (EventNewYearModule != null) {
				EventNewYearModule.SetActive(!User.Instance.IsVisiting);
			}
			EventFriendInviteModule.SetActive (!User.Instance.IsVisiting);

			if (EventArborDay != null) {
				EventArborDay.SetActive (!User.Instance.IsVisiting);
			}

			if (EventWeekly != null) {
				EventWeekly.SetActive (!User.Instance.IsVisiting);
			}

			friendContainer.SetActive (User.Instance.IsVisiting);

			if (LoginRewardUIBtn != null) {
				LoginRewardUIBtn.SetActive (!User.Instance.IsVisiting);
			}

			CheckWorldButton ();

			if (null != friendState) {
				friendState.Init ();
			}

			if (!User.Instance.IsVisiting) {
				TweenAlpha tweener = this.GetComponent<TweenAlpha>();
				tweener.delay = 0f;

				SetEventModules();

				InitNewMenu ();
				CheckUnlockMenu();
			} else {
				// Alpha is zeroed by hand so the panel stays invisible during the tween delay
				// instead of flashing at full opacity.
				var panel = this.GetComponent<UIPanel>();
				panel.alpha = 0f;

				TweenAlpha tweener = this.GetComponent<TweenAlpha>();
				tweener.delay = 3f;
				tweener.ResetToBeginning();
				tweener.PlayForward();
			}

			if (BtnIOSTemp != null) {
				BtnIOSTemp.SetActive(!User.Instance.IsVisiting && SystemOption.IsForAppleReview);
			}
		}

		/// <summary>
		/// Does nothing while visiting. Otherwise it refreshes the login reward, weekly and newbie
		/// buttons, the harvest and cowork modules, the date-based event buttons and the cash shop
		/// timer, then re-lays out the event grid.
		/// </summary>
		public void SetEventModules() {
			if (User.Instance.IsVisiting) {
				return;
			}

			SetLoginRewardBtn();

			SetWeeklyEvent();
			SetNewbieQuest();

			SetEventHarvest ();
			SetEventCowork ();

			// The event board is only touched when a harvest or cowork event exists. It is covered
			// when either event is in any state other than None, and it animates only when one of
			// them is in the Main state.
			if (User.Instance.CurrentHarvest != null || User.Instance.CurrentCowork != null) {
				bool hasMainEvent = User.Instance.HarvestInfo.State == Struct.EventState.Main ||
									User.Instance.EventCoworkInfo.State == Struct.EventState.Main;

				bool hasCurrentEvent = User.Instance.HarvestInfo.State != Struct.EventState.None ||
									   User.Instance.EventCoworkInfo.State != Struct.EventState.None;

				Farm.Instance.EventBoard.SetCover (hasCurrentEvent || hasMainEvent);
				Farm.Instance.EventBoard.UpdateEventAni(hasMainEvent);
			}

			EventStateManager eventState = User.Instance.EventState;
			if (EventNewYearModule != null) {
				EventNewYearModule.SetActive(eventState.IsOpenEvent(Melvator.Types.EventType.NewYear));
			}
			if (EventFriendInviteModule != null) {
				EventFriendInviteModule.SetActive(eventState.IsOpenEvent(EventType.FriendInvite));
			}
			if (EventArborDay != null) {
				EventArborDay.SetActive(eventState.IsOpenEvent(EventType.EventArborDay));
			}

			InitCashShopEvent();

			StartCoroutine(EventGridReposition());
		}

		/// <summary>
		/// The harvest module is visible only when a harvest event exists and is in its Main state;
		/// any other combination hides it.
		/// </summary>
		private void SetEventHarvest() {
			bool activeState = false;

			if (User.Instance.CurrentHarvest != null && User.Instance.HarvestInfo.State == Struct.EventState.Main) {
				activeState = true;
			}

			EventModule.SetActive (activeState);
		}

		private void SetEventCowork() {
			bool activeState = false;

			if (User.Instance.CurrentCowork != null && User.Instance.EventCoworkInfo.State == Struct.EventState.Main) {
				activeState = true;
			}

			if (EventCowork != null) {
				EventCowork.SetActive (activeState);
			}

			if (LabelEventCowork != null) {
				// Shows the cowork progress as a plain percentage, for example 35 becomes "35%".
				LabelEventCowork.text = string.Format ("{0}%", User.Instance.EventCoworkTotalEPPercent);
			}
		}

		/// <summary>
		/// Visible only when the tutorial gate allows it, the monthly reward has not been received,
		/// and no PlayerPrefs flag exists for this user and LastRefreshedDay. A new refresh day
		/// produces a new key, so the button can come back each day.
		/// </summary>
		private void SetLoginRewardBtn()
		{
			if (LoginRewardUIBtn != null) {
				LoginRewardUIBtn.SetActive(
					Tutorial.Tutorial.Instance.IsEnable(null)
					&& !User.Instance.HasLoginMonthlyReward
					&& PlayerPrefs.GetInt(string.Format("{0}.LoginMonthly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 0) == 0
				);
			}
		}

		/// <summary>
		/// Throttle for ShowFloatingMessage. messageShownTime starts at -1, so the first call
		/// passes: with Time.time 0, 0 - (-1) = 1 is not below 1.
		/// </summary>
		private readonly float floatingMessageTime = 1f;
		private float messageShownTime = -1f;

		/// <summary>
		/// The weekly quest counts as open when the data exists, its reward is unclaimed and EndAt
		/// has not passed. For example, with EndAt 1000 and now 1000, the remaining time is 0 and
		/// the quest is still open; at 1001 it is -1 and closed.
		/// </summary>
		public void SetWeeklyEvent() {
			Struct.EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
			int timeRemaining = -1;
			if (info != null) {
				long now = Timer.GetTimestamp();
				timeRemaining = (int)(info.EndAt - now);
			}

			bool isOpenEvent = info != null && !info.RewardReceived && timeRemaining >= 0;

			if (EventWeekly != null) {
				EventWeekly.SetActive(isOpenEvent);
				if (isOpenEvent) {
					StartCoroutine(EventQuestWeeklyTimer());
				}
			}
		}

		/// <summary>
		/// Subscribes to item earn and spend events so the weekly checkmark follows the inventory,
		/// then runs the check once for the current state. OnDestroy removes the same handlers so
		/// the static events don't keep this object alive.
		/// </summary>
		public void Start() {		
			GameEvent.GameEvent.ItemEarn += WeeklyEventCheckItem;
			GameEvent.GameEvent.ItemSpend += WeeklyEventCheckItem;
			WeeklyEventCheckItem(null, null);
		}

		public void OnDestroy() {
			GameEvent.GameEvent.ItemEarn -= WeeklyEventCheckItem;
			GameEvent.GameEvent.ItemSpend -= WeeklyEventCheckItem;
		}

		/// <summary>
		/// Looks only at the first incomplete mission of type EventQuestSubmit. The checkmark shows
		/// when the player holds at least one of that mission's item, and it is hidden when no such
		/// mission remains. Missing data, a claimed reward or an expired quest leave the mark
		/// unchanged.
		/// </summary>
		public void WeeklyEventCheckItem(object sender, GameEvent.ItemEventArgs e) {
			if (WeeklyCheckMark == null) {
				return;
			}
			Struct.EventQuestWeeklyInfo info = User.Instance.EventQuestWeekly;
			if (info == null) {
				return;
			}
			long now = Timer.GetTimestamp();
			int timeRemaining = (int)(info.EndAt - now);
			if (info.RewardReceived || timeRemaining < 0) {
				return;
			}
			bool isCheckItemMission = false;
			for (int m = 0; m < info.Missions.Count; ++m) {
				if (info.IsComplete(m)) {
					continue;
				}
				if (info.Missions[m].Type != MissionType.EventQuestSubmit) {
					continue;
				}
				string itemId = info.Missions[m].ParamId;

				int currCount = User.Instance.GetItemCount(itemId);
				WeeklyCheckMark.SetActive(currCount != 0);
				isCheckItemMission = true;
				break;
			}
			if (!isCheckItemMission) {
				WeeklyCheckMark.SetActive(false);
			}
		}

		private void SetNewbieQuest() {
			Struct.EventNewbieInfo info = User.Instance.EventNewbie;
			bool isOpenEvent = info != null && !info.IsCompleted;

			if (EventNewbie != null) {
				EventNewbie.SetActive(isOpenEvent);
				if (isOpenEvent) {
					StartCoroutine(NewbieQuestTimer());
				}
			}
		}

		/// <summary>
		/// Refreshes the label text each second for as long as the weekly data exists. Once it
		/// becomes null, SetWeeklyEvent runs again and hides the button.
		/// </summary>
		private IEnumerator EventQuestWeeklyTimer() {
			var user = User.Instance;
			var coroutineManager = CoroutineManager.Instance;
			while (user.EventQuestWeekly != null) {
				if (WeeklyTimeLabel != null) {
					WeeklyTimeLabel.text = StaticObjects.Instance.EventQuestWeeklyRemainTimeStr;
				}
				yield return new WaitForSeconds(1f);
			}
			SetWeeklyEvent();
		}
		
		/// <summary>
		/// Same loop as the weekly timer, for the newbie quest. When EventNewbie becomes null,
		/// SetNewbieQuest hides the module.
		/// </summary>
		private IEnumerator NewbieQuestTimer() {
			var user = User.Instance;
			while (user.EventNewbie != null) {
				if (NewbieTimeLabel != null) {
					NewbieTimeLabel.text = StaticObjects.Instance.EventNewbieRemainTimeStr;
				}
				yield return new WaitForSeconds(1f);
			}
			SetNewbieQuest();
		}
		public void OpenNewbieQuest() {
			if (User.Instance.EventNewbie == null || User.Instance.EventNewbie.IsCompleted) {
				return;
			}
			UIManager.Instance.Open<EventNewbieUI>();
		}

		public void OpenEventQuestWeekly() {
			if (User.Instance.EventQuestWeekly == null) {
				return;
			}
			UIManager.Instance.Open<EventQuestWeeklyUI>();
		}

		/// <summary>
		/// Waits one frame before repositioning, so the SetActive changes made in SetEventModules
		/// are in place when the grid lays out its children.
		/// </summary>
		private IEnumerator EventGridReposition() {
			yield return null;
			EventGrid.Reposition();
			yield return null;
		}

		/// <summary>
		/// Fades the HUD in or out with its TweenAlpha and, at home only, fades the happy-seconds
		/// indicators with it. Hiding also closes the bottom panel and tweens the MelvatorUI out.
		/// </summary>
		public void Activation(bool newFlag) {
			TweenAlpha tweener = Instance.GetComponent< TweenAlpha>();
			tweener.delay = 0f;

			if (newFlag) {
				tweener.PlayForward();
				if (!User.Instance.IsVisiting) {
					foreach (var indicator in StaticObjects.Instance.HappySecondsIndicatorList) {
						if (indicator == null) {
							continue;
						}
						TweenAlpha tweenHappySeconds = indicator.GetComponent<TweenAlpha>();
						tweenHappySeconds.PlayForward();
					}
				}
			} else {
				tweener.PlayReverse();
				bottom.Hide();
				if (!User.Instance.IsVisiting) {
					foreach (var indicator in StaticObjects.Instance.HappySecondsIndicatorList) {
						if (indicator == null) {
							continue;
						}
						TweenAlpha tweenHappySeconds = indicator.GetComponent<TweenAlpha>();
						tweenHappySeconds.PlayReverse();
					}
				}
			}

			if (!newFlag) {
				MelvatorUI.Instance.HideWithTween();
			}
		}

		public void ShowShop(Melvator.Data.ShopType shopType) {
			FloatingUI.Instance.HideAll ();
			bottom.ShowShop(shopType);
		}

		public void ShowDeco(int tab) {
			FloatingUI.Instance.HideAll ();
			bottom.ShowDeco(tab);
		}

		public void Hide() {
			menu.value = false;
			bottom.Hide ();
		}

		/// <summary>
		/// Used while building: hides or shows the home container and the world button. Both
		/// references are null-checked.
		/// </summary>
		public void SetVisibleUIForBuildState(bool isvisible) {
			if( null != homeContainer) {
				homeContainer.gameObject.SetActive(isvisible);
			}
			if( null != WorldBtn) {
				WorldBtn.SetActive(isvisible);
			}
		}

		/// <summary>
		/// Ignores taps rejected by the tutorial gate and taps within one second of the last
		/// accepted one. The popup id includes the lowercased deploy target, so each build target
		/// opens its own popup.
		/// </summary>
		public void OnClickMessage()
		{
			if (!Tutorial.Tutorial.Instance.IsEnable(this) || Time.time - this.messageButtonClickTime < 1f) {
				return;
			}
			this.messageButtonClickTime = Time.time;

			// 이벤트 생성시 release 용도와 qa 용도로 생성해야함
			var popupId = string.Format("qltonk_{0}_notice",Version.DeployTarget.ToString().ToLower());
			IgaworksUnity.IgaworksUnityWrapper.LiveOps.showPopUp(popupId);
		}

		public void OnClickEvent() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
		
			Farm.Instance.EventBoard.OnClick ();
		}		

		// The cowork button opens the cowork board, which the event board's click leaves to the harvest while one runs.
		public void OnClickEventCowork() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			UIManager.Instance.Open<CoworkInfoUI>();
		}
	
		public void OnClickEventNewYear() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			UIManager.Instance.Open<EventNewYearUI>();
		}

		/// <summary>
		/// Opens the external event page, with the player's id added as the user_id query
		/// parameter. Unlike the other handlers, it does not check the tutorial gate.
		/// </summary>
		public void OnClickEventArborDay() {
			string url = SystemOption.ArborDayEventPageUrl;

			string openUrl = string.Format("{0}?user_id={1}", url, User.Instance.UserId);

			Application.OpenURL(openUrl);
		}

		public void OnClickEventFriendInvite() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			UIManager.Instance.Open<EventFriendInviteUI>();
		}

		/// <summary>
		/// Returns silently below FollowUnlockLevel. With the fallback of 0, every level passes
		/// when the setting is absent.
		/// </summary>
		public void OnClickWorld() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			
			int followUnlockLevel = SettingData.GetSettingValueAsInteger ("FollowUnlockLevel", 0);
			
			if (followUnlockLevel > User.Instance.Info.Level) {
				return;
			}
			
			UIManager.Instance.Open<FriendsUI>();
		}

		/// <summary>
		/// Blocked only during the happy-seconds tutorial step, until that step is finished.
		/// IsMovingToOtherFarm is set before the coroutine starts.
		/// </summary>
		public void OnClickHome() {
			if (Tutorial.Tutorial.Instance.CurrentStep == TutorialStep.HappySeconds && !Tutorial.Tutorial.Instance.IsFinishedHappySeconds) {
				return;
			}

			Farm.Instance.IsMovingToOtherFarm = true;

			StartCoroutine (ReturnToHome());
		}

		/// <summary>
		/// Rebuilds the home farm behind the cloud transition. The home button stays disabled until
		/// the end, so repeated taps cannot start a second reload. Existing objects are removed and
		/// the switch-farm event fires before RenderObjects runs; Load follows only after rendering
		/// has completed.
		/// </summary>
		private IEnumerator ReturnToHome() {
			HomeButton.enabled = false;

			User.Instance.VisitingUserId = string.Empty;

			VisitClouds.Create (false);
			VisitClouds.Close(true);

			VisitClouds.ShowTip();
			VisitClouds.SetActiveLoadingPercent(true);

			yield return new WaitForSeconds(1f);

			VisitClouds.ProgressLoadingPercent(10);

			// Shows the roadside shop indicator if any home shop slot reports a sold item,
			// stopping at the first one found.
			bool soldButNotGatheredExist = false;
			if (User.Instance.UserShop != null) {
				foreach (KeyValuePair< int, Model.UserShopModel > kvp in User.Instance.UserShop) {
					if( kvp.Value.IsSold ) {
						soldButNotGatheredExist = true;
						break;
					}
				}
			}
			VisitClouds.ProgressLoadingPercent(20);

			Farm.Instance.RoadsideShop.GetComponent <UIFacility> ().SetActiveIndicator (soldButNotGatheredExist);

			VisitClouds.ProgressLoadingPercent(30);
			Farm.Instance.RemoveObjects ();

			VisitClouds.ProgressLoadingPercent(35);
			GameEvent.GameEvent.OnSwitchFarm (null, null);
			VisitClouds.ProgressLoadingPercent(50);

			yield return StartCoroutine(Farm.Instance.RenderObjects (false));

			VisitClouds.ProgressLoadingPercent(100);

			Farm.Instance.Load (false);

			BatchObjectManager.Instance.RemoveMaterialPackList ();

			HomeButton.enabled = true;
		}

		/// <summary>
		/// The grid's height acts as its on/off state. Any y below -0.6 counts as hidden, so a grid
		/// at -0.8 is raised to -0.02; from any higher y it is lowered to -0.8.
		/// </summary>
		public void OnToggleFarmGrid() {
			GameObject gridObj = Farm.Instance.Grid;

			if( null == gridObj) {
				return;
			}

			Vector3 pos = gridObj.transform.localPosition;
			if ( gridObj.transform.localPosition.y < -0.6f) {
				// 그리드 온...
				gridObj.transform.localPosition = new Vector3( pos.x, -0.02f, pos.z );
			} else {
				gridObj.transform.localPosition = new Vector3( pos.x, -0.8f, pos.z );
			}
		}

		/// <summary>
		/// Ignored during the first farm load and when the tutorial gate rejects it. When
		/// menu.value is true, the aggregate "new" badge and the happy-seconds receive-all button
		/// are hidden. Otherwise the badge is recomputed and that button is shown.
		/// </summary>
		public void OnToggleMenu() {
			if (Farm.Instance.IsFirstLoad) {
				return;
			}

			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}

			FloatingUI.Instance.HideAll();

			bottom.Hide ();

			if (menu.value) {
				newMenu.SetActive(false);
                
                if (null != StaticObjects.Instance.HappySecondsReceiveAllButton) {
                    StaticObjects.Instance.HappySecondsReceiveAllButton.Hide();
                }
			} else {
                CheckNewMenu();
            
                if (null != StaticObjects.Instance.HappySecondsReceiveAllButton) {
                    StaticObjects.Instance.HappySecondsReceiveAllButton.Show();
                }
            }
		}

		#region New

		/// <summary>
		/// Clears all badges, then turns on only those that have stored counts above zero, applies
		/// system options to the submenu, and sets the aggregate badge from the result.
		/// </summary>
		private void InitNewMenu() {
			newCollection.SetActive (false);
			newBoard.SetActive (false);
			newFriend.SetActive (false);
			newGift.SetActive (false);
			SetMenuNewCount (false, newGift, LabelNewGift, PlayerPrefs.GetInt (string.Format("{0}:GiftBoxNewCount", User.Instance.UserId), 0));
			SetMenuNew ((PlayerPrefs.GetInt(string.Format("{0}.{1}", User.Instance.UserId, "PrivateBoardNewCount"), 0) > 0), newBoard);
            
            CheckUISystemOption();                
			
			CheckNewMenu();
		}
        
        public void CheckMenu() {
			CheckUnlockMenu();
			CheckWorldButton();
        }

        /// <summary>
        /// Below FollowUnlockLevel, the sprite in a parent of the board badge is greyed to RGB 0.5
        /// and its button is disabled. For example, with an unlock level of 10 and a player at
        /// level 7, alpha is 0.5 and the button is disabled; at level 10 both return to normal.
        /// </summary>
        public void CheckUnlockMenu() {
			if (newBoard == null) {
				return;
			}

			int followUnlockLevel = SettingData.GetSettingValueAsInteger ("FollowUnlockLevel", 0);

			float alpha = followUnlockLevel > User.Instance.Info.Level? 0.5f : 1f;
			bool enableButton = followUnlockLevel <= User.Instance.Info.Level;
			
			UISprite sprite = newBoard.GetComponentInParent<UISprite>();
            {
				if (sprite != null) {
					sprite.color = new Color(alpha, alpha, alpha);
				}
            }

            UIButton button = newBoard.GetComponentInParent<UIButton>();			
            {
				if (button != null) {
	                button.enabled = enableButton;
				}
            }
        }
        
        /// <summary>
        /// Same level check as CheckUnlockMenu, but it halves the sprite's alpha channel instead of
        /// darkening its colour.
        /// </summary>
        public void CheckWorldButton() {
			int followUnlockLevel = SettingData.GetSettingValueAsInteger("FollowUnlockLevel", 0);
            if (followUnlockLevel > User.Instance.Info.Level) {
				WorldBtn.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0.5f);
                WorldBtn.GetComponent<UIButton> ().enabled = false;
            } else {
	            WorldBtn.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);
				WorldBtn.GetComponent<UIButton> ().enabled = true;
			}
		}

        /// <summary>
        /// Debug submenu buttons are found by child name and follow the cheat view options. The
        /// add-cash button beside the cash label is hidden when purchases are closed.
        /// </summary>
        private void CheckUISystemOption() {
            Transform subMenu = this.menu.transform.Find("SubMenu");
            if (null != subMenu) {
                Transform BtnCheat = subMenu.Find("BtnCheat");
                if (null != BtnCheat) {
					BtnCheat.gameObject.SetActive(SystemOption.EnableCheatView);
				}
                
                Transform BtnCheatDeco = subMenu.Find("BtnCheatDeco");
                if (null != BtnCheatDeco) {
					BtnCheatDeco.gameObject.SetActive(SystemOption.EnableSubCheatView);
				}

				Transform BtnCoupon = subMenu.Find("BtnCoupon");
				if (null != BtnCoupon) {
					BtnCoupon.gameObject.SetActive(SystemOption.EnableSubCheatView);
				}

				Transform BtnGrid = subMenu.Find("BtnGrid");
				if (null != BtnGrid) {
					BtnGrid.gameObject.SetActive(SystemOption.EnableSubCheatView);
				}
            }

			Transform BtnAddContainer = this.userState.labelCash.transform.parent;
			Transform BtnAdd = BtnAddContainer.Find("BtnAdd");
			if (null != BtnAdd) {
				BtnAdd.gameObject.SetActive(!SystemOption.IsPurchaseClosed);
			}
        }
		
		/// <summary>
		/// The aggregate menu badge follows only the board and gift badges; the collection and
		/// friend badges don't affect it.
		/// </summary>
		private void CheckNewMenu() {
			bool flag = newBoard.activeSelf || newGift.activeSelf;
			newMenu.SetActive (flag);
		}
        #endregion

		#region Menu
		public void OnMenuSettings() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}

			UIManager.Instance.Open<OptionUI> ();
		}

		public void OnMenuMemo() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			
			newCollection.SetActive (false);
			CheckNewMenu ();
		}

		public void OnMenuFriends() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			
			int followUnlockLevel = SettingData.GetSettingValueAsInteger ("FollowUnlockLevel", 0);
			
			if (followUnlockLevel > User.Instance.Info.Level) {
				return;
			}
			
			UIManager.Instance.Open<FriendsUI> ();

			newFriend.SetActive (false);

			CheckNewMenu();
		}
        
        public void OnMenuBoard() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			
			int followUnlockLevel = SettingData.GetSettingValueAsInteger ("FollowUnlockLevel", 0);
			
			if (followUnlockLevel > User.Instance.Info.Level) {
				return;
			}
			
			UIManager.Instance.Open<BoardUI> ();

			newBoard.SetActive (false);
			// The board's unread count is reset in PlayerPrefs and saved right away, so the badge
			// stays cleared after a restart.
			PlayerPrefs.SetInt(string.Format("{0}.{1}", User.Instance.UserId, "PrivateBoardNewCount"), 0);
			PlayerPrefs.Save();

			CheckNewMenu();
		}

		public void OnMenuGift() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			
			UIManager.Instance.Open<GiftBoxUI> ();

			newGift.SetActive(false);
			string key = string.Format("{0}:GiftBoxNewCount", User.Instance.UserId);
			PlayerPrefs.SetInt(key, 0);
			PlayerPrefs.Save();

			CheckNewMenu();
		}

		public void OnMenuCheat() {
			UIManager.Instance.Open<CheatUI> ();
		}

		public void OnMenuCheatDeco() {
			UIManager.Instance.Open<CheatDecoUI> ();
		}

		/// <summary>
		/// Shows at most one message per second; calls inside that window are dropped, not queued.
		/// </summary>
		private void ShowFloatingMessage(string key, int unlockLevel) {
			float now = Time.time;
			if (now - messageShownTime < floatingMessageTime) {
				return;
			}

			messageShownTime = now;
			FloatingMessage.Create(L.Format(key, unlockLevel));
		}

		#endregion

		#region Global
		/// <summary>
		/// Shows the poll button only at home, only with a non-empty URL, and only when
		/// CBTPollOpenLevel is positive and no higher than the player's level. For example, with an
		/// open level of 10, a level 9 player sees nothing, while an open level of 0 turns the poll
		/// off.
		/// </summary>
		public void ActivePollBtn() {
			if (User.Instance.IsVisiting) { 
				return;
			}

			if (string.IsNullOrEmpty(SystemOption.CBTPollURL)) {
				return;
			}

			if (SystemOption.CBTPollOpenLevel <= 0 || SystemOption.CBTPollOpenLevel > User.Instance.Info.Level) {
				return;
			}
			
			FarmUI farmUI = Instance;
			
			Transform pollButtonTrans = farmUI.transform.Find("BtnCBTPoll");
			
			if (null == pollButtonTrans) {
				return;
			}

			pollButtonTrans.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Repeats the URL and level checks, then asks for confirmation; the URL opens only from
		/// the OK callback.
		/// </summary>
		public void OpenCBTPoll() {
			if (string.IsNullOrEmpty(SystemOption.CBTPollURL)) {
				return;
			}
			
			if (SystemOption.CBTPollOpenLevel <= 0 || SystemOption.CBTPollOpenLevel > User.Instance.Info.Level) {
				return;
			}
			
			ConfirmUI confirmUI = UIManager.Instance.Open<ConfirmUI>();
			if (null == confirmUI)
			{
				return;
			}
			confirmUI.okCallback = new EventDelegate(CBTPoll_OK);
			confirmUI.Text = L.Get("Confirm.SubmitPoll.Msg");
		}
		
		private void CBTPoll_OK() {
			if (!string.IsNullOrEmpty(SystemOption.CBTPollURL)) {
				Application.OpenURL(SystemOption.CBTPollURL);
			}
		}
		#endregion

		public void OnFriendToggle(GameObject go) {
		}

		/// <summary>
		/// Does nothing on NPC farms. Following is toggled according to whether the visited user is
		/// already in Follows. Unfollowing is refused while the happy-seconds object has touches.
		/// Following is refused once the count reaches SocialMaxFollowCount; for example, with a
		/// cap of 50 and 50 follows, the alert offers the follow list in unfollow mode.
		/// </summary>
		public void OnFriendToggleFollow() {			
			if (User.Instance.IsVisitingNpc) {
				return;
			}
			
			if (User.Instance.Follows.Contains(User.Instance.VisitingUserId)) {
				if (HappySecondsObject.Instance.TouchCount > 0) {
					CommonUI.Show(L.Get("Title.Unfollow"), L.Get("Error.UnfollowHappySeconds"));
					return;
				}
				
				Sound.SoundManager.Instance.PlaySound("se158_ss_unfollow.ogg", Sound.SoundType.E_EFFECT_TYPE);
				ConfirmUI2 confirmUI2 = UIManager.Instance.Open<ConfirmUI2>();
				if (confirmUI2 != null) {                
					confirmUI2.okCallback = new EventDelegate(Unfollow);
					confirmUI2.SetText(L.Get("Title.Unfollow"), L.Get("Text.Unfollow"));
					confirmUI2.SetBtnText(L.Get("Btn.RequestStop"), L.Get("Btn.Cancel"));
				}
			} else {
				int maxFollowCount = int.Parse(ConstData.Instance.Setting["SocialMaxFollowCount"].Value);
				if (User.Instance.Follows.Count >= maxFollowCount) {
					AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
					if (alertUI != null) {
						alertUI.Show(L.Get("FollowMaxError"), new EventDelegate(ShowFollowList));
					}
					return;
				}
				
				Sound.SoundManager.Instance.PlaySound("se157_ss_follow.ogg", Sound.SoundType.E_EFFECT_TYPE);
				ConfirmUI2 confirmUI2 = UIManager.Instance.Open<ConfirmUI2>();
				if (confirmUI2 != null) {                
					confirmUI2.okCallback = new EventDelegate(Follow);
					confirmUI2.SetText(L.Get("Title.Follow"), L.Get("Text.Follow"));
					confirmUI2.SetBtnText(L.Get("Btn.Request"), L.Get("Btn.Cancel"));
				}
			}
		}

		public void OnFriendWorld() {
			UIManager.Instance.Open<BoardUI> ();
		}

		public void OnFriendGift() {
			UIManager.Instance.Open<GiftSendUI> ();
		}

		#region GuideMessage
		/// <summary>
		/// Chooses the requirement from the pressed object's name. Only the world and board buttons
		/// have one, and the message appears only when the player is below it.
		/// </summary>
		public void OnCheckUnlockLevel(GameObject obj)
		{
			int unlockLevel = 0;
			switch (obj.name) {
				case "BtnWorld":
				case "BtnBoard":
					unlockLevel = SettingData.GetSettingValueAsInteger ("FollowUnlockLevel", 0);
					if (User.Instance.Info.Level < unlockLevel) {
						ShowFloatingMessage("Tooltip.Open.RequireUserLevel", unlockLevel);
					}
					break;
				default:
					break;
			}
		}
		#endregion
		
		/// <summary>
		/// The flag is set before the coroutine starts and is cleared in OnToggleFriend. A second
		/// confirmation while the first request is pending does nothing.
		/// </summary>
		private void Follow() {
			if (WaitToggleFollow) {
				return;
			}
			
			WaitToggleFollow = true;
			
			StartCoroutine(FollowAsync());
		}
		
		private IEnumerator FollowAsync() {
			UIManager.Instance.ShowIndicator();
			var helper = new ActionHelper<ResponseFollowChange>(new FriendFollowAction(User.Instance.Context, User.Instance.VisitingUserId) { GameObject = this.gameObject, }, false, false);
			// OnToggleFriend is passed as both the success and the failure handler, so
			// WaitToggleFollow is cleared whichever way the request ends.
			yield return helper.StartCoroutine(OnToggleFriend, OnToggleFriend, false);
			UIManager.Instance.HideIndicator();
		}
		
		private void Unfollow() {
			if (WaitToggleFollow) {
				return;
			}
			
			WaitToggleFollow = true;
			
			StartCoroutine(UnfollowAsync());
		}
		
		private IEnumerator UnfollowAsync() {
			UIManager.Instance.ShowIndicator();
			var helper = new ActionHelper<ResponseFollowChange>(new FriendUnfollowAction(User.Instance.Context, User.Instance.VisitingUserId) { GameObject = this.gameObject, }, false, false);
			yield return helper.StartCoroutine(OnToggleFriend, OnToggleFriend, false);
			UIManager.Instance.HideIndicator();
		}

		/// <summary>
		/// On error it shows a message and returns, leaving the local state unchanged. On success
		/// it adds the target to Follows without duplicates, or removes it, and stores the returned
		/// profile. While visiting it then updates the happy-seconds follow state and the recommend
		/// indicators before the friend panel refreshes.
		/// </summary>
		private bool OnToggleFriend(ResponseFollowChange response) {
			WaitToggleFollow = false;
			
			if (response.IsError()) {
				if (response.Result == ResultType.NotClearedHappySeconds) {
					CommonUI.Show(string.Empty, L.Get("Error.UnfollowHappySeconds"));
				} else {
					FloatingMessage.Create(response.Result);
				}
				return true;
			}
			
			User user = User.Instance;
			
			string targetFriendUserId = response.UpdateFriendUserId;
			
			if (response.IsFollow) {
				if (!string.IsNullOrEmpty(targetFriendUserId)) {
					if (null == user.Follows) {
						user.Follows = new List<string>();
					}
					
					if (!user.Follows.Contains(targetFriendUserId)) {
						user.Follows.Add(targetFriendUserId);
					}
					
					if (null != response.UpdateUserPartInfo) {
						user.UserInfo[targetFriendUserId] = response.UpdateUserPartInfo;
					}
				}
			} else {
				if (null != user.Follows && user.Follows.Contains(targetFriendUserId)) {
					user.Follows.Remove(targetFriendUserId);
				}
			}
			
			if (user.IsVisiting) {
				HappySecondsObject.Instance.OnChangeFollow(response.IsFollow, targetFriendUserId);
                
                HappySecondsRecommendIndicator.Instance.UpdateRecommendIndicators();
			}

			if (null != friendState) {
				friendState.OnToggleFriend ();
			}

			return true;
		}
		
		private void ShowFollowList() {
			FriendsUI friendsUI = UIManager.Instance.Open<FriendsUI> ();
			if (friendsUI != null) {
				friendsUI.ShowUnfollowMode ();
			}
		}

        /// <summary>
        /// Counts of zero or less change nothing, so an existing badge stays as it is. Counts above
        /// 99 display as "99+". The background width comes from the text length: 7 gives "7" and
        /// 30, 42 gives 40, and 150 gives "99+" and 50.
        /// </summary>
        public void SetMenuNewCount(bool setMenu, GameObject menu, UILabel label, int newCount) {
			
			if (newCount <= 0) {
				return;
			}
			
			if(setMenu) {
				newMenu.SetActive(true);
			}

			menu.SetActive(true);

			string countStr = newCount > 99? "99+" : newCount.ToString();
			label.text = countStr;

			int labelLen = label.text.Length - 1;
			int size = this.newCountBgSize[labelLen];
			menu.GetComponent<UISprite>().width = size;
		}

		/// <summary>
		/// Turns the aggregate badge on when the flag is true but never turns it off; CheckNewMenu
		/// does that.
		/// </summary>
		public void SetMenuNew(bool flag, GameObject menu) {
			if (flag == true) {
				newMenu.SetActive(true);
			}
			
			menu.SetActive(flag);
		}

		#region CashShopEvent
		/// <summary>
		/// Stops any running countdown before starting a new one, so repeated calls leave only one
		/// timer updating the label.
		/// </summary>
		public void InitCashShopEvent() {
			StopCoroutine (this.CashShopEventCoroutineFunction);
			StartCoroutine (this.CashShopEventCoroutineFunction);
		}

		/// <summary>
		/// Reads the event's open state once. The loop then ends only when EndAt passes, after
		/// which the button is hidden. A button shown by an earlier run is hidden right away if the
		/// event is no longer open.
		/// </summary>
		IEnumerator CashShopEventCoroutine() {
			bool isOpen = User.Instance.EventState.IsOpenEvent(EventType.CashShop);

			if (BtnCashShopEvent != null) {
				BtnCashShopEvent.SetActive(isOpen);
			}

			if (!isOpen) {
				yield break;
			}

			EventStatus cashShopEvent = User.Instance.EventState.GetOpenEvent(EventType.CashShop);

			while (isOpen) {
				long now = Timer.GetTimestamp();
				long remains = cashShopEvent.EndAt - now;

				if (remains <= 0f) {
					break;
				}

				if (LabelCashShopEvent != null) {
					LabelCashShopEvent.text = Timer.ToString (remains);
				}

				yield return new WaitForSeconds (1f);
			}

			if (BtnCashShopEvent != null) {
				BtnCashShopEvent.SetActive(false);
			}
		}

		public void OnCashShopEventBtn() {
			if( !Tutorial.Tutorial.Instance.IsEnable(this) ) {
				return;
			}

			bool isOpen = User.Instance.EventState.IsOpenEvent(EventType.CashShop);
			if (!isOpen) {
				return;
			}

			UIManager.Instance.Open<SpecialBonusUI> ();
		}
		#endregion

		#region Recommend
		public void InitRecommend() {
		}
		#endregion
		#region CashDiscount
		/// <summary>
		/// Skipped when the tutorial gate rejects it or in the review build. Otherwise the discount
		/// coroutine is restarted by name.
		/// </summary>
		public void InitCashDiscount() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this) || SystemOption.IsForAppleReview) {
				return;
			}
			
			StopCoroutine (this.CashDiscountCoroutineFunction);
			StartCoroutine (this.CashDiscountCoroutineFunction);
		}

		/// <summary>
		/// Polls the product list once a second, up to 60 times, until the discount's product
		/// appears, and gives up if it never does or the discount ends first. It then waits for any
		/// story screen to close, opens the discount popup if requested, and counts down Remaining
		/// until the discount is null or at zero.
		/// </summary>
		IEnumerator CashDiscountCoroutine() {
			IAP.ProductInfo productInfo = null;
			for (int i = 0; i < 60; ++i) {
				if( User.Instance.CashDiscount == null || User.Instance.CashDiscount.Remaining <= 0 ) {			
					yield break;
				}

				IAP.ProductManager.Instance.Products.TryGetValue(User.Instance.CashDiscount.ProductId, out productInfo);
				if( productInfo != null ) {
					break;
				}

				yield return new WaitForSeconds (1f);
			}

			if (productInfo == null) {
				yield break;
			}

			while (UIManager.Instance.IsOpened<StoryUI>()) {
				yield return new WaitForSeconds (1f);
			}

			if (User.Instance.CashDiscount.Popup) {
				OnCashDiscountBtn ();
			}

			if( cashDiscountIcon != null ) {
				cashDiscountIcon.SetActive(true);
			}

			while (true) {
				Struct.CashDiscountInfo info = User.Instance.CashDiscount;

				if( info == null || info.Remaining <= 0 ) {
					break;
				}

				if( cashDiscountLabel != null ) {				
					cashDiscountLabel.text = Timer.ToString(info.Remaining);
				}
			
				yield return new WaitForSeconds (1f);
			}

			if (cashDiscountIcon != null) {
				cashDiscountIcon.SetActive(false);
			}
		}

		public void OnCashDiscountBtn() {
			if (User.Instance.CashDiscount == null) {
				return;
			}

			UIManager.Instance.Open<CashDiscountUI> ();
		}
		#endregion

		/// <summary>
		/// The tooltip's title and description come from the pressed object's name, which must be
		/// an item id with a matching "Item.&lt;id&gt;.DESC" entry.
		/// </summary>
		public void OnPressCurrencyIcon(GameObject obj) {
			string itemId = obj.name;
			string desc = L.Get(string.Format("Item.{0}.DESC", itemId));
			Tooltip.SetTarget(obj, L.Item(itemId), desc);
		}

		public void OnPressDecoLimitIcon(GameObject obj) {
			string key = obj.name;
			string desc = L.Get(string.Format("{0}.Desc", key));
			Tooltip.SetTarget(obj, L.Get(key), desc);
		}

		public void OnPressMelvatorLimitIcon(GameObject obj) {
			Tooltip.SetTarget(obj, L.Get("Melvator.Limit.Title"), L.Get("Melvator.Limit.Desc"));
		}

		/// <summary>
		/// The object name is matched case-insensitively by substring. Names containing neither
		/// keyword show no tooltip.
		/// </summary>
		public void OnPressDPIcon(GameObject obj) {
			string tooltipId = string.Empty;

			string id = obj.name.ToLower();
            if (id.Contains("greenpoint")) {
				tooltipId = "Tooltip.DP1";
			} else if (id.Contains("happiness")) {
				tooltipId = "Tooltip.DP2";
			}

			if (string.IsNullOrEmpty(tooltipId)) {
				return;
			}
			string desc = L.Get(string.Format("{0}.Desc", tooltipId));
			Tooltip.SetTarget(obj, L.Get(tooltipId), desc);
		}

		public void OnReleaseCurrencyIcon() {
			Tooltip.SetTarget(null, null, string.Empty, true);
		}

		#region Edit
		/// <summary>
		/// Computes the target state as the opposite of the current one. Entering edit mode hides
		/// the status, world and menu controls, shows the deco buttons and starts in LandScape
		/// mode. Leaving ends edit mode and restores them. Two-finger touches and lazy loading are
		/// ignored.
		/// </summary>
		public void OnToggleEditMode() {
			if (Input.touchCount >= 2) {
				// 화면이 축소되고 있지 않을 때 실행.
				return;
			}

			if (!Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Instance.isLazyLoading) {
				return;
			}

			bool isOnEditMode = !Farm.Instance.EditModeMgr.IsOnEditMode();			
			EditModeMgr EditMgr = Farm.Instance.EditModeMgr;

			userState.gameObject.SetActive (!isOnEditMode);
			WorldBtn.SetActive (!isOnEditMode);
			menu.gameObject.SetActive (!isOnEditMode);
			homeContainer.BtnDeco.SetActive (isOnEditMode);
			bottom.btnDeco.SetActive(isOnEditMode);

            if (isOnEditMode) {
                if (EditMgr.IsOnEditMode()) {
					EditMgr.EndEditMode();
                }
				EditMgr.StartEditMode();
				EditMgr.ChangeMode(EditModeState.LandScape);
            } else {
				EditMgr.EndEditMode();
            }

			if (EditModeIndicator != null) {
				EditModeIndicator.SetActive(isOnEditMode);
			}
			SetEditModeUI(isOnEditMode);
		}

		/// <summary>
		/// Enters edit mode first if needed, hiding the same HUD pieces as OnToggleEditMode, then
		/// picks the mode matching the pressed button. Any other object keeps the current mode.
		/// </summary>
		public void SelectEditModeState(GameObject obj) {
			EditModeMgr editModeMgr = Farm.Instance.EditModeMgr;
			if(!editModeMgr.IsOnEditMode()) {
				userState.gameObject.SetActive(false);
				WorldBtn.SetActive(false);
				menu.gameObject.SetActive(false);
				editModeMgr.StartEditMode();
			}
			if(BtnLandScapeMode.Equals(obj)) {
				editModeMgr.ChangeMode(EditModeState.LandScape);
			} else if(BtnFloorMode.Equals(obj)) {
				editModeMgr.ChangeMode(EditModeState.Floor);
			}
			SetEditModeUI(true);
		}

		/// <summary>
		/// For each mode, exactly one of the plain button or its "Up" variant is shown: the Up
		/// variant marks the mode now active. With edit UI off, all of them are hidden.
		/// </summary>
		public void SetEditModeUI(bool isShowEditUI) {
			EditModeState curMode = Farm.Instance.EditModeMgr.CurModeState;

			if (BtnEditModeOff != null) {
				BtnEditModeOff.SetActive(isShowEditUI);
			}
			if (BtnDecoStoreAll != null) {
				BtnDecoStoreAll.SetActive(isShowEditUI);
			}
			if (EditSubModeUI != null) {
				EditSubModeUI.gameObject.SetActive(isShowEditUI);
			}
			if (BtnFloorMode != null) {
				BtnFloorMode.SetActive(isShowEditUI && curMode != EditModeState.Floor);
			}
			if (BtnFloorModeUp != null) {
				BtnFloorModeUp.SetActive(isShowEditUI && curMode == EditModeState.Floor);
			}
			if (BtnLandScapeMode != null) {
				BtnLandScapeMode.SetActive(isShowEditUI && curMode != EditModeState.LandScape);
			}
			if (BtnLandScapeModeUp != null) {
				BtnLandScapeModeUp.SetActive(isShowEditUI && curMode == EditModeState.LandScape);
			}
		}

		/// <summary>
		/// Any value other than LandScape is treated as Floor when choosing which buttons to
		/// highlight.
		/// </summary>
		public void ActiveEditModeBtn(EditModeState activeMode) {
			if (activeMode == EditModeState.LandScape) {
				if (BtnLandScapeModeUp != null) {
					BtnLandScapeModeUp.SetActive(true);	
				}
				if (BtnLandScapeMode != null) {
					BtnLandScapeMode.SetActive(false);	
				}
				if (BtnFloorMode != null) {
					BtnFloorMode.SetActive(true);	
				}
				if (BtnFloorModeUp != null) {
					BtnFloorModeUp.SetActive(false);	
				}
			} else {
				if (BtnLandScapeModeUp != null) {
					BtnLandScapeModeUp.SetActive(false);	
				}
				if (BtnLandScapeMode != null) {
					BtnLandScapeMode.SetActive(true);	
				}
				if (BtnFloorMode != null) {
					BtnFloorMode.SetActive(false);	
				}
				if (BtnFloorModeUp != null) {
					BtnFloorModeUp.SetActive(true);	
				}
			}
		}

		public void OnDecoStoreAll() {
			ConfirmGeneralUI confirmUI = UIManager.Instance.Open<ConfirmGeneralUI>();
			if (confirmUI != null) {
				confirmUI.Title = L.Get("StoreAll.Title");
				confirmUI.Text = L.Get("StoreAll.Text");
				confirmUI.OkText = L.Get("Btn.StoreAll");
				confirmUI.OkCallback	= new EventDelegate(DecoStoreAll);
			}
		}

		private void DecoStoreAll() {
			StartCoroutine(DecoStoreAllCoroutine());
		}

		/// <summary>
		/// Asks the server to store all decorations. On success, every Deco is removed from the
		/// farm, marked stored and shrunk away, except SRare or Landmark decorations that are
		/// linked through TimeReduceFacilityObjectId; those are kept and listed. EditModeMgr
		/// receives that list after the request has finished.
		/// </summary>
		private IEnumerator DecoStoreAllCoroutine() {
			List<Transform> inScreenFacility = new List<Transform>();

			var helper = new ActionHelper<ResponseBase>(new FacilityStoreAllAction(User.Instance.Context, null) { GameObject = this.gameObject, }, false, false);
			
			List<string> LandFailIdList = new List<string>();
			List<Facility> removeFacilities = new List<Facility>();
			yield return helper.StartCoroutine((ResponseBase response) => {
				bool flagCheck = false;
				List<string> removeFacilityIds = new List<string>();
				foreach (KeyValuePair<string,Facility> entry in Farm.Instance.Terrain.Facilities) {
					Facility facility = entry.Value;
					
					if (facility.Data.Type != FacilityType.Deco) {
						continue;
					}

					// A linked SRare or Landmark decoration stays on the farm. Its id goes into
					// LandFailIdList and the alert is raised after the loop.
					if (facility.Data.Rank == Data.Deco_Rank.SRare || facility.Data.DecoType == DecoType.Landmark) {
						if (!string.IsNullOrEmpty(facility.Model.TimeReduceFacilityObjectId)) {
							flagCheck = true;
							LandFailIdList.Add(facility.ObjectId);
							continue;
						}
					}
					
					Deco deco = facility.GetComponent<Deco>();
					if (deco != null) {
	                    deco.ClearButterfly();
					}
					
					removeFacilityIds.Add(facility.ObjectId);
					Farm.Instance.RemoveFacilityObject(facility.Model, facility.Data);
					facility.Model.IsStored = true;
					// The 0.4 second shrink matches the delayed Destroy below, so each object
					// disappears only once its tween has ended.
					HOTween.To(facility.transform, 0.4f, "localScale", new Vector3(0f, 0f, 0f), false, EaseType.EaseInCirc, 0f);					
					Instance.bottom.UpdateInstalledDeco(-1, facility.Data.DecoType);
					Instance.bottom.UpdateDP(-1, facility.GetDP());
					
					InScreenCheck(facility.transform, ref inScreenFacility);
					
					removeFacilities.Add(facility);
				}
            
				// Terrain removal is deferred until the enumeration of Terrain.Facilities has
				// finished. Both lists are filled together, so index i refers to the same facility
				// in each.
				for (int i = removeFacilityIds.Count - 1; i >= 0; --i) {
					Facility tmp = removeFacilities[i];
					if (tmp == null) {
						continue;
					}
					Farm.Instance.Terrain.RemoveFacility(tmp.ObjectId, tmp.Col, tmp.Row);
					Destroy(tmp.gameObject, 0.4f);
				}
				DecoStoreEffect(inScreenFacility);
            
				if (flagCheck) {
					AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
					if (alertUI != null) {
						alertUI.Show(L.Get("Msg.StoreAllUsingSRare"));
					}
				}
                
				// The fence list is cleared after the decorations are stored.
				StaticObjects.Instance.FenceList.Clear();
				return true;
			}, null, false);

			Farm.Instance.EditModeMgr.OnDecoStoreAll(LandFailIdList);			
		}

		/// <summary>
		/// Plays a world-space effect at each collected facility. If the deco button exists, it
		/// also sends a UI effect from each facility toward that button.
		/// </summary>
		private void DecoStoreEffect(List<Transform> inScreenFacility) {
			if (inScreenFacility.Count <= 0) {
				return;
			}

			// 3D effect logic.
			for (int i = 0; i < inScreenFacility.Count; ++i ) {
				if (inScreenFacility[i] == null) {
					continue;
				}

				Vector3 position = inScreenFacility[i].position;
				Effect.Create("ID16.prefab", position);
			}

			// UI effect logic.
			if (BtnDecoOrigin != null) {
				for (int i = 0; i < inScreenFacility.Count; ++i ) {
					if (inScreenFacility[i] == null) {
						continue;
					}
					
					string name = "DecoStore";
					UIEffect.Create(name, inScreenFacility[i].gameObject, BtnDecoOrigin);
				}
			}
		}

		/// <summary>
		/// Only facilities whose viewport position lies within 0 to 1 on both axes are collected.
		/// Because the limit check runs before adding, at most five are collected: counts 0 through
		/// 4 still pass.
		/// </summary>
		private void InScreenCheck(Transform target, ref List<Transform> inScreenFacility) {
			// 4개 이상부터는 복잡하므로...
			if (inScreenFacility.Count > 4) {
				return;
			}

			Vector3 targetPosition = Camera.main.WorldToViewportPoint(target.position);
			if (targetPosition.x >= 0 && targetPosition.x <= 1 && targetPosition.y >= 0 && targetPosition.y <= 1) {
				inScreenFacility.Add(target);
			}
		}
		#endregion

		#region ScreenShot
		/// <summary>
		/// The status widget itself stays active and only toggles its own screenshot visibility;
		/// the other HUD pieces are hidden while screenshot mode is active.
		/// </summary>
		public void ScreenShotMode(bool active) {
			bool flag = !active;

			userState.gameObject.SetActive (true);
			userState.ScreenShotModeVisible (flag);
			homeContainer.gameObject.SetActive (flag);
			WorldBtn.SetActive (flag);
			bottom.btnShop.SetActive (flag);
			bottom.btnDeco.SetActive (flag);
		}
		#endregion

		public void OnToggleScreenShot() {
			if (!Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}

			UIManager.Instance.Open<ScreenshotUI> ();
		}

		/// <summary>
		/// Null is treated as empty, and an unchanged message is ignored. Going from empty to text
		/// rebases the tween on the current position: with from.y 100, to.y 60 and the bar at 100,
		/// it plays from 100 to 60. Any other change plays the tween in reverse.
		/// </summary>
		public void SetNoticeMsg(string msg) {

			if (string.IsNullOrEmpty(msg)) {
				msg = string.Empty;
			}

			if( ContainerNoticeTweener == null || noticeMsg == msg ) {			
				return ;
			}
				
			LabelNotice.text = msg;
			if( string.IsNullOrEmpty( noticeMsg ) && !string.IsNullOrEmpty(msg) ) {
				float moveY = ContainerNoticeTweener.from.y - ContainerNoticeTweener.to.y;
				float myY = ContainerNoticeTweener.gameObject.transform.localPosition.y;
				ContainerNoticeTweener.from.y = myY;
				ContainerNoticeTweener.to.y = myY - moveY;
				ContainerNoticeTweener.ResetToBeginning();
				ContainerNoticeTweener.PlayForward();
			} else {
				ContainerNoticeTweener.PlayReverse();
			}

			noticeMsg = msg;
		}

		/// <summary>
		/// Ignored in edit mode or when the tutorial gate rejects it; otherwise the shop, deco,
		/// menu and world buttons are shown or hidden together.
		/// </summary>
		public void SetBtnsOnBack(bool active) {
			if (Farm.Instance.EditModeMgr.IsOnEditMode() || !Tutorial.Tutorial.Instance.IsEnable(this)) {
				return;
			}
			if (BtnShopOrigin != null) {
				BtnShopOrigin.SetActive(active);
			}
			if(BtnDecoOrigin != null) {
				BtnDecoOrigin.SetActive(active);
			}
			if(menu != null && menu.gameObject != null) {
				menu.gameObject.SetActive(active);
			}
			if(WorldBtn != null) {
				WorldBtn.SetActive(active);
			}
		}

		#region LoginReward
		/// <summary>
		/// The login reward button is hidden whether the request succeeds or fails. On success,
		/// closing the monthly reward screen leads to the new or returned user check.
		/// </summary>
		public void OpenLoginRewardUI() {
			UIManager.Instance.ShowIndicator();
			var action = new GameAction.Login.LoginRewardGetAction(User.Instance.Context);
			var helper = new ActionHelper<ResponseBase>(action, false, false);
			helper.StartCoroutine(delegate(ResponseBase response) {
				UIManager.Instance.HideIndicator();
				LoginMonthlyRewardUI loginMonthlyRewardUI = UIManager.Instance.Open<LoginMonthlyRewardUI>();
				if (loginMonthlyRewardUI != null) {
					loginMonthlyRewardUI.BtnClick = new EventDelegate(OpenNewReturnedLoginRewardUI);
				}
				LoginRewardUIBtn.SetActive(false);
				return true;
			}, delegate (ResponseBase response) {
				UIManager.Instance.HideIndicator();
				LoginRewardUIBtn.SetActive(false);
				return false;
			}, false);
		}

		/// <summary>
		/// Runs only when no login reward is pending and no weekly flag is stored for this user and
		/// refresh day. Only the NewUser and ReturnedUser types push the extra reward screen;
		/// Normal does nothing.
		/// </summary>
		private void OpenNewReturnedLoginRewardUI() {
			if (!User.Instance.HasLoginReward && PlayerPrefs.GetInt(string.Format("{0}.LoginWeekly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 0) == 0) {
				switch (User.Instance.LoginRewardType) {
				case LoginRewardType.Normal:
					break;
				case LoginRewardType.NewUser:
					UIManager.Instance.Push<LoginRewardForNewReturnedUserUI>();
					break;
				case LoginRewardType.ReturnedUser:
					UIManager.Instance.Push<LoginRewardForNewReturnedUserUI>();
					break;
				}
			}
		}

		#endregion
		#region IOSTemp

		public GameObject BtnIOSTemp;

		public void OnIOSTemp() {
			UIManager.Instance.Open<IOSTempUI>();
		}

		#endregion
	}
}
