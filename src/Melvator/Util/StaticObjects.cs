/*
 * Keeps shared game-wide state on one lazily created StaticObjects component: farm and preload
 * caches, UI helper lists, production locks, edit-mode selection, event countdown strings and
 * power totals. Instance finds or creates the "StaticObjects" object, attaches the component if it
 * is missing and runs Init, which resets many of these fields. Clear destroys the component so
 * that the next Instance access builds and initialises a new one. Update refreshes the countdown
 * strings at most once a second. The class also opens and closes a store web view, switching the
 * screen to portrait and back to landscape. It runs an external-storage permission check that
 * waits on flags set by the success and failure callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator;
using Melvator.Util;
using Melvator.Farm;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Effect;
using Melvator.Helper;
using Melvator.Farm.Gacha;

namespace Melvator.Util
{
	public class StaticObjects : MonoBehaviour
	{
		/// <summary>
		/// Cached component returned by Instance; null until the first access and again after
		/// Clear.
		/// </summary>
		private static StaticObjects _instance;
		
		public GameObject FarmObj = null;// 농장.
		
		#region - 상점 -
		public WebViewObject		WebviewObject;				//<웹뷰.
		#endregion
		
		#region - Loading -
		public bool IsLoaded = false;
		#endregion
		
		#region - 프리로드.
		public GameObject PreloadContainer;
		///<summary>
		///(Android) OffPath에서 Load할 오브젝트.(캐싱 예외 경로)
		///</summary>
		public Dictionary<string, GameObject> UnloadPrefabs = new Dictionary<string, GameObject>();
		///<summary>
		///(iOS) OffPath에서 Load된 Texture.(캐싱)
		///</summary>
		public Dictionary<string, Texture> LoadedTextures = new Dictionary<string, Texture>();
		///<summary>
		///캐싱된 오브젝트입니다.
		///Unload 때 파괴시키지 않기 위해, 캐싱 파괴는 별도 함수를 쓰거나, LoadObj 할때 캐싱 파괴하도록 됨
		///</summary>
		public HashSet<GameObject> CachingObjects = new HashSet<GameObject>();
		public GameObject FarmUIPreload;
		public GameObject CloudsPreload;
		/// <summary>
		/// Init sets this to null rather than an empty dictionary, so code reading it has to handle
		/// null.
		/// </summary>
		public Dictionary<string, Shader> ShaderCache = null;			// Cache shader
		#endregion
		
		#region - FarmManager -
		public List<GameObject> butterflyList = new List<GameObject>();	//<나비 리스트.
		public readonly int butterflyLimit = 10;//<나비 오브젝트 갯수 제한.
		#endregion
		
		#region - FarmUI -
		public List<DropItem> DropItemPool = new List<DropItem>();
		public int DropItemCount = 0;
		#endregion
		
		#region - Atlas -
		public UIAtlas ItemAtlas;
		public UIAtlas FacilityAtlas;
		public UIAtlas DecoAtlas;
		public UIAtlas UIAtlas;
		#endregion
		
		#region - Etc -
		public Material MaskMaterial;

		public Font CurrentFont = null; // 여기에 폰트를 들고 있자.
		#endregion

		#region - UI Helper -
		public bool UIHelperInit = false;
		public int CacheHelperRetryCount = 0;
		public UIPanel FloatingProductPanel = null;
		public List<HappySecondsIndicator> HappySecondsIndicatorList = new List<HappySecondsIndicator>();

		public Dictionary<string, GameObject> RecommendationIndicators = new Dictionary<string, GameObject>();		// 시설 & 다람이 추천하기 인디케이터들

		public HappySecondsObject HappySecondsObject;		// 매일 60초 발생
		public HappySecondsReceiveAllButton HappySecondsReceiveAllButton;
		public Dictionary<string, HelpRequestIndicator> HelpRequestIndicatorList = new Dictionary<string, HelpRequestIndicator>();
		
		public int happySecondsSoundCount = 0;
		public List<Fence> FenceList = new List<Fence>();
		#endregion
		
		#region - for Effect -
		public List<Melvator.Effect.Effect> EffectList = new List<Melvator.Effect.Effect>();

		public Dictionary<string, GameObject> CropEffect = new Dictionary<string, GameObject>();	
		#endregion

		#region - Card Draw -
		public GameObject Container;// 드로우 카드 들어가는 공간
		#endregion

		/// <summary>
		/// Init sets these four locks and FirstProduce back to false.
		/// </summary>
		public bool FieldProduceLock = false;
		public bool FieldGatherLock = false;
		public bool LivestockProduceLock = false;
		public bool LivestockGatherLock = false;
		public bool FirstProduce = false;
		public int FieldLivestockUsingCount = 0;		
		#region - for Edit Mode -
		public GameObject SelectedObj;
		public bool IsFarmEditMode = false;
		public List<FacilityEditInfo> FacilitySelected = new List<FacilityEditInfo>();
		public HashSet<string> FacilitySelectedObjectId = new HashSet<string>();
		#endregion
		
		#region - for Ready Utility item -
		/// <summary>
		/// Init zeroes AdvRemainTime and clears IsAdvDoingAction.
		/// </summary>
		public long AdvRemainTime = 0L;
		public bool IsAdvDoingAction = false;
		public int LastPamphletPage = 0;
		
		public readonly string FakeUserId = "Eimit";		// 이름 변경시 회원 이동/탈퇴 데이터 삭제/bundle id 재정리 필요
		#endregion
		
		#region - Event -
		public string EventQuestRemainTimeStr = string.Empty;
		public string EventQuestWeeklyRemainTimeStr = string.Empty;
		public string EventQuestMonthlyRemainTimeStr = string.Empty;
		public string EventNewbieRemainTimeStr = string.Empty;
		/// <summary>
		/// Time.time of the last refresh in Update. Starting at -1 makes the first Update refresh
		/// at once, because Time.time minus -1 is always at least 1.
		/// </summary>
		private float eventRemainTimeAt = -1f;

		/// <summary>
		/// Each second, the time left of the weekly and monthly event quests and of the newbie
		/// event, from their end times, as their labels show it; empty while there is none.
		/// </summary>
		void Update()
		{
			// Throttles the refresh to once a second. For example, with the last refresh at 3.2 s,
			// frames before 4.2 s return here and the first frame at or after 4.2 s refreshes.
			if (Time.time - eventRemainTimeAt < 1f) {
				return;
			}
			eventRemainTimeAt = Time.time;
			User user = User.Instance;
			// A missing event passes 0, which RemainTimeStr turns into an empty string.
			EventQuestWeeklyRemainTimeStr = RemainTimeStr(user.EventQuestWeekly == null ? 0 : user.EventQuestWeekly.EndAt);
			EventQuestMonthlyRemainTimeStr = RemainTimeStr(user.EventQuestMonthly == null ? 0 : user.EventQuestMonthly.EndAt);
			EventNewbieRemainTimeStr = RemainTimeStr(user.EventNewbie == null ? 0 : user.EventNewbie.EndAt);
		}

		/// <summary>
		/// Returns empty for endAt &lt;= 0. Otherwise the time left is endAt minus the current
		/// timestamp, clamped at 0 so that a passed end shows Timer.ToString(0) and never a
		/// negative value. For example, endAt 1000 with the timestamp at 940 gives
		/// Timer.ToString(60).
		/// </summary>
		static string RemainTimeStr(long endAt)
		{
			return endAt <= 0 ? string.Empty : Timer.ToString(System.Math.Max(0, endAt - Timer.GetTimestamp()));
		}
		#endregion

		#region - Power -
		public int UsingDP = 0;
		public int TotalDP = 0;
		#endregion

		#region - Etc 22 -
		public bool TerrainSyncTest = false;
		#endregion
		
		#region - Singleton Instance -
		/// <summary>
		/// Finds the scene object named StaticObjects or creates it, then reuses its component or
		/// adds one. Init runs only when the cached reference is null. Unity's overloaded null
		/// check also treats a destroyed component as null, so after Clear or destruction the next
		/// access rebuilds and re-initialises.
		/// </summary>
		public static StaticObjects Instance
		{
			get
			{
				if (_instance == null)
				{
					var obj = GameObject.Find("StaticObjects");
					if (obj == null)
						obj = new GameObject("StaticObjects");
					
					_instance = obj.GetComponent<StaticObjects>();
					if (_instance == null)
						_instance = obj.AddComponent<StaticObjects>();
					
					_instance.Init();
				}
				
				return _instance;
			}
		}
		
		/// <summary>
		/// DestroyImmediate removes only the component and leaves the StaticObjects GameObject in
		/// the scene. The next Instance access therefore finds that object and adds a fresh
		/// component to it.
		/// </summary>
		public static void Clear()
		{
			if (_instance != null)
			{
				DestroyImmediate(_instance);
			}
			_instance = null;
		}
		
		/// <summary>
		/// Runs once for each new instance, from Instance. Collections are replaced with new empty
		/// ones and not cleared, so references that other code still holds keep their old contents.
		/// Each call also creates a new PreloadContainer object.
		/// </summary>
		private void Init()
		{
			WebviewObject = null;
			
			PreloadContainer = new GameObject("PreloadObjects");
			UnloadPrefabs = new Dictionary<string, UnityEngine.GameObject>();
			LoadedTextures = new Dictionary<string, UnityEngine.Texture>();
			
			CachingObjects = new HashSet<GameObject>();
			
			butterflyList = new List<UnityEngine.GameObject>();
			
			DropItemCount = 0;
			
			UIHelperInit = false;
			CacheHelperRetryCount = 0;
			FloatingProductPanel = null;
			HelpRequestIndicatorList = new Dictionary<string, HelpRequestIndicator>();
			
			happySecondsSoundCount = 0;
			HappySecondsIndicatorList = new List<HappySecondsIndicator>();
			HappySecondsObject = null;
			
			FenceList = new List<Fence>();
			
			EffectList = new List<Melvator.Effect.Effect>();
			CropEffect = new Dictionary<string, GameObject>();
			
			// Resources.Load returns null when the asset is absent, in which case MaskMaterial
			// stays null.
			MaskMaterial = Resources.Load<Material>("MaterialAlphaMask");
			
			FieldProduceLock = false;
			FieldGatherLock = false;
			LivestockProduceLock = false;
			LivestockGatherLock = false;
			FirstProduce = false;
			
			SelectedObj = null;
			IsFarmEditMode = false;
			FacilitySelected = new List<FacilityEditInfo>();
			FacilitySelectedObjectId = new HashSet<string>();
			
			ShaderCache = null;
			UseCustomShader.InitShaderStr();
			
			AdvRemainTime = 0L;
			IsAdvDoingAction = false;

			UsingDP = 0;
			TotalDP = 0;
		}
		#endregion
		
		#region - UIHelper -
		private UIRoot _uiroot;
		/// <summary>
		/// Looks up the first UIRoot in the scene with FindObjectOfType and caches it on the
		/// instance. The lookup repeats whenever the cached root is null or destroyed, and reading
		/// this property creates the singleton if it does not exist yet.
		/// </summary>
		public static UIRoot UIRoot
		{
			get
			{
				if (Instance == null)
					return null;
				
				if (null == Instance._uiroot)
				{
					Instance._uiroot = FindObjectOfType(typeof(UIRoot)) as UIRoot;
				}
				return Instance._uiroot;
			}
		}			
		#endregion
		
		#region - 멤버 메쏘드들 -
		/// <summary>
		/// 스토어 웹뷰 호출
		/// </summary>
		public void ShowWebView(string url)
		{
			// Switches to portrait before the view opens; DestroyWebView restores landscape.
			SetScreenOrientation(ScreenOrientation.Portrait);

			// Each call creates a new WebViewObject GameObject. The field points to the newest
			// one, and that is the one DestroyWebView destroys.
			WebviewObject				= new GameObject("WebViewObject").AddComponent<WebViewObject>();
			WebviewObject.Init(null);
			WebviewObject.SetMargins		(0, 0, 0, 0);
			WebviewObject.SetVisibility		(true);
			WebviewObject.LoadURL			(url);
			
			//- PC 에디터 조정
			if (Application.platform != RuntimePlatform.Android)
			{
				// On non-Android platforms, injects a script that defines window.Unity.call after
				// the page loads. That function passes a message by briefly adding an iframe whose
				// src is 'unity:' followed by the message.
				WebviewObject.EvaluateJS("window.addEventListener('load', function() {" +
				                         "\twindow.Unity = {" +
				                         "\t\tcall:function(msg) {" +
				                         "\t\t\tvar iframe = document.createElement('IFRAME');" +
				                         "\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
				                         "\t\t\tdocument.documentElement.appendChild(iframe);" +
				                         "\t\t\tiframe.parentNode.removeChild(iframe);" +
				                         "\t\t\tiframe = null;" +
				                         "\t\t}" +
				                         "\t}" +
				                         "}, false);");
			}
		}
		
		/// <summary>
		/// 스토어 웹뷰 제거
		/// </summary>
		public void DestroyWebView()
		{
			// Landscape is restored even when no web view exists.
			if (WebviewObject != null)
				Destroy(WebviewObject.gameObject);
			SetScreenOrientation(ScreenOrientation.LandscapeLeft);
		}
		
		/// <summary>
		/// For LandscapeLeft, forces landscape, enables both landscape autorotations and then
		/// switches to AutoRotation so the device can flip between the two landscape sides. Any
		/// other value forces that orientation and allows only portrait autorotation.
		/// </summary>
		private void SetScreenOrientation(ScreenOrientation orientation)
		{
			Screen.orientation = orientation;

			if (orientation == ScreenOrientation.LandscapeLeft)
			{
				Screen.autorotateToLandscapeLeft = true;
				Screen.autorotateToLandscapeRight = true;
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
				Screen.orientation = ScreenOrientation.AutoRotation;		// 회전 잠금 풀어준다 이러기 귀찮다.
			}
			else
			{
				Screen.autorotateToLandscapeLeft = false;
				Screen.autorotateToLandscapeRight = false;
				Screen.autorotateToPortrait = true;
				Screen.autorotateToPortraitUpsideDown = true;
			}
		}
		
		/// <summary>
		/// HasPermissionExternalStorage holds the result of the last check.
		/// IsGrantPermissionAnswered is cleared before a native request and set by either callback,
		/// which ends the coroutine's wait.
		/// </summary>
		private bool HasPermissionExternalStorage = false;
		private bool IsGrantPermissionAnswered = false;
		
		/// <summary>
		/// 사진 촬영 시 권한 체크
		/// </summary>
		public void CheckAndroidPermission(EventDelegate callback)
		{
			// Queries the current state first. When permission is already granted, the callback
			// runs at once and no popup appears; a null callback is skipped.
			SetGrantPermissionExternalStorage();
			if (HasPermissionExternalStorage)
			{
				if(callback != null)
					callback.Execute();
				return;
			}
			
			// Otherwise shows a one-button explanation popup, and the native request starts only
			// when the user confirms it.
			CommonUI.ShowOnlyPositive(string.Empty, L.Get("Text.AndroidPermission", true), new EventDelegate(() =>
			{
				ShowNativeAndroidPermissionPopup(callback);
			}))
				.SetText(L.Get("Btn.Confirm", true), string.Empty);
		}
		
		/// <summary>
		/// 안드로이드 네이티브 저장공간 엑세스 권한 요청 팝업; 유니티 패키지에서 제공하는 것이 없음
		/// </summary>
		private void ShowNativeAndroidPermissionPopup(EventDelegate callback)
		{
			StartCoroutine(ShowNativeAndroidPermissionPopupCoroutine(callback));
		}
		
		/// <summary>
		/// Polls every 0.1 s until GrantPermissionSuccess or GrantPermissionFailure sets the
		/// answered flag, and keeps waiting while neither has run. It then runs the callback on
		/// success or shows a failure popup.
		/// </summary>
		private IEnumerator ShowNativeAndroidPermissionPopupCoroutine(EventDelegate callback)
		{
			TryToGrantExternalStoragePermission();
			while(IsGrantPermissionAnswered == false)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			if(HasPermissionExternalStorage)
			{
				if(callback != null)
					callback.Execute();
			}
			else
			{
				CommonUI.ShowOnlyPositive(string.Empty, L.Get("Text.AndroidPermissionFail", true), null)
					.SetText(L.Get("Btn.Ok", true), string.Empty);
			}
		}
		
		private void SetGrantPermissionExternalStorage()
		{
			// Calls IsGrantedExternalStoragePermission on the current activity through JNI; the
			// using blocks dispose of both Java references.
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				HasPermissionExternalStorage = jo.Call<bool>("IsGrantedExternalStoragePermission");
			}
		}
		
		/// <summary>
		/// 안드로이드 네이티브 요청; 실패하더라도 콜백 -> GrantPermissionFailure()
		/// </summary>
		private void TryToGrantExternalStoragePermission()
		{
			// Cleared before the request so that an answer from an earlier request cannot end the
			// new wait early.
			IsGrantPermissionAnswered = false;
			
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("TryToGrantExternalStoragePermission");
			}
		}
		
		/// <summary>
		/// GrantPermissionExternalStorage; 성공 시 호출되는 콜백
		/// </summary>
		public void GrantPermissionSuccess()
		{
			// Setting the answered flag along with the result lets the waiting coroutine continue
			// on its next poll.
			HasPermissionExternalStorage = true;
			IsGrantPermissionAnswered = true;
		}
		
		/// <summary>
		/// GrantPermissionExternalStorage; 실패 시 호출되는 콜백
		/// </summary>
		public void GrantPermissionFailure()
		{
			HasPermissionExternalStorage = false;
			IsGrantPermissionAnswered = true;
		}
		#endregion
	}
}
