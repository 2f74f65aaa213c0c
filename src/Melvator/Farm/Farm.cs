/*
 * Builds, draws and keeps alive either the player's own farm scene or a visited friend's farm, all
 * inside one Unity component. Initialize prepares the terrain and starts RenderObjects.
 * RenderObjects draws every placed facility from the current farm user's data, either in batches
 * or, when a fresh screenshot exists, lazily behind that screenshot. Load then hands the post-draw
 * setup to a FarmHelper chosen by whether the user is visiting. Facility GameObjects are pooled
 * per prefab name in facilityObjects, with facilityUsedCount tracking how many were handed out in
 * the current draw; RemoveObjects resets that count before a redraw. A polling coroutine syncs
 * server state, and pause and resume handling chooses between logout, reconnect or nothing, with
 * Reconnect wiping and redrawing the farm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Action;
using Melvator.Analytics;
using Melvator.Data;
using Melvator.Effect;
using Melvator.GameAction.HappySeconds;
using Melvator.GameAction.Login;
using Melvator.GameAction.Reconnect.Login;
using Melvator.GameEvent;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Resources = UnityEngine.Resources;
using Screen = UnityEngine.Screen;
using EventType = Melvator.Types.EventType;
using IgaworksUnity;
using GachaManager = Melvator.Farm.Gacha.GachaManager;


namespace Melvator.Farm
{
	/// <summary>
	/// Awake stores the component in the static _instance, and most code here and in the nested
	/// helpers reaches the farm through Instance rather than through a reference.
	/// </summary>
	public class Farm : MonoBehaviour
	{
		#region Variables
        
		public bool IsFirstLoad;

		public Dictionary<string, float> FloatingMessageTimeForAreaObstacle = new Dictionary<string, float>();

		public bool IsFarmLoaded;

		public bool isFirstHappySecond = true;

		public bool IsFirstFarmLoaded;

		public bool IsReconnecting;

		public bool IsMovingToOtherFarm;


		private static Farm _instance;

		/// <summary>
		/// Picks the behavior for the own farm versus a visited farm. Awake starts with
		/// FarmHelperMine and OnSwitchFarm replaces it, so every call forwarded to farmHelper
		/// follows the visiting flag as it was at the last switch.
		/// </summary>
		private FarmHelper farmHelper;

		public EditModeMgr EditModeMgr = new EditModeMgr();


		public FarmTerrain Terrain;


		/// <summary>
		/// Holds at most one live water ripple per touched cell, keyed by an AreaPositionData built
		/// from col and row. WaterTouch adds entries and DestroyWaterEffect removes them after the
		/// effect's animation length.
		/// </summary>
		private Dictionary<Melvator.Data.AreaPositionData, GameObject> waterEffectDic = new Dictionary<Melvator.Data.AreaPositionData, GameObject>();


		private Melvator.UI.Title titleUI;

		/// <summary>
		/// Set by OnRatePopUpClose when the user rated the app. On the next resume with
		/// IsPreventReconnect set, it triggers GetReviewReward and is then cleared.
		/// </summary>
		protected bool isPausedForReview = false;

		/// <summary>
		/// When true, resuming keeps IsPreventReconnect set after the review branch runs, so a
		/// later resume still skips the logout and reconnect checks.
		/// </summary>
		public bool isPausedForPurchase;
		
		
		public GameObject Island;
		public GameObject Grid;
		public GameObject Board;
		public GameObject RoadsideShop;
		public GameObject PostMail;
		public GameObject PostBox;
		public UIEventBoard EventBoard;
		public Aimit aimit;
		public Pelican pelican;
		public AdvManager AdvManager;
		public EventQuestMonthlyObject MonthlyQuestObject;
		public GameObject ObstacleGroup;
		public AreaManager AreaManager;
		public Gacha.MelvatorManager MelvatorManager;
		public MediationManager MediationManager;
		public NpcQuestManager NpcQuestManager;
		/// <summary>
		/// Direction of the last GridMove request: 1 for show, -1 for hide, 0 before any call. A
		/// new request with a different value makes the running animation stop at its next check.
		/// </summary>
		private int gridMoveState;

		/// <summary>
		/// Keeps more than one ShowAppReviewDialog wait from being pending at once. It is set when
		/// the wait starts and cleared right before the native popup is built.
		/// </summary>
		private bool IsTryToShowReview;

		public SpriteRenderer ScreenshotSprite;

		/// <summary>
		/// True only while DrawFarmLazy is running, between its lazy-load start and end events.
		/// </summary>
		public bool isLazyLoading;


		/// <summary>
		/// Objects created during a visit that are not put in the pool. RemoveObjects destroys
		/// every one of them before the next draw.
		/// </summary>
		protected List<GameObject> facilityRemovableObjects;

		/// <summary>
		/// Pool of facility GameObjects keyed by prefab resource name. List order is kept across
		/// draws, so index-based reuse in CreateFacility hands back the same objects in the same
		/// order.
		/// </summary>
		private Dictionary<string, List<GameObject>> facilityObjects;

		/// <summary>
		/// For each resource name, how many pooled objects have been handed out in the current
		/// draw. It is the next index CreateFacility tries to reuse, and the draw routines hide
		/// every pooled object from this index on.
		/// </summary>
		private Dictionary<string, int> facilityUsedCount;
		#endregion Variables


		#region Properties
		/// <summary>
		/// Singleton Str
		/// </summary>
		public static Farm Instance { get { return _instance; } }

		/// <summary>
		/// 팜 생성 여부를 가지고 있다.
		/// </summary>
		public bool IsFarmInitiated
		{
			// The answer depends on the active helper: the own-farm helper also requires
			// IsFirstFarmLoaded, which Initialize sets and DestroyFarm clears, while the visiting
			// helper only checks that the singleton exists.
			get { return farmHelper.IsFarmInitiated(); }
		}

		public UserSchema user { get; set; }

		public GameObject LatestTouchedObject;

		public bool IsPreventReconnect { get; set; }

		public GachaManager GachaManager { get; set; }
		#endregion Properties


		#region Functions
        
		/// <summary>
		/// Gates farm touch input. Load sets it false, WaitTouchable or EndingFirstEnterFarmEffect
		/// sets it true again, and ShowAppReviewDialog waits for it.
		/// </summary>
		public bool IsTouchable = false;


		private void Awake()
		{
			// The singleton is registered first so that helper code reading Instance during the
			// first Load finds this object.
			_instance = this;
			farmHelper = new FarmHelperMine(this);
			IsFirstLoad = true;
			IsFarmLoaded = false;
			// Starts true so resume handling does not reconnect before the first Load completes;
			// both helper Load methods clear it at their end.
			IsMovingToOtherFarm = true;
			IsReconnecting = false;
			isPausedForReview = false;
			IsPreventReconnect = false;

			// Pool containers are created here, and RemoveObjects recreates them if they are ever
			// null.
			facilityRemovableObjects = new List<GameObject>();
			facilityObjects = new Dictionary<string, List<GameObject>>();
			facilityUsedCount = new Dictionary<string, int>();
			
		}
		
		/// <summary>
		/// The facility currently being dragged. A tap on empty ground in UpdateCoroutine lands it
		/// and clears this reference.
		/// </summary>
		public Facility CurMovingFacility = null;
		
		private void OnEnable()
		{
			// Subscribing in OnEnable and unsubscribing in OnDisable stops the static
			// logMessageReceived event from calling a disabled or destroyed farm.
			Application.logMessageReceived += SentryLogHandler;
		}

		private void OnDisable()
		{
			Application.logMessageReceived -= SentryLogHandler;
		}

		/// <summary>
		/// Forwards only Exception log entries to Common.ravenClient, tagged with the user id and
		/// OS type. It does nothing until that client exists.
		/// </summary>
		public void SentryLogHandler(string condition, string stackTrace, LogType type)
		{
			if (Common.ravenClient == null)
			{
				return;
			}

			if (type == LogType.Exception)
			{
				Common.ravenClient.CaptureException(condition, stackTrace, new Dictionary<string, string>()
				{
					{"userid", User.Instance.UserId},
					{"ostype", Version.OSType.ToString()}
				});
			}
		}

		public void DestroyFarm()
		{
			farmHelper.DestroyFarm();
		}

		#region Farm.FarmHelper


		/// <summary>
		/// Rebuilds the helper from User.Instance.IsVisiting, so it must run after the visiting
		/// flag changes and before the next Load.
		/// </summary>
		public void OnSwitchFarm(object sender, CommonEventArgs args)
		{
			if (User.Instance.IsVisiting)
			{
				farmHelper = new FarmHelperFriend(this);
			}
			else
			{
				farmHelper = new FarmHelperMine(this);
			}
		}


		/// <summary>
		/// Operations that differ between the own farm and a visited farm. Each instance keeps the
		/// Farm it was built for in the protected Farm field.
		/// </summary>
		public abstract class FarmHelper
		{
			protected Farm Farm;


			public abstract bool IsFarmInitiated();

			public abstract void DestroyFarm();

			public abstract void Load(bool isOpenRoadsideShop);

			public abstract void SetPostBox();

			public abstract string GetFruitTreeModelName(string objectId, string dataId, int level);

			public abstract void AddFacilityObject(string resourceName, string objectId, Facility facility);


			public FarmHelper(Farm farm)
			{
				Farm = farm;
			}
		}


		public class FarmHelperFriend : FarmHelper
		{
			public FarmHelperFriend(Farm farm) : base(farm)
			{
			}


			/// <summary>
			/// A visited farm counts as initiated whenever the singleton exists, without looking at
			/// IsFirstFarmLoaded.
			/// </summary>
			public override bool IsFarmInitiated()
			{
				if (Instance != null)
				{
					return true;
				}

				return false;
			}


			/// <summary>
			/// Does nothing, so DestroyFarm while visiting keeps both the singleton and
			/// IsFirstFarmLoaded.
			/// </summary>
			public override void DestroyFarm()
			{
			}


			/// <summary>
			/// Post-draw setup for a friend's farm. Compared with the own-farm Load it skips post,
			/// tutorial, polling and happy-seconds application, passes true where the own-farm path
			/// passes false to VisitClouds.Open, and forwards isOpenRoadsideShop to InitAngle.
			/// </summary>
			public override void Load(bool isOpenRoadsideShop)
			{
				// The flag is read up front because IsFirstLoad is set false at the end of this
				// method, while the coroutines started here still need the original value.
				var isFirstLoad = Instance.IsFirstLoad;
				Instance.InitObstacles();
				Instance.IsTouchable = false;
				HappySecondsObject.Instance.FarmInit();
				InitHappySecondsDecos();

				FarmUI.Instance.Init();

				VisitClouds.Create(true);
				VisitClouds.HideTip();
				VisitClouds.SetActiveLoadingPercent(false);
				VisitClouds.Open(isFirstLoad, true);
				CoroutineManager.Instance.StartCoroutine(Instance.WaitTouchable(isFirstLoad));
				Assets.UnloadAll();
				Assets.UnloadUnusedResources();

				CoroutineManager.Instance.StartCoroutine(MainCamera.Instance.InitAngle(isFirstLoad, isOpenRoadsideShop));

				if (!SoundManager.Instance.IsDefaultBGM)
				{
					SoundManager.Instance.PlayDefaultBGM();
				}

				// Clearing both flags last marks the farm as settled, so later loads skip
				// first-load steps and OnApplicationPause may consider reconnects again.
				Instance.IsFirstLoad = false;
				Instance.IsMovingToOtherFarm = false;
			}


			/// <summary>
			/// Resets isFirstHappySecond on the owning Farm and logs the visit with the visited
			/// user's id, not the player's.
			/// </summary>
			private void InitHappySecondsDecos()
			{
				HappySecondsRecommendIndicator.Instance.InitHappySecondsDecos();

				Farm.isFirstHappySecond = true;
				Melvator.Analytics.Logger.Farm.Visit(User.Instance.VisitingUserId);
			}


			public override void SetPostBox()
			{
			}


			public override string GetFruitTreeModelName(string objectId, string dataId, int level)
			{
				return string.Format("{0}_{1}.prefab", dataId, level);
			}


			/// <summary>
			/// A friend's farm keeps nothing in the pool: the facility's GameObject goes to the
			/// removable list, and RemoveObjects destroys that list.
			/// </summary>
			public override void AddFacilityObject(string resourceName, string objectId, Facility facility)
			{
				Farm.facilityRemovableObjects.Add(facility.gameObject);
			}
		}


		public class FarmHelperMine : FarmHelper
		{
			public FarmHelperMine(Farm farm) : base(farm)
			{
			}


			/// <summary>
			/// The own farm counts as initiated only after Initialize set IsFirstFarmLoaded and
			/// while the singleton still exists.
			/// </summary>
			public override bool IsFarmInitiated()
			{
				if (!Farm.IsFirstFarmLoaded)
				{
					return false;
				}

				if (Instance != null)
				{
					return true;
				}

				return false;
			}


			/// <summary>
			/// IsFirstFarmLoaded is cleared first so IsFarmInitiated reports false at once.
			/// DestroyImmediate then removes the Farm component right away instead of at the end of
			/// the frame, and the static reference is dropped.
			/// </summary>
			public override void DestroyFarm()
			{
				Farm.IsFirstFarmLoaded = false;

				if (null != Instance)
				{
					DestroyImmediate(Instance);
					_instance = null;
				}
			}


			/// <summary>
			/// Post-draw setup for the player's own farm. The steps under isFirstLoad run once per
			/// session, including the reward timer, GameEventManager, aimit init, polling, post
			/// box, anniversary check, treasure-box push and purchase plugin init.
			/// </summary>
			public override void Load(bool isOpenRoadsideShop)
			{
				// Captured before InitObstacles for the same reason as in the friend helper:
				// IsFirstLoad is cleared at the end, while coroutines started here keep the
				// original value.
				var isFirstLoad = Farm.Instance.IsFirstLoad;
				Farm.Instance.InitObstacles(isFirstLoad);
				Farm.Instance.IsTouchable = false;


				HappySecondsObject.Instance.FarmInit();


				InitHappySecondsDecos();
				HappySecondsReceiveAllButton.Create();
				SetPostMail();


				Tutorial.Tutorial.Instance.Resume();


				FarmUI.Instance.Init();


				// One-time setup that must not repeat on later loads, because Polling loops
				// forever and a second copy would double the requests.
				if (isFirstLoad)
				{
					Instance.MelvatorManager.RewardTimer();
					Farm.Instance.gameObject.AddMissingComponent<GameEventManager>();
					CoroutineManager.Instance.StartCoroutine(Farm.aimit.Init());
					CoroutineManager.Instance.StartCoroutine(Polling());
					SetPostBox();
					CheckAnniversary();
					CheckFirstTreasureBoxLocalPush();
					IabPlugin.Instance.Init();
				}


				// With pending happy seconds, ApplyHappySeconds runs and opens the notice itself
				// after finishing on a first load. Otherwise the notice opens here directly, so a
				// first load opens it through exactly one of the two paths.
				if (Melvator.Helper.HappySecondsHelper.GetTotalSeconds(User.Instance.HappySeconds) > 0)
				{
					CoroutineManager.Instance.StartCoroutine(ApplyHappySeconds(isFirstLoad));
				}
				else if (isFirstLoad)
				{
					CoroutineManager.Instance.StartCoroutine(OpenNotice());
				}


				VisitClouds.Create(true);
				VisitClouds.HideTip();
				VisitClouds.SetActiveLoadingPercent(false);
				VisitClouds.Open(isFirstLoad, false);
				CoroutineManager.Instance.StartCoroutine(Instance.WaitTouchable(isFirstLoad));
				Assets.UnloadAll();
				Assets.UnloadUnusedResources();


				CoroutineManager.Instance.StartCoroutine(MainCamera.Instance.InitAngle(isFirstLoad));


				// On later loads the music restarts only when something has switched away from the
				// default track.
				if (isFirstLoad || !SoundManager.Instance.IsDefaultBGM)
				{
					SoundManager.Instance.PlayDefaultBGM();
				}


				// First entry locks touch and sets a slow zoom sensitivity;
				// EndingFirstEnterFarmEffect restores touch and sets the sensitivity to 0.1.
				if (isFirstLoad)
				{
					MainCamera.Instance.movingzoomSensitive = .02f;
					Farm.Instance.IsTouchable = false;
					MainCamera.Instance.IsTouchable = false;
					CoroutineManager.Instance.StartCoroutine(EndingFirstEnterFarmEffect());
					// Unity's sleepTimeout is given in seconds, so the screen may dim after 60
					// seconds without input.
					Screen.sleepTimeout = 60;
				}


				Instance.IsFirstLoad = false;
				Instance.IsMovingToOtherFarm = false;
			}


			/// <summary>
			/// The mail object is shown only when GiftCoinList has items. The new-mail indicator is
			/// shown only when a time was recorded before and the newest gift is later. Example:
			/// UpdatedTime 100 and newest ReceivedAt 150 turns the indicator on and stores 150, so
			/// the next call turns it off unless a gift newer than 150 arrives; with UpdatedTime 0
			/// it stays off.
			/// </summary>
			private void SetPostMail()
			{
				if (null == Instance.PostMail)
				{
					return;
				}

				UIPost uiPost = Instance.PostMail.GetComponent<UIPost>();
				if (null == uiPost || null == uiPost.Mail)
				{
					return;
				}

				bool has = (null != User.Instance.GiftCoinList && User.Instance.GiftCoinList.Count > 0);
				uiPost.Mail.SetActive(has);

				if (has)
				{
					// Sorts the shared list in place, newest first, so index 0 holds the latest
					// ReceivedAt.
					User.Instance.GiftCoinList.Sort((GiftCoinInfo x, GiftCoinInfo y) =>
						y.ReceivedAt.CompareTo(x.ReceivedAt));

					uiPost.SetActiveIndicator(uiPost.UpdatedTime > 0 &&
					                          uiPost.UpdatedTime < User.Instance.GiftCoinList[0].ReceivedAt);

					uiPost.UpdatedTime = User.Instance.GiftCoinList[0].ReceivedAt;
				}
				else
				{
					uiPost.SetActiveIndicator(false);
				}
			}


			/// <summary>
			/// This variant only logs the visit with the player's own id; the friend variant also
			/// resets the happy-seconds decorations.
			/// </summary>
			private void InitHappySecondsDecos()
			{
				Melvator.Analytics.Logger.Farm.Visit(User.Instance.UserId);
			}


			/// <summary>
			/// The post box is active exactly when GiftBoxItem has at least one item; a missing
			/// PostBox object is skipped.
			/// </summary>
			public override void SetPostBox()
			{
				bool has = (null != User.Instance.GiftBoxItem && User.Instance.GiftBoxItem.Count > 0);
				if (null != Instance.PostBox)
				{
					Instance.PostBox.SetActive(has);
				}
			}


			/// <summary>
			/// 도감 업적 - 기념일 체크
			/// </summary>
			private void CheckAnniversary()
			{
				// diff is the number of days between joining and now as counted by
				// Timer.GetDayCount; for example, a join day count of 100 and a current count of
				// 465 give 365.
				int joinDateCount = Timer.GetDayCount(User.Instance.Info.JoinAt);
				int todayDayCount = Timer.GetDayCount(Timer.GetTimestamp());
				var diff = todayDayCount - joinDateCount;

				// Returns quietly when the achievement table, its Type index or the Anniversary
				// entry is missing.
				MissionType type = MissionType.Anniversary;
				var data = ConstData.Instance.Achievement;
				if (data == null || data.Index == null || !data.Index.ContainsKey("Type") ||
				    !data.Index["Type"].ContainsKey(type))
				{
					return;
				}


				List<string> keys = data.Index["Type"][type];
				foreach (string key in keys)
				{
					if (!data.ContainsKey(key))
					{
						continue;
					}

					AchievementData achieveData = data[key];
					if (achieveData == null || achieveData.Type != type)
					{
						continue;
					}

					// Skips achievements the user has no record of, and those already at or past
					// the last level.
					AchievementModel achieveModel = User.Instance.GetAchievement(key);
					if (achieveModel == null || achieveData.Levels == null || achieveData.Levels.Count <= achieveModel.Level)
					{
						continue;
					}

					// On the global production target, progress is reported for every level from
					// last to first, scaling the stored Count by each level's Scale; a Count of 12
					// with Scale 0.5 reports 6.
					if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL)
					{
						for (int j = achieveData.Levels.Count - 1; j >= 0; j--)
						{
							GameEvent.GameEvent.OnAchievementIncrement(null,
								new AchievementIncrementEventArgs(key, achieveData.Levels[j].Code, (int)(achieveModel.Count * achieveData.Levels[j].Scale)));
						}
					}

					if (achieveModel.Level == 0)
					{
						continue;
					}

					if (achieveModel.Collected == null)
					{
						continue;
					}

					// Completion fires when the stored Count equals the day difference and the
					// flag at index Level - 1 is still false. The first match ends the loop, so
					// each call raises at most one completion event.
					if (achieveModel.Count == diff &&
					    achieveModel.Collected.Count > achieveModel.Level - 1 &&
					    !achieveModel.Collected[achieveModel.Level - 1])
					{
						GameEvent.GameEvent.OnAchievementComplete(
							Farm.Instance.gameObject,
							new AchievementEventArgs(achieveData.Id, AchievementType.Main));
						break;
					}
				}
			}


			/// <summary>
			/// Marks every pending happy-seconds entry as used, hides the farm UI, waits 2 seconds
			/// and asks the server to apply them. The UI fades back in on an error, on a zero
			/// reduction, or when HappySecondsEffects finishes.
			/// </summary>
			private IEnumerator ApplyHappySeconds(bool isFirstLoad)
			{
				var user = User.Instance;

				foreach (var item in user.HappySeconds)
				{
					var value = item.Value;
					value.Used = true;
				}

				// FarmUI is made transparent and its alpha tween reset, so a later PlayForward
				// fades it in from zero.
				UIPanel panel = FarmUI.Instance.GetComponent<UIPanel>();
				panel.alpha = 0;

				TweenAlpha tween = FarmUI.Instance.GetComponent<TweenAlpha>();
				tween.ResetToBeginning();

				yield return new WaitForSeconds(2f);

				var action = new HappySecondsApplyAction(User.Instance.Context)
				{
					GameObject = Farm.gameObject
				};

				var helper = new ActionHelper<ResponseHappySeconds>(action, false);
				yield return helper.StartCoroutine(response =>
				{
					// A non-positive ReduceTime means there is nothing to apply: only restore the
					// UI.
					if (response.ReduceTime <= 0)
					{
						tween.PlayForward();
						return true;
					}

					user.UpdateTodayHappySeconds(response.UpdateHappySeconds);
					Melvator.Helper.HappySecondsHelper.ApplyHappySecondsReduceTime(user, response.ReduceTime);
					Farm.StartCoroutine(HappySecondsEffects(response.ReduceTime));

					// The camera moves to the first facility whose DataId is the house, if one is
					// placed.
					Facility HouseObject = null;
					foreach (KeyValuePair<string, Facility> keyValuePair in Farm.Instance.Terrain.Facilities)
					{
						if (keyValuePair.Value.DataId == Define.HouseId)
						{
							HouseObject = keyValuePair.Value;
							break;
						}
					}

					if (null != HouseObject)
					{
						MainCamera.Instance.movingzoomSensitive = .1f;
						MainCamera.Instance.MoveTo(HouseObject.transform.position, 2f, 6.5f);
					}

					return true;
				}, response =>
				{
					tween.PlayForward();
					return false;
				});

				// A fixed 4 second pause keeps the notice from opening over the happy-seconds
				// effects.
				yield return new WaitForSeconds(4f);

				if (isFirstLoad)
				{
					CoroutineManager.Instance.StartCoroutine(OpenNotice());
				}
			}


			/// <summary>
			/// Waits one frame before spawning the rainbow and rain effects, then fades the farm UI
			/// back in 3 seconds later.
			/// </summary>
			private IEnumerator HappySecondsEffects(int reduceTime)
			{
				yield return null;

				UIEffect.Create("HappySecondsRainbow", Vector3.zero, Vector3.zero);
				Effect.Effect.Create("HappySecondsRain.prefab", Vector3.zero);


				SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("se156_happy_tap_add.ogg");

				yield return new WaitForSeconds(3f);

				var tween = FarmUI.Instance.GetComponent<TweenAlpha>();
				tween.PlayForward();
			}


			/// <summary>
			/// The notice is shown only once the Intro_3 tutorial step is recorded. It requests
			/// popup resources, waits 2 seconds, then shows the popup named by the format string
			/// filled with the lowercased deploy target.
			/// </summary>
			private IEnumerator OpenNotice()
			{
				if (!User.Instance.TutorialStep.ContainsKey((int) TutorialStep.Intro_3))
				{
					yield break;
				}

                IgaworksUnityWrapper.LiveOps.requestPopupResource();
                yield return new WaitForSeconds(2f);

				string pop = string.Format("qltonk_{0}", Version.DeployTarget.ToString().ToLower());
                IgaworksUnityWrapper.LiveOps.showPopUp(pop);
            }


			/// <summary>
			/// First-entry sequence. It unlocks touch and waits until the quest list is active
			/// before initializing it. After 2.3 seconds it runs the treasure-box story, and only
			/// once that callback fires does it continue with discounts, login rewards, the event
			/// board and push checks.
			/// </summary>
			private IEnumerator EndingFirstEnterFarmEffect()
			{
				Farm.IsTouchable = true;
				FarmUI.Instance.InitRecommend();
				MainCamera.Instance.IsTouchable = true;
				MainCamera.Instance.movingzoomSensitive = .1f;
				MainCamera.Instance.UIHiddenStartTime = Time.time;
				Assets.UnloadAll();
				Assets.UnloadUnusedResources();

				while (!FarmUI.Instance.questList.isActiveAndEnabled)
				{
					yield return null;
				}

				FarmUI.Instance.questList.Init();
				User.Instance.CheckAllAchievement();

				if (Melvator.Struct.SDKTypeUtil.GetSdkType() == SDKType.GLOBAL)
				{
					Farm.MediationManager.TryToShowObject();
				}

				yield return new WaitForSeconds(2.3f);

				// The callback clears inProgress, so this loop, checking every 0.1 seconds, ends
				// once CheckFirstTreasureBoxAppeared finishes on any of its paths.
				bool inProgress = true;
				CheckFirstTreasureBoxAppeared(() => inProgress = false);
				while (inProgress)
				{
					yield return new WaitForSeconds(0.1f);
				}

				FarmUI.Instance.InitCashDiscount();
				CheckLoginReward();
				Farm.EventBoard.TryToShowEventBoardAll();
				PushConfirmChecker.OnInitFarm();
				
			}


			/// <summary>
			/// 로그인 관련 보상을 체크한다.
			/// </summary>
			private void CheckLoginReward()
			{
				// Reward popups are skipped while the tutorial reports the farm as not enabled.
				if (!Tutorial.Tutorial.Instance.IsEnable(Farm))
				{
					return;
				}

				// 월간 연속 접속 보상
				if (User.Instance.HasLoginMonthlyReward &&
				    PlayerPrefs.GetInt(
					    string.Format("{0}.LoginMonthly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 0) ==
				    0)
				{
					// Each reward opens only when the PlayerPrefs flag for this user and
					// LastRefreshedDay is missing or 0. A new refresh day reads a new key.
					UIManager.Instance.Push<LoginMonthlyRewardUI>();
				}

				// 주간 연속 접속 보상 (뉴, 리턴유저)
				if (User.Instance.HasLoginReward &&
				    PlayerPrefs.GetInt(
					    string.Format("{0}.LoginWeekly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 0) == 0)
				{
					// Normal login rewards open nothing here; only new and returned users get
					// LoginRewardForNewReturnedUserUI.
					switch (User.Instance.LoginRewardType)
					{
						case LoginRewardType.Normal:
							break;
						case LoginRewardType.NewUser:
						case LoginRewardType.ReturnedUser:
							UIManager.Instance.Push<LoginRewardForNewReturnedUserUI>();
							break;
						default:
							break;
					}
				}
			}


			/// <summary>
			/// 최초 보물전 가입시 로컬 푸시 예약
			/// </summary>
			private void CheckFirstTreasureBoxLocalPush()
			{
				// Nothing is scheduled while the etc notice setting is off.
				if (!GameSettings.IsNoticeEtc)
				{
					return;
				}

				long now = Timer.GetTimestamp();
				int interval = SettingData.GetSettingValueAsInteger("PushTreasureBoxTime", 86400);
				// reserveAt is the time left until JoinAt plus the interval. For JoinAt 1000, an
				// interval of 86400 and now 50000 it is 37400; once the interval has passed,
				// nothing is scheduled.
				var reserveAt = User.Instance.Info.JoinAt + interval - now;

				if (reserveAt > 0)
				{
					// Any earlier reservation with the same id is cancelled first, so repeated
					// calls leave a single pending push.
					LocalPushNotification.Cancel(Define.PushEtcTreasureBoxId);
					LocalPushNotification.Reserve(
						Define.PushEtcTreasureBoxId, L.Get("Push.Title.General"), L.Get("Push.TreasureBox"), (int) reserveAt
					);
				}
			}


			/// <summary>
			/// 최초 보물전 출현시 지역 보여주기
			/// </summary>
			private void CheckFirstTreasureBoxAppeared(System.Action callback)
			{
				// Each early return calls callback directly: when a treasure box was already
				// counted, the tutorial blocks, no placed box exists or the story UI cannot open.
				// On the normal path, the story's end delegate calls it after starting the camera
				// move.
				if (User.Instance.Status.TotalTreasureBox > 0 || !Tutorial.Tutorial.Instance.IsEnable(Farm))
				{
					callback();
					return;
				}

				// Picks the first treasure facility that is not stored and sits on non-negative
				// cells.
				var facility = Farm.Terrain.Facilities.Values.Where(x => (x.DataId == Define.TreasureId) && !x.Model.IsStored && (x.Model.Col >= 0) && (x.Model.Row >= 0)).FirstOrDefault();
				if (facility == null)
				{
					callback();
					return;
				}
				
				StoryUI ui = Melvator.UI.UIManager.Instance.Open<StoryUI>();
				if (ui == null)
				{
					callback();
					return;
				}

				ui.Show("Story.TreasureBox.1", null, new EventDelegate(() =>
				{
					MainCamera.Instance.MoveTo(facility.transform.position, 1.5f, 2f);
					callback();
				}), false);
			}


			/// <summary>
			/// Server sync loop started once per session. It waits 3.3 seconds, then every
			/// PollingInterval seconds (45 by default) sends a PollingAction, but only when the
			/// tutorial allows it, no reconnect is running and the user is on their own farm.
			/// </summary>
			private IEnumerator Polling()
			{
				yield return new WaitForSeconds(3.3f);

				int pollingInterval = SettingData.GetSettingValueAsInteger("PollingInterval", 45);

				while (true)
				{
					// try polling
					if (Tutorial.Tutorial.Instance.IsEnable(Farm) && !Farm.IsReconnecting && !User.Instance.IsVisiting)
					{
						if (User.Instance == null)
						{
							yield break;
						}

						var action = new PollingAction(User.Instance.Context, false, GameSettings.Locale)
						{
							GameObject = Farm.gameObject
						};

						var helper = new ActionHelper<ResponsePolling>(action, false);
						yield return helper.StartCoroutine(response =>
						{
							// The success handler merges the response into the user model; most
							// optional fields that are null or zero leave the stored values
							// untouched.
							int followersNewCount = 0;
							User user = User.Instance;
							FarmUI farmUI = FarmUI.Instance;

							if (Melvator.Helper.PollingHelper.CheckPrivateBoard(response.PrivateBoardLastId))
							{
								farmUI.SetMenuNew(true, farmUI.newBoard);
							}

							if (response.FollowerCount != 0)
							{
								User.Instance.FollowerCount = response.FollowerCount;
							}

							if (response.FollowerMaxId != 0)
							{
								User.Instance.FollowerMaxId = response.FollowerMaxId;
							}

							// New followers are added to the follower list without duplicates and
							// their info is cached. The unread count is kept in PlayerPrefs: a
							// stored count of 2 plus 3 new followers shows and saves 5.
							if (response.FollowersNew != null && response.FollowersNew.Count > 0)
							{
								foreach (KeyValuePair<string, UserPartInfo> item in response.FollowersNew)
								{
									UserPartInfo value = item.Value;
									if (!user.Followers.Contains(value.UserId))
									{
										user.Followers.Add(value.UserId);
									}

									user.UserInfo[value.UserId] = value;

									if (FriendsUI.NewUserFollowerList != null)
									{
										FriendsUI.NewUserFollowerList.Add(value);
									}
								}

								string key = string.Format("{0}:FollowerNewCount", user.UserId);
								int cnt = PlayerPrefs.GetInt(key, 0);
								followersNewCount = cnt + response.FollowersNew.Count;
								farmUI.SetMenuNewCount(false, farmUI.newFriend, farmUI.LabelNewFriend, followersNewCount);
								PlayerPrefs.SetInt(key, followersNewCount);
								PlayerPrefs.Save();
							}

							// 쪽지 및 선물상자
							user.ReceiveGift(response.UpdateGiftBox, response.GiftBoxListMaxId);

							// NPC 도움
							if (response.ReceivedHelpRequests != null)
							{
								user.UpdateHelpRequestReceived(response.ReceivedHelpRequests);
								if (!user.IsVisiting)
								{
									Melvator.Util.Helper.ReviveHelpRequest(User.Instance, response.ReceivedHelpRequests);
									Farm.AdvManager.CheckHelp(response.AdvQuest);
									Farm.NpcQuestManager.CheckHelp(response.NpcQuest);
								}
							}

							// Per-friend flags are merged into the existing dictionary, which is
							// created at the update's size on first use; entries missing from the
							// update keep their old values.
							if (response.UpdateFriendNeedHelpRequest != null)
							{
								if (user.FriendNeedHelpRequest == null)
								{
									user.FriendNeedHelpRequest = new Dictionary<string, bool>(response.UpdateFriendNeedHelpRequest.Count);
								}

								foreach (KeyValuePair<string, bool> item in response.UpdateFriendNeedHelpRequest)
								{
									user.FriendNeedHelpRequest[item.Key] = item.Value;
								}
							}


							User.Instance.UpdateUserShopIndicator(response.UserShop);


							if (response.Recommend != null)
							{
								User.Instance.Recommend = response.Recommend;
							}


							if (farmUI.newMenu.activeSelf || farmUI.newFriend.activeSelf)
							{
								PlayerPrefs.Save();
							}


							// 이벤트 무트데이
							user.CurrentHarvest = response.CurrentEventHarvest;
							// The event board reacts only when the server's harvest state differs
							// from the stored one.
							if (response.HarvestInfo != null && user.HarvestInfo.State != response.HarvestInfo.State)
							{
								user.HarvestInfo = response.HarvestInfo;
								user.SetEventFirstState(EventType.Harvest);
								Farm.EventBoard.TryToShowEventBoard(EventType.Harvest);
							}


							// 이벤트 콜라보
							user.CurrentCowork = response.CurrentEventCowork;

							// A change in cowork state replaces the stored info, resets the
							// event's first-state flag and tries to show the board for that event.
							if (user.EventCoworkInfo.State != response.CoworkInfo.State)
							{
								user.EventCoworkInfo = response.CoworkInfo;
								user.SetEventFirstState(EventType.Cowork);
								Farm.EventBoard.TryToShowEventBoard(EventType.Cowork);
							}

							// 콜라보 진행도
							CoworkSettingData currentData;
							if (response.CoworkInfo.State == EventState.Main &&
							    EventConstData.Instance.CoworkSetting.TryGetValue(response.CoworkInfo.Number, out currentData))
							{
								// Casting to float before dividing keeps the fraction: 2500 global
								// EP against a goal of 10000 gives 25 percent, then truncated to
								// int.
								float percent = (float) response.EventCoworkGlobalTotalEP / currentData.AchieveGlobalEP * 100;
								user.EventCoworkTotalEPPercent = (int) percent;
							}

							if (response.OpenEventStatus != null)
							{
								user.EventState.Init(response.OpenEventStatus);
							}
							farmUI.SetEventModules();

							if (response.Status != null)
							{
								user.Status = response.Status;
							}

							FarmUI.Instance.SetNoticeMsg(response.NoticeMsg);

							return true;
						}, response =>
						{
							// Returns false for the five listed result types and true for every
							// other error; the loop itself moves on to the next wait either way.
							Debug.LogError("Polling ERROR : " + response.Result);

							switch (response.Result)
							{
								case ResultType.UpdateMandatory: // 하드 업데이트로 게임 종료
								case ResultType.ClientTypeDisabled: // 특정 버전의 클라이언트인 경우
								case ResultType.InvalidRoute: // Placement를 잘못 호출한 경우
								case ResultType.UnderMaintenance: // 배포 작업이 있어 출시는 안됨
								case ResultType.ChangedToken:
									return false;
								default:
									return true;
							}
						});
					}


					yield return new WaitForSeconds(pollingInterval);
				}
			}


			/// <summary>
			/// Both helpers build the same name from data id and level, for example id T with level
			/// 3 gives T_3.prefab.
			/// </summary>
			public override string GetFruitTreeModelName(string objectId, string dataId, int level)
			{
				return string.Format("{0}_{1}.prefab", dataId, level);
			}
			
			
			/// <summary>
			/// Own-farm objects stay in the pool, so nothing else is tracked here.
			/// </summary>
			public override void AddFacilityObject(string resourceName, string objectId, Facility facility)
			{
			}
		}
		#endregion Farm.FarmHelper
		
		#region World

		/// <summary>
		/// 팜을 초기화하고 그리기를 시작한다.
		/// </summary>
		public void Initialize(Melvator.UI.Title titleUI)
		{
			QualitySettings.vSyncCount = SystemOption.VSyncCount;
			this.titleUI = titleUI;
			// Set before drawing starts, so the own-farm helper's IsFarmInitiated can report true.
			IsFirstFarmLoaded = true;
			InitWorld();
			MelvatorManager.InitBaseMelvator();
			Melvator.Helper.BoardQuestHelper.BoardQuestHelperInit();
			GameEvent.GameEvent.AddBoardQuest += UserSchema.AddBoardQuestSlot;
			CoroutineManager.Instance.StartCoroutine(FarmUnloadAssets());

			bool isRenderStarted = false;
			// Lazy loading is used only when the saved screenshot was taken less than 10 seconds
			// before the quit time stored by OnApplicationQuit. A screenshot saved 4 seconds
			// before quitting qualifies; one saved a minute earlier does not, and the farm draws
			// normally.
			if (SystemOption.FarmLazyLoading)
			{
				bool isScreenshotValid = false;
				long lastAccessTime = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong("lastaccesstime", 0L);
				long screenshotSaveTime = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetLong("screenshot_savetime", 0L);
				Texture2D screenshot = ScreenshotManager.Instance.LoadScreenshot();
				if (lastAccessTime != 0L && screenshotSaveTime != 0L && screenshot != null)
				{
					// 마지막 종료 직전에 저장된 스크린샷만 사용한다.
					if ((DateTime.FromBinary(lastAccessTime) - DateTime.FromBinary(screenshotSaveTime)).TotalSeconds < 10d)
					{
						isScreenshotValid = true;
					}
				}

				if (isScreenshotValid)
				{
					CoroutineManager.Instance.StartCoroutine(RenderObjects(true, screenshot));
					isRenderStarted = true;
				}
			}

			// Batched drawing with the screenshot sprite hidden, used when the option is off or
			// the screenshot is missing or stale.
			if (!isRenderStarted)
			{
				CoroutineManager.Instance.StartCoroutine(RenderObjects(true, null));
				ScreenshotSprite.gameObject.SetActive(false);
			}

			CoroutineManager.Instance.StartCoroutine(UpdateCoroutine());
		}


		/// <summary>
		/// 월드 생성 데이터
		/// </summary>
		private void InitWorld()
		{
			// The terrain is created only once; RemoveObjects uses the same guard, so later draws
			// reuse it.
			if (Terrain == null)
			{
				Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
				Terrain.Init();
			}

			// Grid render queue 설정 (Hud 보다 이전에 Draw)
			Grid.GetComponent<Renderer>().sharedMaterial.renderQueue = 1600;
		}


		/// <summary>
		/// 장애물 오브젝트 초기화
		/// </summary>
        private void InitObstacles(bool isFirstLoad = false)
        {
	        // name, dataId and data act as a cache: FacilityData is looked up again only when a
	        // child's name differs from the previous child's.
	        string name = null;
	        string dataId = null;
	        FacilityData data = null;
	        Transform collectionTransform = ObstacleGroup.transform;
	        int childCount = collectionTransform.childCount;
	        UserSchema usrSch = User.Instance.CurrentFarmUser;
	        Dictionary<string, HashSet<KeyValuePair<int, int>>> originObstacles = usrSch.Obstacles;

	        // With no obstacle map in the user data, one is built from facilities whose DataId
	        // starts with the obstacle prefix. Bush, tree and marsh ids get their PrefabIdx
	        // appended, so id B with PrefabIdx 1 becomes key B_1, in the same id_index shape as
	        // the GameObject names it is compared with later.
	        if (originObstacles == null)
	        {
		        Dictionary<string, HashSet<KeyValuePair<int, int>>> tempObstacles = new Dictionary<string, HashSet<KeyValuePair<int, int>>>();
		        foreach (KeyValuePair<string, FacilityModel> pair in usrSch.Facility)
		        {
			        if (pair.Value == null || !pair.Value.DataId.StartsWith(Define.ObstaclePrefix))
			        {
				        continue;
			        }
			        string key = pair.Value.DataId;
			        if (key == Define.ObstacleBushId || key == Define.ObstacleTreeId || key == Define.ObstacleMarshId)
			        {
				        key = string.Format("{0}_{1}", key, pair.Value.PrefabIdx);
			        }
			        if (!tempObstacles.ContainsKey(key))
			        {
				        tempObstacles[key] = new HashSet<KeyValuePair<int, int>>();
			        }
			        tempObstacles[key].Add(new KeyValuePair<int, int>(pair.Value.Col, pair.Value.Row));
		        }
		        originObstacles = tempObstacles;
	        }
	        
	        Dictionary<string, int> obstacleCount = new Dictionary<string, int>();
	        for (int i = 0; i < childCount; i++)
	        {
		        Transform collection = collectionTransform.GetChild(i);
		        GameObject obj = collection.gameObject;
		        Obstacle facility = obj.GetComponent<Obstacle>();
		        if(String.IsNullOrEmpty(name) || !name.Equals(obj.name))
		        {
			        name = obj.name;
			        // The data id is the part of the name before the first underscore, or the
			        // whole name when there is none or it comes first; name abc_1 gives abc.
			        int idx =  name.IndexOf("_");
			        dataId = idx > 0 ? name.Substring(0, idx) : name;
			        ConstData.Instance.Facility.TryGetValue(dataId, out data);
		        }

		        // Cells come from the truncated local position, and a footprint wider than one
		        // cell lowers an index by one: ColSize above 1 decrements row, RowSize above 1
		        // decrements col. Position (5.0, 0, 7.0) with ColSize 2 gives col 5, row 6.
		        Vector3 pos = obj.transform.localPosition;
		        int col = (int) pos.x;
		        int row = (int) pos.z;
		        if (data.ColSize > 1)
		        {
			        row--;
		        }
		        if (data.RowSize > 1)
		        {
			        col--;
		        }

		        // Ids are numbered per name in child order, so the third child named x_1 gets
		        // x_1:3; the child order under ObstacleGroup therefore fixes each obstacle's id.
		        if (!obstacleCount.ContainsKey(name))
		        {
			        obstacleCount[name] = 0;
		        }
		        obstacleCount[name]++;
		        string objectId = string.Format("{0}:{1}", name, obstacleCount[name]);
		        FacilityModel model = new FacilityModel();
		        model.DataId = dataId;
		        model.SetColRow(row, col);
		        // Every obstacle object is initialized as reusable. Only those whose cell is
		        // listed for this user stay active and are registered on the terrain; the rest are
		        // hidden.
		        facility.isReuseObject = true;
		        facility.Init(objectId, model, data, isFirstLoad);
		        bool isInUse = originObstacles != null && originObstacles.ContainsKey(name) &&
		                       originObstacles[name].Contains(new KeyValuePair<int, int>(row, col));
		        obj.SetActive(isInUse);
		        if (isInUse)
		        {
			        Terrain.AddFacility(objectId, facility, row, col);
		        }
	        }
        }
        #endregion World
        #endregion Functions

        #region UpdateObject

		/// <summary>
		/// Stores the quit time that Initialize compares with the screenshot save time when
		/// deciding on lazy loading.
		/// </summary>
		private void OnApplicationQuit()
		{
			System.DateTime now = System.DateTime.Now;
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetLong("lastaccesstime", now.ToBinary());			
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
		}
		

		/// <summary>
		/// Unloads unused assets every UnusedUnResourceInterval seconds, 180 by default, for as
		/// long as the coroutine runs.
		/// </summary>
		private IEnumerator FarmUnloadAssets()
		{
			var UnusedUnResourceInterval = SettingData.GetSettingValueAsInteger("UnusedUnResourceInterval", 180);

			while (true)
			{
				yield return new WaitForSeconds(UnusedUnResourceInterval);
				Assets.UnloadUnusedResources();
			}
		}


		/// <summary>
		/// Per-frame tap loop. A press whose UI selection is nothing, the UI root or the main
		/// camera counts as a tap on the farm ground, resets the interaction state, then checks for
		/// water.
		/// </summary>
		private IEnumerator UpdateCoroutine()
		{
			while (true)
			{
				if (EditModeMgr.IsOnEditMode())
				{
					yield return null;
				}

				if (Input.GetMouseButtonDown(0))
				{
					GameObject go = UICamera.selectedObject;

					if (null == go || null != go.GetComponent<UIRoot>() || null != go.GetComponent<MainCamera>())
					{
						// Land is called on the dragged facility before the reference is cleared a
						// few lines below.
						if (CurMovingFacility != null)
						{
							CurMovingFacility.Land();
						}

						FloatingUI.Instance.HideAll();
						MainCamera.Instance.Release();
						FarmUI.Instance.Hide();
						Farm.Instance.CurMovingFacility = null;
						MainCamera.Instance.IsGather = false;
						EditModeMgr.OnClickFarm();
						WaterTouch();
					}
				}

				yield return null;
			}
		}


		/// <summary>
		/// 물 영역을 터치한 경우 물결 이펙트를 보여준다.
		/// </summary>
		private void WaterTouch()
		{
			// Converts the screen tap to a cell and spawns a ripple only for cells listed in farm
			// area "0", with at most one live ripple per cell.
			Vector3 touchPosition = Input.mousePosition;
			int col = 0;
			int row = 0;
			Coordinate.GetIndexByScreenPoint(touchPosition, out col, out row);

			List<AreaPositionData> positions = ConstData.Instance.FarmArea["0"].Positions;
			AreaPositionData areaPosition = positions.Where(x => x.Col == col && x.Row == row).FirstOrDefault();
			if (areaPosition == null)
			{
				return;
			}

			// The lookup uses a freshly built key, so it matches only through AreaPositionData's
			// own equality.
			AreaPositionData areaKey = new AreaPositionData() { Col = col, Row = row };
			if (waterEffectDic.ContainsKey(areaKey))
			{
				return;
			}

			GameObject resource = Assets.Load<GameObject>("Effect/water_touch.prefab");
			if (resource == null)
			{
				return;
			}

			GameObject effectObj = Instantiate(resource);
			if (effectObj == null)
			{
				return;
			}

			// The ripple lives as long as the longest animation on the prefab's WaterEffect;
			// without one the delay is 0 and it is removed on the next frame.
			float delayTime = 0f;
			WaterEffect waterEffect = resource.GetComponent<WaterEffect>();
			if (waterEffect != null)
			{
				delayTime = waterEffect.GetAnimationLongestLength();
			}

			// The position is the center of a one-by-one cell, lowered to y -0.5.
			Vector3 pos = Coordinate.CalcStructPosition(col, row, 1, 1);
			pos.y = -0.5f;
			effectObj.transform.position = pos;

			if (waterEffectDic.ContainsKey(areaKey))
			{
				Destroy(effectObj);
				return;
			}

			waterEffectDic.Add(areaKey, effectObj);
			StartCoroutine(DestroyWaterEffect(delayTime, areaKey));
		}


		/// <summary>
		/// Destroys the ripple if it still exists and frees the cell so it can ripple again.
		/// </summary>
		private IEnumerator DestroyWaterEffect(float delayTime, AreaPositionData areaData)
		{
			yield return new WaitForSeconds(delayTime);

			if (waterEffectDic.ContainsKey(areaData))
			{
				if (waterEffectDic[areaData] != null)
				{
					Destroy(waterEffectDic[areaData]);
				}

				waterEffectDic.Remove(areaData);
			}
		}
		#endregion UpdateObject


		#region Draws


		/// <summary>
		/// 팜 정보를 로드한다.
		/// </summary>
		public void Load()
		{
			Load(false);
		}
		
		public void Load(bool isOpenRoadsideShop)
		{
			// Which helper runs depends on the most recent OnSwitchFarm call.
			farmHelper.Load(isOpenRoadsideShop);
		}


		/// <summary>
		/// 파밍에 등록된 오브젝트를 그린다. 
		/// </summary>
		/// <param name="isFirstDraw">현재 팜이 방문 모드가 아닌 처음 팜을 드로잉 할 시 true</param>
		public IEnumerator RenderObjects(bool isFirstDraw, Texture2D screenshot = null)
		{

			// Calc User's Terrain
			user = User.Instance.CurrentFarmUser;
			// user is refreshed from CurrentFarmUser on each render, so GetFacilityModelName and
			// the draw routines read the farm being drawn, own or visited.
			Terrain.Tiles.CheckWorld();

			if (Farm.Instance.MonthlyQuestObject != null)
			{
				Farm.Instance.MonthlyQuestObject.DrawMonthlyQuestObject();
			}


			// 타 유저의 Plus sign을 체크 안하기 위해 추가
			GameEvent.GameEvent.OnFarmRender(null, null);


			if (StaticObjects.Instance.FloatingProductPanel != null)
			{
				StaticObjects.Instance.FloatingProductPanel.gameObject.SetActive(!User.Instance.IsVisiting);
			}


			// With a screenshot, the sprite is scaled to fill the camera view of the PresetEntire
			// framing. The visible height is twice the orthographic size and the width follows the
			// screen aspect, so Zoom 10 on a 1920 by 1080 screen gives 20 by about 35.6 world
			// units.
			if (screenshot != null)
			{
				ScreenshotSprite.sprite = Sprite.Create(screenshot, new Rect(0,0,screenshot.width, screenshot.height), new Vector2(0,0));
				var preset = ScreenshotUI.PresetEntire;
				var _camera = MainCamera.Instance.GetComponent<Camera>();
				_camera.orthographicSize = preset.Zoom;
				_camera.transform.position = preset.Pos;
				var width = ScreenshotSprite.sprite.bounds.size.x;
				var height = ScreenshotSprite.sprite.bounds.size.y;
				var viewableHeight = preset.Zoom * 2;
				var viewableWidth = viewableHeight / Screen.height * Screen.width;
				ScreenshotSprite.transform.localScale = new Vector3(viewableWidth / width, viewableHeight / height, 1);
				// The sprite is anchored at the screen's bottom-left corner at the farm-to-camera
				// distance, then pushed 70 units along its own rotated z axis.
				var pos = _camera.ScreenToWorldPoint(new Vector3(0, 0, Vector3.Distance(transform.position, _camera.transform.position)));
				ScreenshotSprite.transform.position = pos;
				var translate = ScreenshotSprite.transform.rotation * new Vector3(0f, 0f, 70f);
				ScreenshotSprite.transform.position += translate;
				// The lazy draw is not awaited, so the code below marks the farm loaded while
				// facilities still appear behind the screenshot. The batched path instead waits
				// for DrawFarm to finish.
				StartCoroutine(DrawFarmLazy(isFirstDraw));
			}
			else
			{
				// SetInfoBase runs before drawing on this path, but at the end of DrawFarmLazy on
				// the screenshot path.
				MelvatorManager.SetInfoBase();
				yield return StartCoroutine(DrawFarm(isFirstDraw));
			}
			
			
			Instance.HideGrid();

			Instance.Board.GetComponent<BoardQuestObject>().SetInfo();

			// Reconnecting polls this flag to know when it may call Load.
			Instance.IsFarmLoaded = true;
			titleUI = null;


			// Tutorial setup happens only on the first draw, not on the reconnect redraw.
			if (isFirstDraw)
			{
				Tutorial.Tutorial.Instance.Init();
			}
		}

		
		/// <summary>
		/// Resets all per-draw state before a redraw. It clears areas, tree groups and terrain,
		/// destroys non-pooled visit objects, prunes destroyed entries from the pools, and zeroes
		/// every used count so CreateFacility reuses pooled objects from index 0.
		/// </summary>
		public void RemoveObjects()
		{
			if (this.AreaManager != null)
			{
				this.AreaManager.Clear();
			}

			TreeGroupMgr.RemoveAllGroups();

			if (Terrain == null)
			{
				Terrain = new FarmTerrain(Define.FarmColSize, Define.FarmRowSize);
				Terrain.Init();
			}

			// Facilities
			if (null != Terrain.Facilities)
			{
				// Running coroutines are stopped on every live facility before the terrain forgets
				// them.
				foreach (KeyValuePair<string, Facility> item in Terrain.Facilities)
				{
					if (null == item.Value || null == item.Value.gameObject)
					{
						continue;
					}

					// 남아 있는 코루틴 정리
					item.Value.StopAllCoroutines();
				}

				Terrain.Clear();
			}

			// 방문시 토글 때문에 보유한 리스트 잠시 정리
			if (null == facilityRemovableObjects)
			{
				facilityRemovableObjects = new List<GameObject>();
			}

			// The backwards loop only destroys; the list is emptied in one step afterwards.
			for (int i = facilityRemovableObjects.Count - 1; i >= 0; i--)
			{
				if (null != facilityRemovableObjects[i])
				{
					Destroy(facilityRemovableObjects[i]);
				}
			}

			facilityRemovableObjects.Clear();


			if (null == facilityObjects)
			{
				facilityObjects = new Dictionary<string, List<GameObject>>();
			}

			foreach (var entry in facilityObjects)
			{
				if (null == entry.Value)
				{
					continue;
				}

				// Pooled objects destroyed elsewhere compare equal to null through Unity's
				// equality and are dropped, which keeps indices dense for index-based reuse.
				entry.Value.RemoveAll(item => item == null);
			}


			if (null == facilityUsedCount)
			{
				facilityUsedCount = new Dictionary<string, int>();
			}

			facilityUsedCount.Clear();


			Effect.Effect.Clear();
			Melvator.UI.Screen.HappySecondsIndicator.Clear();
			Melvator.UI.Screen.HappySecondsRecommendIndicator.Instance.Clear();
			HelpRequestIndicator.Clear();


			// Everything except the base entries is cleared; Initialize set those up through
			// InitBaseMelvator.
			if (this.MelvatorManager != null && this.MelvatorManager.Qltons != null)
			{
				MelvatorManager.ClearExceptBase();
			}


			StaticObjects staticObj = StaticObjects.Instance;
			if (staticObj != null)
			{
				if (staticObj.FenceList == null)
				{
					staticObj.FenceList = new List<Fence>();
				}
				staticObj.FenceList.Clear();
			}
		}


		/// <summary>
		/// 모든 그리기 작업이 완료 되는 타이밍까지 대기 후 터치를 연다.
		/// 최초 로딩시에는 2.5초 후에 열리도록 예외 처리
		/// </summary>
		/// <returns></returns>
		private IEnumerator WaitTouchable(bool isfirstload)
		{
			// On later loads touch opens 2 seconds after the call; on the first load that is left
			// to EndingFirstEnterFarmEffect. Both paths record the UI-hidden start time and unload
			// unused resources 2 more seconds later.
			if (!isfirstload)
			{
				yield return new WaitForSeconds(2.0f);
				IsTouchable = true;
				MainCamera.Instance.IsTouchable = true;
			}

			MainCamera.Instance.UIHiddenStartTime = Time.time;
			yield return new WaitForSeconds(2.0f);
			Assets.UnloadUnusedResources();
		}


		/// <summary>
		/// 리뷰보상을 받아서 보상 지급 진행
		/// </summary>
		private void GetReviewReward()
		{
			// Marking the review done also keeps TryToShowAppReviewDialogRoutineForKakao from
			// showing the dialog again; the alert appears only if it can open.
			Melvator.UnityUtils.GameSettings.IsReviewDone = true;

			var ui = UIManager.Instance.Open<AlertUI>();
			if (ui == null)
			{
				return;
			}
			
			ui.Show(L.Get("Text.Review.Result"));
		}
		#endregion Draws

		#region Reconnect
		/// <summary>
		/// 앱 사용 도중 일정시간이 지나갔을때 자동로그인이 필요한 경우(장시간 정지 -> 계속 사용)
		/// </summary>
		public void Reconnect()
		{
			// Both flags are set before the coroutine starts, so polling and resume handling stay
			// idle during the reconnect.
			IsReconnecting = true;
			IsMovingToOtherFarm = true;

			ActionHelper.Clear();
			StartCoroutine(Reconnecting());
		}

		
		private IEnumerator Reconnecting()
		{
			ReconnectAction reconnectAction = new ReconnectAction(User.Instance.Context, NetworkBehaviour.Instance.SessionId);
			ActionHelper<ResponseReconnect> actionHelper = new ActionHelper<ResponseReconnect>(reconnectAction, true, false);
			bool isReceivedNewSessionId = false;

			// The success delegate resets the server clock and takes the new session id when one
			// returns. The failure delegate logs the error, clears the session and logs the user
			// out.
			yield return actionHelper.StartCoroutine(delegate (ResponseReconnect response)
				{
					Util.Timer.Init(response.ServerTime);

					if (null != response.SessionId)
					{
						NetworkBehaviour.Instance.SessionId = response.SessionId;
						isReceivedNewSessionId = true;
					}
					
					return true;
				},
				delegate (ResponseReconnect response)
				{
					Melvator.Log.Logger.Instance.LogError("ReconnectAction", response.Result.ToString());
					NetworkBehaviour.Instance.SessionId = null;
					User.Instance.Logout();
					return true;
				},
				false);
			
            UIManager.Instance.ClearIndicator();

			// Without a new session id the farm is left as it is and both flags are cleared, so a
			// later resume can try again.
			if (false == isReceivedNewSessionId)
			{
				IsReconnecting = false;
				IsMovingToOtherFarm = false;
				yield break;
			}


			VisitClouds.Create(false);
			VisitClouds.Close(false);
			Tutorial.Tutorial.Instance.Pause();

			// Closes every UI, leaves edit mode through the same toggle the UI uses, and releases
			// the four gather and produce locks before the redraw.
			UIManager.Instance.CloseAll();
			if (EditModeMgr.IsOnEditMode())
			{
				FarmUI.Instance.OnToggleEditMode();
			}
			FarmUI.Instance.Hide();
			FloatingUI.Instance.HideAll();
			FarmUI.Instance.storageGauge.SyncCount();
			StaticObjects.Instance.FieldGatherLock = false;
			StaticObjects.Instance.FieldProduceLock = false;
			StaticObjects.Instance.LivestockGatherLock = false;
			StaticObjects.Instance.LivestockProduceLock = false;


			var action = new PollingAction(User.Instance.Context, true, GameSettings.Locale);

			var helper = new ActionHelper<ResponsePolling>(action, true, false);
			// On a successful full poll the farm is wiped with RemoveObjects and redrawn with
			// isFirstDraw false. IsFarmLoaded is reset first, so the wait below lasts until
			// RenderObjects sets it again.
			yield return helper.StartCoroutine(delegate(ResponsePolling response)
			{
				Timer.Init(helper.Response.ServerTime);
				RemoveObjects();
				Instance.IsFarmLoaded = false;
				StartCoroutine(RenderObjects(false)); // --------- 실제 재접속 데이터 적용 부분
				return true;
			}, delegate(ResponsePolling response)
			{
				Debug.LogError("Reconnect ERROR : " + response.Result);
				return false;
			});

			while (!Instance.IsFarmLoaded)
			{
				yield return new WaitForSeconds(0.5f);
			}
			// Load runs after the redraw so the helper's setup sees the new facilities.
			// IsFirstLoad is already false, so the one-time steps are not repeated.
			Load();

			IsReconnecting = false;
		}


		/// <summary>
		/// 앱 일시 정지 상태 변경시 재접속 여부 체크
		/// </summary>
		/// <param name="pause"></param>
		private void OnApplicationPause(bool pause)
		{
			// Ignored in the editor and until the first draw has finished.
			if (!Instance.IsFarmLoaded || Application.isEditor)
			{
				return;
			}

			if (pause)
			{
				// The pause timestamp is saved as a string and parsed back on resume.
				PlayerPrefs.SetString("PausedAt", Timer.GetTimestamp().ToString());
				PlayerPrefs.Save();

				// Analytics
				Common.StopSession();
                Supersonic.Agent.onPause();
            }
			else
			{
				var now = Timer.GetTimestamp();

				long pausedAt;
				// A missing or unparsable value counts as paused right now, giving a gap of 0.
				if (!long.TryParse(PlayerPrefs.GetString("PausedAt", null), out pausedAt))
				{
					pausedAt = now;
				}

				// Measures how far the stored pause time lies ahead of now, e.g. pausedAt 5000
				// with now 1000 gives 4000, compared with PreventTimeCrackLimit.
				if (pausedAt - now > Define.PreventTimeCrackLimit)
				{
					// 정지 시각이 현재보다 너무 미래인 경우 크랙 의심
					Reconnect();
					
					// Analytics
					Common.StartSession(true);
					Supersonic.Agent.onResume();
					
					return;
				}

				// Prevent mode covers a single resume: the review flag is consumed, and the mode
				// stays on only while isPausedForPurchase is set.
				if (IsPreventReconnect)
				{
					// 특정 케이스는 재접속 하지 않는다.
					if (this.isPausedForReview) // 특정 팝업에 의해 바로가기를 생성했다가 돌아온 경우 즉시 보상
					{
						GetReviewReward();
					}

					this.isPausedForReview = false;
					IsPreventReconnect = isPausedForPurchase;
				}
				else
				{
					// 일정 시간 이상 오래 켜둔 경우 //
					long gap = now - pausedAt;
					// The gap is in Timer's timestamp units. Paused at 1000 and resumed at 1500
					// gives 500, which is compared with LogoutTime first and then with
					// ReconnectTime.
					if (gap > SystemOption.LogoutTime)
					{
						// 로그아웃 시간이 지난 경우는 로그아웃 처리
						User.Instance.Logout();
						return;
					}

					// A reconnect also waits out farm moves, visits, gacha and any unfinished
					// tutorial, whatever the gap.
					bool isDoingGacha = GachaManager != null && GachaManager.IsDoingGacha;
					if (!IsMovingToOtherFarm && !User.Instance.IsVisiting && !isDoingGacha
					    && Tutorial.Tutorial.Instance.CurrentStep == TutorialStep.End &&
					    gap > SystemOption.ReconnectTime)
					{
						// 재접속 시간이 지난 경우만 재접속
						//   튜토리얼중에 재접속하면 Null로 죽거나, 재접속할때 서버에서 튜토리얼의 실패스마일을 줍니다.
						Reconnect();
					}
				}
				
				// Analytics
				Common.StartSession(true);
				Supersonic.Agent.onResume();
			}
		}
		#endregion Reconnect
		
		#region Facility

		public string GetFacilityModelName(string objectId, string dataId, FacilityType type, FacilityModel model)
        {
            // Level is clamped to at least 1 in every branch except BasicObj, which uses the raw
            // model level.
            int level = Mathf.Max(model.Level, 1);
		       switch (type)
            {
                case FacilityType.House:
                {
                    // NPC 계정인 경우 고정값
                    if (!Melvator.Util.Helper.IsNPCUserId(user.UserId))
                    {
                        // Houses not owned by an NPC id take the owner's current house level
                        // instead of the model level.
                        level = user.GetHouseLevel();
                    }

                    return string.Format("{0}_{1}.prefab", dataId, level);
                }
                // Storage prefabs come from the warehouse table entry for this id and level;
                // without an entry the clamped level is used.
                case FacilityType.Storage:
                {
                    // Storage 타입은 해당 모델을 지정해 줘야 한다. <0,9> 순차 증가 아님
                    WarehouseSettingData warehouseSettingData = ConstData.Instance.WarehouseSetting.Find(
                        delegate (WarehouseSettingData x)
                        {
                            return x.FacilityId == dataId && x.Level == level;
                        });

                    if (warehouseSettingData != null)
                    {
                        return string.Format("{0}_{1}.prefab", dataId, warehouseSettingData.FacilityModelLevel);
                    }
                    else
                    {
                        return string.Format("{0}_{1}.prefab", dataId, level);
                    }
                }
	            case FacilityType.Factory:
		            return
			            string.Format("{0}_{1}.prefab", dataId,
				            level);
	            case FacilityType.FruitTree:
	            case FacilityType.FruitBush:
		            return farmHelper.GetFruitTreeModelName(objectId, dataId, level);
	            case FacilityType.BasicObj:
				{
					return string.Format("{0}_{1}.prefab", dataId, model.Level);
				}
                case FacilityType.Obstacle:
                {
	                if (dataId == Define.ObstacleBushId || dataId == Define.ObstacleTreeId || dataId == Define.ObstacleMarshId)
	                {
		                // A PrefabIdx outside 0 and 1 is replaced on the model by Col modulo 2, so
		                // an obstacle at column 7 becomes variant 1 and keeps it afterwards.
		                if (model.PrefabIdx < 0 || model.PrefabIdx > 1)
		                {
			                model.PrefabIdx = model.Col % 2;
		                }
		                return string.Format("{0}_{1}.prefab", dataId, model.PrefabIdx);
	                }

                    return string.Format("{0}.prefab", dataId);
                }
                default:
                {
                    // 랜드마크의 경우, 저장된 prefablndex 를 읽어와서
                    // 리소스를 찾는다.
                    LandmarkData landmarkData;
                    // Remaining types use the landmark's stored prefab index when landmark data
                    // exists, and the bare id otherwise.
                    if (user.TryGetLandmarkData(model, out landmarkData))
                    {
                        return string.Format("{0}_{1}.prefab", dataId, landmarkData.PrefabIdx);
                    }
                    else
                    {
                        return string.Format("{0}.prefab", dataId);
                    }
                }
            }
        }


		/// <summary>
		/// 아직 적용전이지만 잠깐 등장 시키는 구조물.
		/// </summary>
		public Facility CreateTempFacility(string dataId)
		{
			FacilityModel model = new FacilityModel();
			model.DataId = dataId;
			if (dataId == Define.FieldId)
			{
				// Fields get a random orientation, with each value equally likely; CreateFacility
				// receives an empty objectId.
				model.Rotate = UnityEngine.Random.Range(0, 2) == 0;
			}

			return CreateFacility(string.Empty, model);
		}


		/// <summary>
		/// 시설물 오브젝트를 재활용하거나 새로 생성한다.
		/// </summary>
		public Facility CreateFacility(string objectId, FacilityModel model)
        {
            FacilityData data;
            // Unknown data ids return null after a debug log; DrawFarm and DrawFarmLazy skip null
            // results.
            if (!ConstData.Instance.Facility.TryGetValue(model.DataId, out data))
            {
                DebugGUI.Log(string.Format("Data doesn't exists [{0}]", model.DataId));
                return null;
            }

            // The prefab name, not the data id, keys both the pool and the used count, so
            // different prefab variants of one facility have separate pools.
            string resourceName = GetFacilityModelName(objectId, model.DataId, data.Type, model);

            GameObject newObj = null;
            GameObject resource = null;
            Facility facility = null;

            // 사용한 카운트 등록
            if (!facilityUsedCount.ContainsKey(resourceName))
            {
                facilityUsedCount.Add(resourceName, 0);
            }

            // 재활용 처리
            int usedCount = facilityUsedCount[resourceName];

            // Reuse hands out the pooled object at index usedCount, so the Nth request for a name
            // in one draw gets the Nth pooled object. A null slot falls through to creating a new
            // object.
            if (facilityObjects.ContainsKey(resourceName) && usedCount < facilityObjects[resourceName].Count &&
                facilityObjects[resourceName][usedCount] != null)
            {
                // 재활용 하려는 경우 무조건 True - 방문시 비활성화 상태임.
                newObj = facilityObjects[resourceName][usedCount];
                newObj.SetActive(true);
                facilityUsedCount[resourceName]++;

                // Reused objects are initialized with false as the last Init argument; newly
                // created ones are initialized at the end with true.
                facility = newObj.GetComponent<Facility>();

                // Init
                facility.Init(objectId, model, data, false);

                // Reused objects already carry their components, so only SetInfo is called on the
                // matching type instead of adding components.
                switch (data.Type)
                {
                    case FacilityType.Field:
                        newObj.GetComponent<Field>().SetInfo();
                        break;

                    case FacilityType.Factory:
                        newObj.GetComponent<Factory>().SetInfo();
                        break;

                    case FacilityType.FruitTree:
                    case FacilityType.FruitBush:
                        newObj.GetComponent<FruitTree>().SetInfo();
                        break;

                    case FacilityType.Deco:
                        newObj.GetComponent<Deco>().SetInfo();
                        if (data.DecoType == DecoType.Fence)
                        {
                            newObj.GetComponent<Fence>().SetInfo();
                        }
                        break;

                    case FacilityType.Livestock:
                        if (model.DataId.Equals(Define.BeeId))
                        {
                            newObj.GetComponent<LivestockBee>().SetInfo();
                        }
                        else
                        {
                            newObj.GetComponent<Livestock>().SetInfo();
                        }

                        break;

                    case FacilityType.BasicObj:
                        newObj.GetComponent<BasicObj>().SetInfo();
                        break;

                    default:
                        break;
                }

                return facility;
            }
            else if (data.Type == FacilityType.Obstacle)
            {
                return null;
            }

			// A preloaded prefab in UnloadPrefabs takes priority. Otherwise the asset is loaded
			// from deco/ or facility/ plus the resource name, and if that fails a placeholder is
			// chosen by build type.
			if (StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName) &&
			    StaticObjects.Instance.UnloadPrefabs[resourceName] != null)
			{
                GameObject prefab = StaticObjects.Instance.UnloadPrefabs[resourceName];
				newObj = Instantiate(prefab);
				newObj.SetActive(true);
			}
			else
			{
                var category = (data.Type == FacilityType.Deco) ? "deco" : "facility";
                resource = Assets.Load<GameObject>(String.Format("{0}/{1}", category, resourceName));
                if (resource == null)
                {
                    GameObject defaultResource = null;
                    if (Application.isEditor || Version.DeployTarget.Equals(DeployTarget.DEV))
                    {
                        defaultResource = Resources.Load<GameObject>("Test/Test");
                    }
                    else
                    {
                        defaultResource = Resources.Load<GameObject>("DefaultFacility");
                    }

                    if (defaultResource != null)
                    {
						newObj = MonoBehaviour.Instantiate(defaultResource);
                    }
                }
                else
                {
                    newObj = Instantiate(resource);
                }				
			}

			// 프리팹 로드가 되지 않았거나, 디코는 리사이클 하지 않는다.
			bool recycled = false;
			// During a visit, decos and fruit trees that loaded a real asset go to the removable
			// list and are destroyed at the next RemoveObjects; everything else may join the pool.
			if ((data.Type == FacilityType.Deco || data.Type == FacilityType.FruitBush ||
			     data.Type == FacilityType.FruitTree) && User.Instance.IsVisiting)
			{
				if (null != resource)
				{
					facilityRemovableObjects.Add(newObj);
				}
			}
			else
			{
				if (!facilityObjects.ContainsKey(resourceName))
				{
					facilityObjects.Add(resourceName, new List<GameObject>());
				}

				// Decos are pooled only when they came from a preloaded prefab or a loaded asset,
				// not from the placeholder. Melvator-type objects are not pooled, and every other
				// type is.
				var isLandMarkDecoUsingResource = (data.Type == FacilityType.Deco &&
				(StaticObjects.Instance.UnloadPrefabs.ContainsKey(resourceName) || resource != null));
				var isUsingResourceExceptDeco = (data.Type != FacilityType.Deco &&
				                                 data.Type != FacilityType.Melvator);
				if (isLandMarkDecoUsingResource || isUsingResourceExceptDeco)
				{
					recycled = true;
					
					// Counting the new object as used keeps usedCount equal to the number handed
					// out, so a later request in the same draw cannot receive this same object.
					facilityObjects[resourceName].Add(newObj);
					facilityUsedCount[resourceName]++;
				}
			}

			newObj.name = model.DataId;
			// Parenting keeps every facility under the farm's transform.
			newObj.transform.parent = transform;

			switch (data.Type)
			{
				case FacilityType.Field:
					facility = newObj.AddComponent<Field>();
					break;

				case FacilityType.Factory:
					facility = newObj.AddComponent<Factory>();
					break;

				case FacilityType.FruitTree:
				case FacilityType.FruitBush:
					facility = newObj.AddComponent<FruitTree>();
					break;

				case FacilityType.Cage:
					facility = newObj.AddComponent<Cage>();
					break;

				case FacilityType.Livestock:
					if (model.DataId.Equals(Define.BeeId))
					{
						facility = newObj.AddComponent<LivestockBee>();
					}
					else
					{
						facility = newObj.AddComponent<Livestock>();
					}
					break;

				case FacilityType.Deco:
					facility = newObj.AddComponent<Deco>();
					(facility as Deco).Loaded = (null != resource);
					(facility as Deco).ResourceName = resourceName;

                    if (data.DecoType == DecoType.Fence)
                    {
                        newObj.AddComponent<Fence>();
                    }

                    break;

                case FacilityType.Melvator:
                    facility = newObj.AddComponent<ShopMelvator>();
                    break;

                case FacilityType.BasicObj:
					facility = newObj.AddComponent<BasicObj>();
					break;

				case FacilityType.Treasure:
					facility = newObj.AddComponent<TreasureBox>();
					break;

				default:
					facility = newObj.AddComponent<Facility>();
					break;
			}
			// isReuseObject tells the facility whether it belongs to a pool.
			facility.isReuseObject = recycled;
			facility.Init(objectId, model, data, true);
			return facility;
		}

		public IEnumerator UpgradeFacilityDelay(string objectId, float delaytime)
		{
			// An empty id ends the coroutine before any wait.
			if (string.IsNullOrEmpty(objectId))
			{
				yield break;
			}

			yield return new WaitForSeconds(delaytime);
			UpgradeFacility(objectId);
		}

		public void UpdateFacility(string objectId, FacilityModel model)
		{
			// Ids not present on the terrain are ignored.
			if (!Terrain.Facilities.ContainsKey(objectId))
			{
				return;
			}

			Terrain.Facilities[objectId].UpdateModel(model);
		}

		public void UpgradeFacility(string objectId)
		{
			// Replaces the old object with one built from the current model. The replacement
			// exists before the old one is destroyed, so tree-group membership and landmark points
			// can carry over.
			Facility oldObj = null;

			// 객체가 존재하지 않으면 리턴
			if (!Terrain.Facilities.TryGetValue(objectId, out oldObj))
			{
				return;
			}
			FacilityModel model = null;
		    if (!User.Instance.CurrentFarmUser.Facility.TryGetValue(objectId, out model))
		    {
		        return;
		    }
            // When the level change yields a different prefab name, the new object comes from that
            // name's pool.
            Facility newObj = CreateFacility(objectId, model);
	
			// 과실수,과실나무 치환 처리
			if (oldObj.Data.Type == FacilityType.FruitBush || oldObj.Data.Type == FacilityType.FruitTree)
			{
				FruitTree oldTree = oldObj as FruitTree;
				if (null == oldTree)
				{
					return;
				}

				FruitTree newTree = newObj as FruitTree;
				if (null == newTree)
				{
					return;
				}

				if (null != oldTree.TreeGroup)
				{
					oldTree.TreeGroup.ChangeMemberComponent(oldTree, newTree);
				}


				if (null != newTree && null != newTree.TreeGroup)
				{
					TreeGroupMgr.ReMakeGroup(newTree.TreeGroup);
				}
			}

			if (oldObj.Data.DecoType == DecoType.Landmark)
			{
				// Landmark points are rebalanced by removing the old level's GreenPoint and adding
				// the new one's; 5 then 8 gives a net gain of 3.
				var before = ConstData.Instance.Landmark.Find(t => t.DataId == oldObj.Model.DataId && t.Level == oldObj.Model.Level);
				var after = ConstData.Instance.Landmark.Find(t => t.DataId == oldObj.Model.DataId && t.Level == newObj.Model.Level);

			    if (before != null && after != null)
			    {
			        FarmUI.Instance.bottom.UpdateDP(-1, before.GreenPoint);
			        FarmUI.Instance.bottom.UpdateDP(1, after.GreenPoint);
			    }
			}
			
			// After Destroy, the old pool slot reads as null, and RemoveFacilityObject removes it
			// half a second later. The new object is then registered under the same objectId.
			Destroy(oldObj.gameObject);
			RemoveFacilityObject(oldObj.Model, oldObj.Data);
			Terrain.AddFacility(objectId, newObj, newObj.Col, newObj.Row);
		}

		/// <summary>
		/// 마을에 등록되고 서버에서 받아온 사용자의 구조물을 그리는 메서드
		/// </summary>
		/// <param name="isFirstDraw">현재 팜이 방문 모드가 아닌 처음 팜을 드로잉 할 시 true</param>
		private IEnumerator DrawFarm(bool isFirstDraw) {
			// 분산처리 카운터
			int drawOnce = 20;
			// The coroutine yields a frame after every 20 drawn facilities, so 45 facilities are
			// spread over three frames.
			int drawCount = 0;

			// 소와 양의 경우 떨림 방지를 위해 가장 마지막에 호출한다.
			Dictionary<string, FacilityModel> livestocks = new Dictionary<string, FacilityModel>();
			List<Facility> trees = new List<Facility>();

			// 로딩 멘트 초기화
			if (null != titleUI)
            {
                titleUI.ProgressStr = L.Get("Loading.Farm.1");
			}


			FarmUI farmUI = FarmUI.Instance;


			// Iterates over a copy of the keys and rechecks each one, so the loop can yield safely
			// and entries removed from user.Facility meanwhile are skipped.
			var keys = new List<string>(user.Facility.Keys);
			foreach (var key in keys)
			{
				if (!user.Facility.ContainsKey(key))
				{
					continue;
				}

				var value = user.Facility[key];
				FacilityData data;
				if (!ConstData.Instance.Facility.TryGetValue(value.DataId, out data))
				{
					continue;
				}

				// 파괴되었거나 배치되지 않았거나, 창고에 있는 시설물은 Draw 하지 않는다.
				// Fence 비정규화
				if (value.DeletedAt > 0 || value.IsStored)
				{
					continue;
				}

				// Treasure boxes are skipped on visits and when both coordinates are negative.
				if (data.Type == FacilityType.Treasure)
				{
					if (User.Instance.IsVisiting || (value.Col < 0 && value.Row < 0))
					{
						continue;
					}
				}

				// Livestock are only collected here and created after all other facilities and the
				// tree groups.
				if (data.Type == FacilityType.Livestock)
				{
					livestocks[key] = value;
					continue;
				}

				// 각 개수 카운트하여 정보 저장 BottomBar
				if (isFirstDraw)
				{
					// Bottom-bar counts and points are added only on the first draw, so a redraw
					// with isFirstDraw false does not add them again.
					if (data.Type == FacilityType.Deco)
					{
						farmUI.bottom.UpdateInstalledDeco(1, data.DecoType);
					}
					else if (data.Type == FacilityType.Melvator)
					{
						farmUI.bottom.UpdateInstalledMelvator(1);
					}

					farmUI.bottom.UpdateDP(1, data.GreenPoint);

					LandmarkData landmarkData;
					if (data.DecoType == DecoType.Landmark && User.Instance.TryGetLandmarkData(value, out landmarkData))
					{
						// Landmarks add their landmark GreenPoint on top of the facility's own
						// points.
						farmUI.bottom.UpdateDP(1, landmarkData.GreenPoint);
					}
				}


				// 퀀톤의 경우 비활성화면 배치하지 않는다.
				if (data.Type == FacilityType.Melvator && null != user.Qltons &&
				    user.Qltons.ContainsKey(key) && user.Qltons[key].State == MelvatorState.Inactive)
				{
					continue;
				}


				// 배치 퀀톤 오류 처리에서만 리턴값 체크중인데 null 에러라거나 빌도시에만 리턴 되므로 CAM에서 오류 가능성.
				Facility obj = CreateFacility(key, value);
				// Facilities that could not be created are skipped and never reach the terrain.
				if (null == obj)
				{
					continue;
				}

				Terrain.AddFacility(key, obj, obj.Col, obj.Row);

				// 과실수지 여부 판정
				if (data.Type == FacilityType.FruitBush || data.Type == FacilityType.FruitTree)
				{
					trees.Add(obj);
				}

				// 분산처리 카운팅
				drawCount++;
				if (drawCount % drawOnce == 0)
				{
					yield return null;
				}

				if (null != titleUI && value.DataId.Equals(Define.HouseId))
				{
					titleUI.ProgressStr = L.Get("Loading.Farm.2");
				}
			}

			// 숲 생성하기
			// 팜중 과실수만 추려서 과실수 등록
			trees.Sort((Facility x, Facility y) =>
			{
				// Trees are sorted by Col + Row ascending before grouping, so (2,3) with sum 5 is
				// grouped before (4,4) with sum 8; equal sums have no defined order.
				if (x.Col + x.Row > y.Col + y.Row)
				{
					return 1;
				}
				else if (x.Col + x.Row == y.Col + y.Row)
				{
					return 0;
				}

				return -1;
			});

			for (int i = 0; i < trees.Count; i++)
			{
				if (null != trees[i])
				{
					TreeGroupMgr.MakeGroup(trees[i]);
				}
			}


			// 로딩 멘트 설정
            if (null != titleUI)
            {
                titleUI.ProgressStr = L.Get("Loading.Farm.3");
			}


			// 동물 생성하기
			keys = new List<string>(livestocks.Keys);
			foreach (string key in keys)
			{
				if (!livestocks.ContainsKey(key))
				{
					continue;
				}

				FacilityModel model = livestocks[key];
				Facility obj = CreateFacility(key, model);

				// 배치 가축 오류 처리에서만 리턴값 체크중인데 null 에러라거나 빌도시에만 리턴 되므로 CAM에서 오류 가능성.
				if (null == obj)
				{
					continue;
				}

				Terrain.AddFacility(key, obj, obj.Col, obj.Row);

				drawCount++;
				if (drawCount % drawOnce == 0)
				{
					yield return null;
				}
			}


			// 미사용 오브젝트 비활성화 (objectPrefabIndexObj, deco들만)
			keys = new List<string>(facilityObjects.Keys);
			// Pooled objects beyond this draw's used count were not handed out and are hidden; in
			// a pool of 5 with 3 used, indices 3 and 4 are deactivated.
			foreach (string resourceName in keys)
			{
				if (!facilityObjects.ContainsKey(resourceName))
				{
					continue;
				}

				List<GameObject> objs = facilityObjects[resourceName];
				string name = resourceName;
				List<GameObject> objsCopy = objs;
				int index = facilityUsedCount.ContainsKey(name) ? facilityUsedCount[name] : 0;
				for (int i = index; i < objsCopy.Count; i++)
				{
					if (null != objsCopy[i])
					{
						objsCopy[i].SetActive(false);
					}
					else
					{
						Debug.LogErrorFormat(" objs[i] is null {0}", i);
					}
				}
			}
		}


		private IEnumerator DrawFarmLazy(bool isFirstDraw)
		{
			// Screenshot-backed draw. Livestock are created first in one pass, each remaining
			// facility then gets its own frame, and the screenshot is hidden only after everything
			// is placed.
			GameEvent.GameEvent.OnLazyLoadStart(null, null);
			isLazyLoading = true;

			// 로딩 멘트 초기화
			if (null != titleUI)
			{
				titleUI.ProgressStr = L.Get("Loading.Farm.1");
			}

			List<Facility> trees = new List<Facility>();

			FarmUI farmUI = FarmUI.Instance;
			var keys = new List<string>(user.Facility.Keys);
			foreach (var key in keys)
			{
				if (!user.Facility.ContainsKey(key))
				{
					continue;
				}

				var value = user.Facility[key];
				FacilityData data;
				if (!ConstData.Instance.Facility.TryGetValue(value.DataId, out data))
				{
					continue;
				}

				// 파괴되었거나 배치되지 않았거나, 창고에 있는 시설물은 Draw 하지 않는다.
				if (value.DeletedAt > 0 || value.IsStored)
				{
					continue;
				}
				// 가축 대응
				if (data.Type == FacilityType.Livestock)
				{
					Facility lobj = CreateFacility(key, value);
					if (null == lobj)
					{
						continue;
					}

					Terrain.AddFacility(key, lobj, lobj.Col, lobj.Row);
				}
			}
			// The second pass applies the same filters as DrawFarm but skips livestock, which the
			// first pass already created.
			foreach (var key in keys)
			{
				if (!user.Facility.ContainsKey(key))
				{
					continue;
				}

				var value = user.Facility[key];
				FacilityData data;
				if (!ConstData.Instance.Facility.TryGetValue(value.DataId, out data))
				{
					continue;
				}

				// 파괴되었거나 배치되지 않았거나, 창고에 있는 시설물은 Draw 하지 않는다.
				// Fence 비정규화
				if (value.DeletedAt > 0 || value.IsStored)
				{
					continue;
				}

				if (data.Type == FacilityType.Treasure)
				{
					if (User.Instance.IsVisiting || (value.Col < 0 && value.Row < 0))
					{
						continue;
					}
				}

				// 가축은 앞에서 이미 생성했다.
				if (data.Type == FacilityType.Livestock)
				{
					continue;
				}

				// 각 개수 카운트하여 정보 저장 BottomBar
				if (isFirstDraw)
				{
					if (data.Type == FacilityType.Deco)
					{
						farmUI.bottom.UpdateInstalledDeco(1, data.DecoType);
					}
					else if (data.Type == FacilityType.Melvator)
					{
						farmUI.bottom.UpdateInstalledMelvator(1);
					}

					farmUI.bottom.UpdateDP(1, data.GreenPoint);

					LandmarkData landmarkData;
					if (data.DecoType == DecoType.Landmark && User.Instance.TryGetLandmarkData(value, out landmarkData))
					{
						farmUI.bottom.UpdateDP(1, landmarkData.GreenPoint);
					}
				}


				// 퀀톤의 경우 비활성화면 배치하지 않는다.
				if (data.Type == FacilityType.Melvator && null != user.Qltons &&
				    user.Qltons.ContainsKey(key) && user.Qltons[key].State == MelvatorState.Inactive)
				{
					continue;
				}


				// 배치 퀀톤 오류 처리에서만 리턴값 체크중인데 null 에러라거나 빌도시에만 리턴 되므로 CAM에서 오류 가능성.
				Facility obj = CreateFacility(key, value);
				if (null == obj)
				{
					continue;
				}

				Terrain.AddFacility(key, obj, obj.Col, obj.Row);

				// 과실수지 여부 판정
				if (data.Type == FacilityType.FruitBush || data.Type == FacilityType.FruitTree)
				{
					trees.Add(obj);
				}

				// One frame per facility here instead of batches of 20, spreading the work while
				// the screenshot covers the scene.
				yield return null;

				if (null != titleUI && value.DataId.Equals(Define.HouseId))
				{
					titleUI.ProgressStr = L.Get("Loading.Farm.2");
				}
			}

			// 숲 생성하기
			// 팜중 과실수만 추려서 과실수 등록
			trees.Sort((Facility x, Facility y) =>
			{
				if (x.Col + x.Row > y.Col + y.Row)
				{
					return 1;
				}
				else if (x.Col + x.Row == y.Col + y.Row)
				{
					return 0;
				}

				return -1;
			});

			for (int i = 0; i < trees.Count; i++)
			{
				if (null != trees[i])
				{
					TreeGroupMgr.MakeGroup(trees[i]);
				}
			}


			// 로딩 멘트 설정
			if (null != titleUI)
			{
				titleUI.ProgressStr = L.Get("Loading.Farm.3");
			}


			// 미사용 오브젝트 비활성화 (objectPrefabIndexObj, deco들만)
			keys = new List<string>(facilityObjects.Keys);
			foreach (string resourceName in keys)
			{
				if (!facilityObjects.ContainsKey(resourceName))
				{
					continue;
				}

				List<GameObject> objs = facilityObjects[resourceName];
				string name = resourceName;
				List<GameObject> objsCopy = objs;
				int index = facilityUsedCount.ContainsKey(name) ? facilityUsedCount[name] : 0;
				for (int i = index; i < objsCopy.Count; i++)
				{
					if (null != objsCopy[i])
					{
						objsCopy[i].SetActive(false);
					}
					else
					{
						Debug.LogErrorFormat(" objs[i] is null {0}", i);
					}
				}
			}

			// The end event, the flag reset and SetInfoBase run only after the pools have been
			// trimmed.
			GameEvent.GameEvent.OnLazyLoadEnd(null, null);
			isLazyLoading = false;
			ScreenshotSprite.gameObject.SetActive(false);
			MelvatorManager.SetInfoBase();
		}


		/// <summary>
		/// Remove the facility object.
		/// </summary>
		public void RemoveFacilityObject(FacilityModel model, FacilityData data)
		{
			// Starts the delayed pool cleanup; the caller's Destroy must have taken effect for the
			// slot to read as null.
			StartCoroutine(this.RemoveFacilityObjectAsync(model, data));
		}


		private IEnumerator RemoveFacilityObjectAsync(FacilityModel model, FacilityData data) {

			// The resource name is computed before waiting, from the model as it is now.
			string resourceName = Farm.Instance.GetFacilityModelName(string.Empty, model.DataId, data.Type, model);

			// Half a second gives Unity time to finish the deferred Destroy, after which the
			// destroyed object compares equal to null.
			yield return new WaitForSeconds(0.5f);

			if (!facilityObjects.ContainsKey(resourceName))
			{
				yield break;
			}

			List<GameObject> objs = Instance.facilityObjects[resourceName];
			// Removes only the first null slot it finds and then stops, so each call clears at
			// most one slot.
			for (int i = 0; i < objs.Count; i++)
			{
				if (null == objs[i])
				{
					objs.RemoveAt(i);
					yield break;
				}
			}
		}


		/// <summary>
		/// Adds the facility object.
		/// </summary>
		/// <param name="resourceName">Resource name.</param>
		/// <param name="objectId">Object identifier.</param>
		/// <param name="facility">Facility.</param>
		public void AddFacilityObject(string resourceName, string objectId, Facility facility)
		{
			// Stored facilities stay off the terrain but still go to the helper, which on a
			// friend's farm adds them to the removable list.
			if (!facility.Model.IsStored)
			{
				Instance.Terrain.AddFacility(objectId, facility, facility.Col, facility.Row);
			}

			farmHelper.AddFacilityObject(resourceName, objectId, facility);
		}

		public void LandOthers(Facility facility)
		{
			// Collects the facilities first and calls Land afterwards, outside the dictionary
			// enumeration, where a change to Terrain.Facilities would throw.
			List<Facility> list = new List<Facility>();
			foreach (KeyValuePair<string, Facility> keyValuePair in Terrain.Facilities)
			{
				if (null == keyValuePair.Value || keyValuePair.Value == facility)
				{
					continue;
				}
				list.Add(keyValuePair.Value);
			}

			for (int i = 0; i < list.Count; i++)
			{
				list[i].Land();
			}

			list.Clear();
		}

		public void LandAll()
		{			
			// Does nothing before the terrain exists; obstacles and entries without data are left
			// out of the landing.
			if (Terrain == null || Terrain.Facilities == null)
			{
				return;
			}

			List<Facility> list = new List<Facility>();
			foreach (KeyValuePair<string, Facility> keyValuePair in Terrain.Facilities)
			{
				if (null == keyValuePair.Value || null == keyValuePair.Value.Data)
				{
					continue;
				}

				if (keyValuePair.Value.Data.Type == FacilityType.Obstacle)
				{
					continue;
				}

				list.Add(keyValuePair.Value);
			}

			for (int i = 0, cnt = list.Count; i < cnt; i++)
			{
				if (null != list[i])
				{
					list[i].Land();
				}
			}
		}

		#endregion Facility



		#region Helper

		/// <summary>
		/// 우체통 상태를 설정한다.
		/// </summary>
		public void SetPostBox()
		{
			farmHelper.SetPostBox();
		}

		#endregion Helper



		#region Review
		private IEnumerator ShowAppReviewDialog()
		{
			// Waits at least one second, then until no UI is open, the user is on their own farm,
			// the visit clouds are gone and touch is enabled.
			IsTryToShowReview = true;
			yield return new WaitForSeconds(1f);
			while (UIManager.Instance.GetOpenUICount() > 0 || User.Instance.IsVisiting || VisitClouds.Instance != null || IsTouchable == false)
			{
				yield return null;
			}

			// The show count and the login count at showing feed the limits in
			// TryToShowAppReviewDialogRoutineForKakao.
			GameSettings.ReviewDialogShowCount++;
			GameSettings.ReviewDialogShowLoginCount = User.Instance.LoginCount;
			IsTryToShowReview = false;

			MobileNativeRateUs ratePopUp = new MobileNativeRateUs(L.Get("Title.Review"), L.Get("Text.Review"));
            ratePopUp.SetAppleId(SystemOption.AppStoreURL);
            ratePopUp.SetAndroidAppUrl(SystemOption.AndroidMarketURL);
			string feedbackUrl = SystemOption.OptionContactURL;
			// The contact URL is a format string. Publisher targets fill it with AllaviaParam,
			// other global SDK builds with the locale from GetZendeskLocale, and remaining builds
			// use it unformatted.
			if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL_PUB || Version.DeployTarget == DeployTarget.QA_GLOBAL_PUB)
			{
				feedbackUrl = string.Format(feedbackUrl, SystemOption.AllaviaParam);
			}
			else if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL)
			{
				feedbackUrl = string.Format(feedbackUrl, GameSettings.GetZendeskLocale());
			}

        	ratePopUp.SetFeedbackUrl(feedbackUrl);
			// OnRatePopUpClose records the outcome so the next resume can act on it.
			ratePopUp.OnComplete += OnRatePopUpClose;
			ratePopUp.Start();

		}


		public void TryToShowAppReviewDialogForGlobal()
		{
			// A dialog wait already pending or a disabled review option makes the call return
			// without starting anything.
			if (IsTryToShowReview)
			{
				return;
			}

			if (SystemOption.IsAppReviewEnabled == false)
			{
				return;
			}

			CoroutineManager.Instance.StartCoroutine(TryToShowAppReviewDialogRoutineForGlobal());
		}

		public void TryToShowAppReviewDialogForKakao()
		{
			if (IsTryToShowReview)
			{
				return;
			}

			if (SystemOption.IsAppReviewEnabled == false)
			{
				return;
			}

			CoroutineManager.Instance.StartCoroutine(TryToShowAppReviewDialogRoutineForKakao());
		}

		private IEnumerator TryToShowAppReviewDialogRoutineForGlobal()
		{
			if (SDKTypeUtil.GetSdkType() != SDKType.GLOBAL)
			{
				yield break;
			}

			// AppReviewLevels is a comma-separated list; for 5,10,20 the dialog opens when the
			// user's level is exactly one of them. Parsing stops at the first entry that is not an
			// integer, so later levels are not checked.
			string levelsStr = SettingData.GetSettingValue("AppReviewLevels");
			if (string.IsNullOrEmpty(levelsStr))
			{
				yield break;
			}

			var levelsArray = levelsStr.Split(',');
			if (levelsArray.Length == 0)
			{
				yield break;
			}

			for (int i = 0; i < levelsArray.Length; i++)
			{
				int level = 9;
				if (!int.TryParse(levelsArray[i], out level))
				{
					yield break;
				}

				if (level == user.Info.Level)
				{
					StartCoroutine(ShowAppReviewDialog());
					yield break;
				}
			}
		}

		private IEnumerator TryToShowAppReviewDialogRoutineForKakao()
		{
			// Example with the defaults: LoginCount 25, last shown at login 18 and a condition of
			// 10 give 7 logins since, under 10, so no dialog; at login 28 that check would pass.
			int loginCountCondition = SettingData.GetSettingValueAsInteger("LoginCountForReview", 10);
			int maxShowCount = SettingData.GetSettingValueAsInteger("ReviewDialogShowCount", 5);

			if (User.Instance.LoginCount < loginCountCondition // 일정 횟수 이상의 로그인을 하지 않았다.
			    || User.Instance.LoginCount - GameSettings.ReviewDialogShowLoginCount < loginCountCondition // 일정 로그인 횟수 이상 유저가 리뷰를 쓰지 않았다
			    || GameSettings.IsNeverReview // 사용자가 쓰러 가지 않기를 누른적이 있다.
			    || GameSettings.IsReviewDone // 이미 사용자가 리뷰를 작성했다.
			    || GameSettings.ReviewDialogShowCount >= maxShowCount) // 일정 횟수 이상 다이얼로그가 나온적이 있다.
			{
				yield break;
			}
			else
			{
				StartCoroutine(ShowAppReviewDialog());
			}
		}

		/// <summary>
		/// 리뷰(평가) 팝업 close 콜백.
		/// </summary>
		/// <param name="result"></param>
		private void OnRatePopUpClose(MNDialogResult result)
		{
			switch (result)
			{
				case MNDialogResult.RATED: // 리뷰 평가했다고 알림을 받음. 리턴 보상
					// RATED arms prevent-reconnect together with the review flag, so the next
					// resume grants the reward through GetReviewReward instead of checking for
					// logout or reconnect.
					IsPreventReconnect = true;
					isPausedForReview = true;
					break;
				case MNDialogResult.REMIND: // 나중에 리뷰를 진행함.
					// 팝업이 출력된 시점부터 다시 계산
					break;
				case MNDialogResult.NO: // "안할래요"
				case MNDialogResult.DECLINED: // "거부함" : 아마 안드로이드 또는 새 버전의 ios 리뷰 팝업에서 거부 버튼을 누르는 경우
					GameSettings.IsNeverReview = true;
					break;
			}
		}
		#endregion
		
		#region Grid
		
        public void ShowGrid()
        {
            // Showing raises the grid from -0.8 to -0.02; HideGrid does the reverse unless edit
            // mode is on.
            StartCoroutine(GridMove(1, -0.8f, -0.02f));
        }

        public void HideGrid()
        {
	        if (!Farm.Instance.EditModeMgr.IsOnEditMode())
	        {
		        StartCoroutine(GridMove(-1, -0.02f, -0.8f));	        	
	        }
        }

        private IEnumerator GridMove(int state, float startY, float endY)
        {
            // Repeating the current state is ignored. An opposite request updates gridMoveState,
            // and the older loop stops at its next check.
            if (state == gridMoveState)
            {
                yield break;
            }

            gridMoveState = state;
            float minY = Mathf.Min(startY, endY);
            float maxY = Mathf.Max(startY, endY);
            Vector3 curPos = Grid.transform.localPosition;
            float passedTime = 0.0f;

            while (passedTime < 0.2f)
            {
                if (gridMoveState != state)
                {
                    yield break;
                }

                yield return null;
                float deltaTime = Time.deltaTime;
                passedTime += deltaTime;
                // Each step is the frame's share of the total travel over 0.2 seconds: with a 0.02
                // second frame, showing moves 0.078 units. Clamping keeps the grid between the two
                // heights even when frames overshoot.
                float deltaY = deltaTime * (endY - startY) / 0.2f;

                curPos = Grid.transform.localPosition;
                float resY = Mathf.Clamp(curPos.y + deltaY, minY, maxY);
                Grid.transform.localPosition = new Vector3(curPos.x, resY, curPos.z);
            }
        }        
        #endregion Grid
	}
}
