/*
 * Runs the title screen from app start until play passes to the farm. Start sets engine options
 * and initialises the SDK, and it starts the app-info and server-info download without waiting for
 * it. It then waits for the font and calls OnLogo. OnLogo leads to CheckLanguage, then
 * CheckPolicy, then ShowPolicyCallback, which starts a guest login or silent social logins. A
 * successful SDK login calls LoginCoroutine, whose DoLogin and ContinueDoLoginCoroutine run the
 * login requests, data and asset downloads and farm loading, then call End. Shared flags gate each
 * stage: isSystemOptionUpdateDone, isTitleBgShown, isDoingLogin and isLoginBlocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Melvator;
using Melvator.Analytics;
using Melvator.Cache;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Login;
using Melvator.Helper;
using Melvator.Helper.SDKHelper;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Social;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.Util.StaticRoutes;
using CodeStage.AntiCheat.ObscuredTypes;
using Ionic.Zip;
using UnityEngine.SceneManagement;

namespace Melvator.UI
{
    /// <summary>
    /// MonoBehaviour for the title scene. Its public fields are scene objects that these methods
    /// show, hide or destroy as the flow moves on, and End destroys several of them once loading
    /// finishes.
    /// </summary>
    public class Title : MonoBehaviour
    {
        public GameObject OptionUI;
        public GameObject title;
        public GameObject BtnGuestLoginByApple;
        public UILabel versionLabel;
        public GameObject settingBtn;
        /// <summary>
        /// Shared popup for skip, quit, login-failure and result messages. OnSkip and Update use
        /// its activeSelf to tell whether a popup is already open.
        /// </summary>
        public GameObject PrefabPopup;
        public GameObject PolicyPopup;
        public GameObject PolicyBg;
        /// <summary>
        /// Both ChangeProgressbar and ShowAssetDownloadProgress drive this bar; isProgressbarPaused
        /// decides which of them is in control.
        /// </summary>
        public UIProgressBar progress;
        public UILabel labelProgress;
        public UILabel labelTip;
        public UILabel UidLabel;
        public GameObject MovieBG;
        public MediaPlayerCtrl MovieObject;
        public GameObject LanguagePopup;

        /// <summary>
        /// Set by DoLoginReady. Later steps read its asset config, cache file list and deco ids, so
        /// it must be non-null and error-free before DoLogin continues.
        /// </summary>
        private ResponseFirstSync firstSyncResponse;
        /// <summary>
        /// Set by ShowMessageAsync for a mandatory update or maintenance. While it is true,
        /// LoginCoroutine returns without starting a login.
        /// </summary>
        private bool isLoginBlocked = false;
        /// <summary>
        /// Becomes true only in ShowPolicyCallback. Until then, LoginCoroutine, the settings
        /// button, the Escape quit popup and every queued ShowMessage popup stay held back.
        /// </summary>
        private bool isTitleBgShown = false;
        /// <summary>
        /// Reset only in Start. Once LoginCoroutine sets it, further login callbacks and Escape
        /// presses are ignored for the rest of this scene load.
        /// </summary>
        private bool isDoingLogin = false;
        /// <summary>
        /// Turns true when DoLoginReady begins and is passed to Common.StartSession on resume, so
        /// sessions restarted after that point are marked as having a user id.
        /// </summary>
        private bool IsUidInit = false;
        private bool isFontLoaded = false;
        private string progressStr = string.Empty;
		
		/// <summary>
		/// Seconds-style timestamp of the first launch, read from or written to PlayerPrefs by
		/// GetInstalledAt.
		/// </summary>
		private long installedAt = 0;
        /// <summary>
        /// Cleared at the start of each SDKLogin and set by LoginErrorCallback for failures that do
        /// not fall back to guest. DoLogin stops early while it is set.
        /// </summary>
        private bool isSDKLoginError = false;
		
        /// <summary>
        /// Filled from a BlockedUser login response. A value of zero makes the blocked popup show
        /// no detail text.
        /// </summary>
        private long remainBlockedTime;
        /// <summary>
        /// Result of PullServerInfo. A null value makes DoLogin return at once, and DoUpdate and
        /// the UpdateMandatory text read its fields.
        /// </summary>
        public ServerInfo serverInfo = null;
        /// <summary>
        /// CheckLanguage and CheckPolicy poll this flag. SystemOptionUpdateCoroutine sets it on
        /// every exit, including failures, so the flow reaches the point where error popups can
        /// appear.
        /// </summary>
        private bool isSystemOptionUpdateDone = false;
        /// <summary>
        /// Incremented when a forced (silent) SDK login succeeds. WaitConnectionToPlatform waits
        /// until it reaches NeedToLoginPlatformCount.
        /// </summary>
        private int LoggedInPlatformCount = 0;
        /// <summary>
        /// Incremented by each silent login before its SDK call starts, so the wait loop already
        /// knows how many logins to expect.
        /// </summary>
        private int NeedToLoginPlatformCount = 0;

        /// <summary>
        /// Reset in Start and again in DoLogin, so MarkLoginTime reports milliseconds since the
        /// most recent reset.
        /// </summary>
        private System.DateTime LoginTimeStart;
        /// <summary>
        /// Zero means no first-time-experience event has been sent yet from this title screen.
        /// </summary>
        private long lastProcessTime = 0;
        /// <summary>
        /// True while downloads set the bar directly, which stops ChangeProgressbar from
        /// overwriting their values.
        /// </summary>
        private bool isProgressbarPaused;

        /// <summary>
        /// The setter also copies the text into labelProgress when that label exists, so every
        /// loading step can assign this without a null check.
        /// </summary>
        public string ProgressStr {
            get { return progressStr; }
            set {
                progressStr = value;
                if(labelProgress != null) {
                    labelProgress.text = value;
                }
            }
        }

        /// <summary>
        /// Unity runs this as a coroutine. Each step waits for the one before it, and the font must
        /// be ready before text is restyled and OnLogo starts the visible flow.
        /// </summary>
        IEnumerator Start()
        {
            MainCamera.Instance.AdjustUIAspect();

            string cacheDeleteKey = string.Format("Cache.Delete");
            // Clears the asset cache once per install when the app version is at or above the
            // threshold. The PlayerPrefs flag stops it from running on later launches.
            if (PlayerPrefs.GetInt(cacheDeleteKey, 0) == 0 && Version.ToAppVersion().Version >= 11603)
            {
                Caching.CleanCache();
                PlayerPrefs.SetInt(cacheDeleteKey, 1);
                PlayerPrefs.Save();
            }

            // Keeps the screen awake during long downloads and shows the title while hiding the
            // options UI and guest button until policy handling finishes.
            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
            OptionUI.SetActive(false);
            title.SetActive(false);
            BtnGuestLoginByApple.SetActive(false);
            title.SetActive(true);

            UIHelper.InitBasicText();
            LoginTimeStart = System.DateTime.Now;
            // Wipes user data left from an earlier session, because a failed login reloads this
            // scene and Start runs again.
            User.Instance.ClearData();
            Application.targetFrameRate = 60;
            NetworkBehaviour.Instance.Init();
            Melvator.Analytics.Common.Init();
            MarkLoginTime("Init SDK");
            isLoginBlocked = false;
            isDoingLogin = false;
            UIManager.IsLoaded = false;
            isSystemOptionUpdateDone = false;
            
            // Returns once the SDK is initialised. The system option download keeps running in the
            // background while the font loads.
            yield return StartCoroutine(Initialize());
            MarkLoginTime("Initialize");

            isFontLoaded = false;
            // The callback sets the flag, and the loop below waits one frame at a time until it
            // does.
            UIHelper.InitFont(() => { isFontLoaded = true; });
            while(!isFontLoaded) {
                yield return null;
            }
            UIHelper.ChangeFont(gameObject);

            MarkLoginTime("Font");
            if (UidLabel != null)
                UidLabel.text = string.Empty;
            if (versionLabel != null)
            {
                // Example: if Version.StringVersion() returns "1.16.3", the label reads "V
                // 1.16.3".
                versionLabel.text = string.Format("V {0}", Version.StringVersion());
            }
            
            // Start goes straight to OnLogo. The movie path through OnSkip and OnEndVideo also
            // ends in OnLogo.
            OnLogo();
        }

        /// <summary>
        /// Yields one frame before SDK initialisation and one after. SystemOptionUpdate only starts
        /// its coroutine, so this returns before app and server info arrive.
        /// </summary>
        public IEnumerator Initialize()
        {
            yield return null;
            SDKFactory.GetSDK().Initialize();
            installedAt = GetInstalledAt();
            Common.StartSession(false);
            LoginFirstTimeExperienceTimeline("TitleLoading");
            yield return null;
            SystemOptionUpdate();
        }

        /// <summary>
        /// Does nothing once the opening has been watched or while a popup is open. Otherwise it
        /// pauses the movie and asks for confirmation: Skip ends the video and Cancel resumes it.
        /// </summary>
        public void OnSkip()
        {
            if (GameSettings.IsWatchingOpening || (PrefabPopup.activeSelf))
                return;

            MovieObject.Pause();
            PrefabPopup.SetActive(true);
            var mainPopup = PrefabPopup.GetComponent<MainPopupUI>();
            mainPopup.Init(L.Get("Title.Movie.Skip", true), L.Get("Text.Movie.Skip", true),
                        true, true, L.Get("Btn.Skip", true), L.Get("Btn.Cancel", true));
            mainPopup.SetCallback(new EventDelegate(OnEndVideo), new EventDelegate(OnResumeVideo));
        }

        public void OnResumeVideo()
        {
            MovieObject.Play();
        }

        /// <summary>
        /// Marking the opening as watched makes later OnSkip calls return early.
        /// </summary>
        public void OnEndVideo()
        {
            GameSettings.IsWatchingOpening = true;
            MovieObject.UnLoad();
            MovieBG.SetActive(false);
            OnLogo();
        }

        /// <summary>
        /// Removes the movie objects, starts the title music in looping BGM mode, and hands off to
        /// CheckLanguage.
        /// </summary>
        public void OnLogo()
        {
            LoginFirstTimeExperienceTimeline("OpeningMovie");

            MovieBG.SetActive(false);
            Destroy(MovieObject.gameObject);

            SoundManager.Instance.PlaySound("bgm_a002_titlepic.ogg", SoundType.E_BGM_TYPE, null, 1f, true, false);
            
            StartCoroutine(CheckLanguage());
        }
        
        /// <summary>
        /// Waits for system options because the policy step after it reads SystemOption values. A
        /// global-SDK build with no saved locale first shows the language picker, and the picker's
        /// callback restyles text, shows the logo and continues to CheckPolicy.
        /// </summary>
        private IEnumerator CheckLanguage()
        {
            while(!isSystemOptionUpdateDone) {
                yield return null;
            }
            if (Melvator.Struct.SDKTypeUtil.GetSdkType() == Melvator.Struct.SDKType.GLOBAL && string.IsNullOrEmpty(GameSettings.Locale)) {
                LanguagePopup.SetActive(true);
                var popup = LanguagePopup.GetComponent<Melvator.UI.Large.LanguagePopupUI>();
                popup.Init(new EventDelegate(() =>
                {
                    UIHelper.ChangeFont(gameObject);
                    TitleLogo.ShowGlobalTitleLogo();
                    StartCoroutine(CheckPolicy());
                }));
                // Restarting the tween from the beginning makes the popup scale in each time it
                // opens.
                LanguagePopup.GetComponent<TweenScale>().ResetToBeginning();
                LanguagePopup.GetComponent<TweenScale>().PlayForward();
            } else {
                StartCoroutine(CheckPolicy());
            }
        }

        /// <summary>
        /// Yields a frame, then waits for system options. The policy popup appears only when it is
        /// enabled and not yet agreed to; in every case the flow ends in ShowPolicyCallback.
        /// </summary>
        private IEnumerator CheckPolicy()
        {
            yield return null;
            while(!isSystemOptionUpdateDone) {
                yield return null;
            }

            if (PolicyPopup != null && SystemOption.IsPolicyPopupEnabled && !GameSettings.IsPolicyAgreed) {
                PolicyPopup.SetActive(true);
                Melvator.UI.small.PolicyPopupUI popup = PolicyPopup.GetComponent<Melvator.UI.small.PolicyPopupUI>();
                popup.Init();
                popup.SetCallback(new EventDelegate(this.ShowPolicyCallback));

                PolicyPopup.GetComponent<TweenScale>().ResetToBeginning();
                PolicyPopup.GetComponent<TweenScale>().PlayForward();

                // The settings button follows the cheat-view option from the downloaded system
                // options.
                settingBtn.SetActive(SystemOption.EnableCheatView);
            } else {
                ShowPolicyCallback();
            }
        }

        /// <summary>
        /// Marks the end of the title presentation by destroying the policy background and setting
        /// isTitleBgShown, which also releases any ShowMessage popups that were waiting. Without a
        /// social plugin it logs in as a guest; otherwise it tries silent logins for stored social
        /// ids.
        /// </summary>
        public void ShowPolicyCallback()
        {
            GameObject.Destroy(PolicyBg);
            isTitleBgShown = true;
            BtnGuestLoginByApple.SetActive(SystemOption.OpenGuestLogin);
            settingBtn.SetActive(SystemOption.EnableCheatView);
            if(SocialPlugin.IsEmpty()) {
                LoginByGuest();
            }
            else {
                // Counters are reset so a repeated call does not carry over counts from before.
                LoggedInPlatformCount = 0;
                NeedToLoginPlatformCount = 0;
                // Facebook is tried only when an id is stored and the plugin is not already logged
                // in. Google is tried whenever an id is stored.
                if( !string.IsNullOrEmpty(SocialPlugin.GetSocialUidFromPrefs(SocialType.FACEBOOK)) &&
                    !SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn() ) {
                    LoginByFacebookSilently();
                }
                if( !string.IsNullOrEmpty(SocialPlugin.GetSocialUidFromPrefs(SocialType.GOOGLE)) ) {
                    LoginByGoogleSilently();
                }
                // If neither silent login starts, both counts are zero and the wait ends at once,
                // which goes straight to LoginCoroutine.
                StartCoroutine(WaitConnectionToPlatform());
            }
        }

        /// <summary>
        /// Checks every 0.1 seconds. A failed Google or Facebook login never raises
        /// LoggedInPlatformCount; LoginErrorCallback falls back to guest login instead, and a guest
        /// success calls LoginCoroutine itself.
        /// </summary>
        IEnumerator WaitConnectionToPlatform()
        {
            while(LoggedInPlatformCount<NeedToLoginPlatformCount) {
                yield return new WaitForSeconds(0.1f);
            }
            LoginCoroutine();
        }

        /// <summary>
        /// Uses the Android Java bridge to ask the package manager about each bundle id in turn.
        /// The first id that returns application info ends the search. An exception for one id is
        /// logged and the next id is tried, and a null bridge object returns false.
        /// </summary>
        bool IsFacebookAppInstalled()
        {
            using( var unityPlayerClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
            {
                if( unityPlayerClass == null ) {
                    return false;
                }

                using( var activity = unityPlayerClass.GetStatic<AndroidJavaObject>( "currentActivity" ) )
                {
                    if( activity == null ) {
                        return false;
                    }
                    var packageManager = activity.Call<AndroidJavaObject>( "getPackageManager" );
                    if( packageManager == null ) {
                        return false;
                    }

                    AndroidJavaObject androidCacheFolder = null;
                    List<string> facebookBundleIds = new List<string>() { "com.facebook.katana", "com.example.facebook", "com.facebook.android" };
                    for( int i = 0; i < facebookBundleIds.Count; i++ ) {
                        try {
                            androidCacheFolder = packageManager.Call<AndroidJavaObject>( "getApplicationInfo", facebookBundleIds[ i ], 128 );
                            if( androidCacheFolder != null ) {
                                break;
                            }
                        } catch( System.Exception e ) {
                            Melvator.Log.Logger.Instance.LogException( "IsFacebookAppInstalled", e, string.Format( "BundleId {0}", facebookBundleIds[ i ] ) );
                        }
                    }
                    return androidCacheFolder != null;
                }
            }
        }

        /// <summary>
        /// Shows the uid stored for whichever social type is saved in prefs.
        /// </summary>
        public void ShowUserId(bool isCustomSetting) {
            SocialType socialType = SocialPlugin.GetSocialTypeFromPrefs();
            string socialUid = SocialPlugin.GetSocialUidFromPrefs(socialType);
            UidLabel.text = string.Format("UserId : {0}", socialUid);
        }

        /// <summary>
        /// Also the NetworkDisabled popup's button callback, so pressing OK reruns the whole
        /// app-info and server-info download.
        /// </summary>
        void SystemOptionUpdate()
        {
            StartCoroutine(SystemOptionUpdateCoroutine());
        }

        /// <summary>
        /// Fetches app info first, because SystemOption.ServerId comes from it, and then the server
        /// info for that id. It checks version thresholds and sets the game server URL. Failures
        /// show a popup but still set isSystemOptionUpdateDone.
        /// </summary>
        IEnumerator SystemOptionUpdateCoroutine()
        {
	        Dictionary<string, object> appInfos = null;
            yield return StartCoroutine(PullAppInfo((Dictionary<string, object> result) => {
                appInfos = result;
            }));

            // APP INFO 수집
            if(appInfos != null) {
                SystemOption.Update(appInfos, SystemOption.UpdateFromServer.From.AWS);
                settingBtn.SetActive(SystemOption.EnableCheatView);
            } else {
                // Stops before the server info is fetched, so serverInfo stays null and DoLogin
                // will return early.
                ShowMessage(ResultType.NetworkDisabled);
                isSystemOptionUpdateDone = true;
                yield break;
            }

            bool success = false;
            // The callback runs inside PullServerInfo before this yield finishes, so success and
            // serverInfo are set when the checks below run.
            yield return StartCoroutine(PullServerInfo(SystemOption.ServerId, (ServerInfo result, bool isSuccess) => {
                this.serverInfo = result;
                success = isSuccess;
            }));

            // 서버 정보 업데이트
            if (success && this.serverInfo != null)
            {
                // The stored login URL is overwritten with the server's URL unless the saved
                // LoginInit value is 3; in that case the earlier stored URL is kept.
                if (ObscuredPrefs.GetInt("LoginInit") != 3)
                {
                    ObscuredPrefs.SetString("LoginServerUrl", serverInfo.Url);
                    ObscuredPrefs.Save();
                }

                var appVersion = Version.ToAppVersion();
                // Example: app version 11600 with minimum 11700 gives the mandatory popup. With
                // minimum 11500 and recommended 11700 it gives the optional popup. With
                // recommended 11600 or lower, no popup appears.
                if (appVersion.Version < this.serverInfo.MinimumVersion)
                {
                    ShowMessage(ResultType.UpdateMandatory);
                }
                else if (appVersion.Version < this.serverInfo.UpdateRecommendVersion)
                {
                    ShowMessage(ResultType.UpdateRecommend);
                }

                // Read back from prefs, so the game server URL is the saved URL, which may differ
                // from serverInfo.Url when the LoginInit override applies.
                Define.GameServerURL = ObscuredPrefs.GetString("LoginServerUrl");
            }
            else if (success && this.serverInfo == null)
            {
                // The file downloaded but parsed to null. The URL is rebuilt only so it can be
                // logged.
                var url = S3Url(ServerInfo.GetFileName(SystemOption.ServerId, false));
                Melvator.Log.Logger.Instance.LogErrorFormat("Title","SystemOptionUpdateCoroutine serverInfo == null {0}", url);
                ShowMessage(ResultType.Invalid);
            }
            else if (!success)
            {
                ShowMessage(ResultType.NetworkException);
            }

            isSystemOptionUpdateDone = true;
        }

        /// <summary>
        /// The default bucket host depends on the deploy target. A stored S3Url pref replaces the
        /// whole base URL, and the key is appended after a slash.
        /// </summary>
        private string S3Url(string key) {
            string host = "farmgame-ap-northeast-2";
            if (Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL_PUB || Version.DeployTarget == DeployTarget.QA_GLOBAL_PUB) {
                host = "publisher-cdn-global";
            }
            return string.Format("{0}/{1}", ObscuredPrefs.GetString("S3Url", string.Format("https://{0}.s3.amazonaws.com", host)), key);
        }

        /// <summary>
        /// A dummy deploy target reads the QA global app info. The list is filtered by this app's
        /// OS and version, then normalised and flattened into one dictionary. The callback gets
        /// null on any load failure.
        /// </summary>
        IEnumerator PullAppInfo(System.Action<Dictionary<string, object>> callback)
        {
            var appInfoTarget = Version.DeployTarget;
            if (appInfoTarget == DeployTarget.TARGETDUMMY) {
                appInfoTarget = DeployTarget.QA_GLOBAL;
            }
            var url = S3Url(AppInfo.GetFileName(appInfoTarget));

            CoroutineURLLoader loader = new CoroutineURLLoader(url);
            yield return StartCoroutine(loader.Load());

            if(loader.Success()) {
                var response_list = loader.Get<List<AppInfo>>();

                var appVersion = Version.ToAppVersion();
                var response_filtered = response_list.Filter(appVersion.OSType, appVersion.Version).Normailze();
                var response_dict = response_filtered.Flatten();
                callback(response_dict);
            }
            else
                callback(null);
        }

        /// <summary>
        /// Reports one of three outcomes: (info, true) on success, (null, true) when the download
        /// succeeds but parses to null, and (null, false) when the load fails.
        /// </summary>
        IEnumerator PullServerInfo(string serverId, System.Action<ServerInfo, bool> result)
        {
            var url = S3Url(ServerInfo.GetFileName(serverId, false));

            CoroutineURLLoader loader = new CoroutineURLLoader(url);
            yield return StartCoroutine(loader.Load());
            if(loader.Success()) {
                var serverInfo = loader.Get<ServerInfo>();
                if(serverInfo == null) {
                    Melvator.Log.Logger.Instance.LogErrorFormat("PullServerInfo","url:{0} response_data:NULL", url);  
                    result(null, true);
                }
                else {
                    result(serverInfo, true);
                }
            }
            else {
                Melvator.Log.Logger.Instance.LogErrorFormat("PullServerInfo","url:{0} response:{1}", url, loader.Get());
                result(null, false);
            }
        }

        void Update()
        {
            // GetKey is true on every frame the key is held. The activeSelf check below stops the
            // quit popup from opening twice.
            if (isDoingLogin || !Input.GetKey(KeyCode.Escape))
                return;

            // An open web view takes priority over the quit popup, so Escape closes the web view
            // first.
            if (StaticObjects.Instance.WebviewObject != null) {
                StaticObjects.Instance.DestroyWebView();
            } else if (isTitleBgShown && !PrefabPopup.activeSelf) {
                PrefabPopup.SetActive(true);
                MainPopupUI mainPopup = PrefabPopup.GetComponent<MainPopupUI>();
                mainPopup.Init(L.Get("Title.Quit", true), L.Get("QuitGame", true), true, true,
                            L.Get("Btn.Quit", true), string.Empty);
                mainPopup.SetCallback(new EventDelegate(OnQuit), null);
            }
        }

        void OnQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Once the farm is initiated, this title object no longer starts or stops analytics
        /// sessions on pause or resume.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (Melvator.Farm.Farm.Instance != null && Melvator.Farm.Farm.Instance.IsFarmInitiated)
                return;
            
            if (pause)
                Common.StopSession();
            else
                Common.StartSession(IsUidInit);
        }

        /// <summary>
        /// Destroys the title's own popups, its progress component and then its own GameObject. It
        /// runs after the farm is loaded and just before Farm.Load.
        /// </summary>
        public void End()
        {
            Destroy(settingBtn);
            Destroy(progress);
            Destroy(PrefabPopup);
            Destroy(PolicyPopup);
            Destroy(this.gameObject);
        }

        /// <summary>
        /// The options UI opens only after the title background is shown; DoLogin destroys it once
        /// login begins.
        /// </summary>
        public void OnLoginSetting()
        {
            if (isTitleBgShown)
                OptionUI.SetActive(true);
        }
        
        /// <summary>
        /// An empty guid is treated as a failure. With forcedStop set, a success only counts toward
        /// the silent-login wait; otherwise it goes straight to LoginCoroutine, whose guards ignore
        /// repeated calls.
        /// </summary>
        public void SDKLogin(SocialType loginSocialType, bool forcedStop = false)
        {
            isSDKLoginError = false;
            var sdk = SDKFactory.GetSDK();
            sdk.Login(loginSocialType, (string login_guid) => {
                if(string.IsNullOrEmpty(login_guid)) {
                    LoginErrorCallback("LoginInfoEmpty", "LoginInfo");
                }
                else {
                    if(forcedStop)
                        LoggedInPlatformCount++;
                    else
                        LoginCoroutine();
                }
            }, LoginErrorCallback);
        }

        /// <summary>
        /// Google and Facebook SDK failures fall back to a guest login. Any other error sets
        /// isSDKLoginError, so DoLogin exits, and offers a restart that reloads the scene.
        /// </summary>
        private void LoginErrorCallback(string errCode, string errMsg)
        {
            if (!string.IsNullOrEmpty(errCode)) {
                if (errCode == ResultType.SdkLoginByGoogleFailed.ToString() || errCode == ResultType.SdkLoginByFacebookFailed.ToString()) {
                    LoginByGuest();
                    return;
                }
            }
            
            isSDKLoginError = true;

            PrefabPopup.SetActive(true);
            MainPopupUI mainPopup = PrefabPopup.GetComponent<MainPopupUI>();
            mainPopup.Init(L.Format("Title.LoginFailed", errCode), errMsg, true, false, L.Get("Btn.Restart", true), string.Empty);
            mainPopup.SetCallback(new EventDelegate(this.LoadingSceneReload), null);
        }

        public void LoginByGuest()
        {
            SDKLogin(SocialType.GUEST, false);
        }

        public void LoginByFacebook()
        {
            SDKLogin(SocialType.FACEBOOK, false);
        }

        public void LoginByGoogle()
        {
            SDKLogin(SocialType.GOOGLE, false);
        }
        
        private void LoginByGoogleSilently()
        {
            NeedToLoginPlatformCount++;
            SDKLogin(SocialType.GOOGLE, true);
        }

        private void LoginByFacebookSilently()
        {
            NeedToLoginPlatformCount++;
            SDKLogin(SocialType.FACEBOOK, true);
        }

        /// <summary>
        /// Guards let only one login start per scene load, and only after the title is shown and
        /// when no update or maintenance block is in place.
        /// </summary>
        private void LoginCoroutine()
        {
            if (!isTitleBgShown || isLoginBlocked || isDoingLogin)
                return;

            isDoingLogin = true;

            LoginFirstTimeExperienceTimeline("LoginStart");
            if (BtnGuestLoginByApple != null) BtnGuestLoginByApple.SetActive(false);
            if (progress != null && progress.gameObject != null)
            {
                progress.gameObject.SetActive(true);
            }
            // Tip rotation and the login sequence run side by side; the tips stop once labelTip is
            // destroyed.
            StartCoroutine(TipTextChange());
            StartCoroutine(DoLogin());
            
            if(settingBtn != null)
                settingBtn.SetActive(false);
        }
        
        /// <summary>
        /// Runs the first half of login: login and first-sync requests, font download, master-data
        /// loading and the cache check. It then either asks before a large mobile-data download or
        /// moves straight on to ContinueDoLogin.
        /// </summary>
        private IEnumerator DoLogin()
        {
            // Starts the looping bar animation, which runs until the progress component is
            // destroyed.
            StartCoroutine(ChangeProgressbar());
            ProgressStr = L.Get("Loading.Data.System", true);
            // These exits are quiet because the popup for each case comes from
            // SystemOptionUpdateCoroutine or LoginErrorCallback.
            if (this.serverInfo == null || Version.NumericVersion < this.serverInfo.MinimumVersion || isSDKLoginError)
                yield break;

            if (SystemOption.Disabled) {
                ShowMessage(ResultType.ClientTypeDisabled);
                yield break;
            }
            
            if (this.OptionUI != null)
                Destroy(this.OptionUI);

            // Started without waiting, so unused assets are released alongside the login requests.
            StartCoroutine(UnloadUnused());
            CashHelper.Init(new CashHelperClient());

            LoginTimeStart = System.DateTime.Now;

            MarkLoginTime("Start Login()");

            SocialType socialType = SocialPlugin.GetSocialTypeFromPrefs();
            string loginUid = SocialPlugin.GetSocialUidFromPrefs(socialType);

            // Any failure inside has already shown its popup, so a null or error response here
            // only ends the coroutine.
            yield return StartCoroutine(DoLoginReady(socialType, loginUid));
            if (firstSyncResponse == null || firstSyncResponse.IsError())
                yield break;
            LoginFirstTimeExperienceTimeline("LoginResponse");

            //Init에서 false로 초기화하므로 초기화 이후에 true 설정
            StaticObjects.Instance.FarmObj.SetActive(true);
            Farm.User.Instance.OnLogin(firstSyncResponse);
            MarkLoginTime("OnLogin");
            // An empty asset config is logged, and Assets.Init is still called with it.
            if(string.IsNullOrEmpty(firstSyncResponse.Assets)) {
                Common.LogException(string.Format("Empty AssetConfig : loginInfo {0} {1}", socialType, loginUid), false);
            }
            // The asset server URL comes from GetAssetServerUrl, and the title passes itself so
            // Assets can report back to it.
            Assets.Init(GetAssetServerUrl(firstSyncResponse), firstSyncResponse.Assets, this);

            ProgressStr = L.Get("Loading.Data.Font", true);
            LoginFirstTimeExperienceTimeline("FontDownloadStart");
            yield return StartCoroutine(Assets.DownloadFont(GameSettings.Locale));
            yield return UIHelper.LoadFont(GameSettings.Locale);
            UIHelper.ChangeFont(gameObject);
            StaticObjects.Instance.CacheHelperRetryCount = 0;
            MarkLoginTime("DownloadFont");

            ProgressStr = L.Get("Loading.Data.Check", true);
            yield return StartCoroutine(LoginHelper.LoadMasterData(this));
            MarkLoginTime("LoadMasterData");
            yield return StartCoroutine(Assets.CheckAndLoadCache(firstSyncResponse.CacheFiles));
            MarkLoginTime("CheckAndLoadCache");

            // Download size is compared in kilobytes: 5*1024 is 5120, the 5MB cut-off. Off a LAN,
            // a total of 7680 would show as 7680/1024 = "7.50MB".
            if(SystemOption.OpenDownloadPopup &&
                (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) &&
                Assets.TotalSizeNeedDownload > 5*1024) {
                //5MB 이하는 그냥 다운로드

                var text = string.Format("{0}\n{1} : {2:F2}MB",
                    L.Get("ResultType.DownloadData.Text", true),
                    L.Get("Asset.Size", true),
                    Assets.TotalSizeNeedDownload/1024.0f);

                // DoLogin ends here. The popup's OK button calls ContinueDoLogin to resume.
                ShowMessage(ResultType.DownloadData, text);
                Melvator.Analytics.Logger.UI.Open("Title_DownloadData");
            }
            else {
                ContinueDoLogin();
            }
        }

        public void ContinueDoLogin()
        {
            StartCoroutine(ContinueDoLoginCoroutine());
        }

        /// <summary>
        /// Runs the second half of login: master data download and reload, cache and asset
        /// downloads, a possible scene restart, first polling, preload and farm loading. It
        /// finishes with the leave animation and End.
        /// </summary>
        private IEnumerator ContinueDoLoginCoroutine()
        {
            ProgressStr = L.Get("Loading.Asset.Init", true);
            // Stops the looping animation so download progress can drive the bar.
            isProgressbarPaused = true;
            yield return StartCoroutine(LoginHelper.DownloadMasterData(this));
            MarkLoginTime("DownloadMasterData");

            // Master data must be reloaded before the event local pushes below use it.
            ConstData.ReloadInstance(true); // 다운로드 받은 마스터데이터로 재구성.
            EventConstData.ReloadInstance();
            
            UIHelper.InitLocalScript();
                        
            var eventList = new List<Melvator.Types.EventType>() 
            { 
                Melvator.Types.EventType.Harvest, Melvator.Types.EventType.Cowork 
            };
           
            for (int i = 0; i < eventList.Count; ++i)
            {
                User.Instance.SetEventLocalPush(eventList[i]); 
            }
            MarkLoginTime("ConstData.ReloadInstance");
            
            LoginFirstTimeExperienceTimeline("BannerDownloadStart");
            yield return StartCoroutine(DownloadCacheFiles(firstSyncResponse.CacheFiles));
            MarkLoginTime("DownloadCacheFiles");

            LoginFirstTimeExperienceTimeline("AssetDownloadStart");
            // The per-file progress callback is attached only when the total is at least 512
            // kilobytes; smaller downloads leave the bar still.
            EventDelegate downloadProgressDelegate = (Assets.TotalSizeNeedDownload >= 512) ? new EventDelegate(ShowAssetDownloadProgress) : null;
            yield return StartCoroutine(Assets.DownloadNonLazy(downloadProgressDelegate, new EventDelegate(ShowRestartMessage)));
            MarkLoginTime("Assets.DownloadNonLazy");

            ProgressStr = L.Get("Loading.Asset.Ready", true);
            isProgressbarPaused = false;
            // A restart request reloads the scene up to two times: RestartCount goes 0 to 1, then
            // 1 to 2, and on the third pass loading continues and the count returns to 0.
            if (Assets.NeedRestart == true && Assets.RestartCount < 2)
            {
                Assets.NeedRestart = false;
                Assets.RestartCount += 1;
                AssetLoader.Instance.UnloadAllSync(true);
                // Loading scene 0 runs Start again from the beginning, and yield break ends this
                // run.
                SceneManager.LoadScene(0);
                yield break;
            }
            Assets.RestartCount = 0;
            UIHelper.Init();
            ColorObject.LoadShaders();
            CreateDecoAtlas(firstSyncResponse.DecoIds);
            MarkLoginTime("CreateDecoAtlas");
            
            // First polling loads the server state into User before preload and farm setup. The
            // callback returns true to accept the response.
            FirstPollingAction action = new FirstPollingAction(User.Instance.Context);
            var helper = new Melvator.Action.ActionHelper<ResponseFirstPolling>(action, false, false);
            yield return helper.StartCoroutine(new System.Func<ResponseFirstPolling, bool>((ResponseFirstPolling response) =>
            {
                User.Instance.UpdateServerResponse(response);
                MarkLoginTime("FirstPolling - UpdateServerResponse");
                return true;
            }), null, false);

            ProgressStr = L.Get("Loading.Objects", true);
            yield return StartCoroutine(Preload.Load(User.Instance.Context));
            MarkLoginTime("Preload.Load");

            LoadFarmObjects();
            LoginFirstTimeExperienceTimeline("AssetDownloadStartFinished");
            
            // Waits for the farm to finish loading, then pauses the animation and fills the bar to
            // show completion.
            yield return StartCoroutine(WaitingForFarmLoaded());
            isProgressbarPaused = true;
            progress.value = 1.0f;

            yield return StartCoroutine(PlayLeaveTitleAnimation());
            MarkLoginTime("PlayLeaveTitleAnimation Done");
            SoundManager.Instance.InitSoundPoolList();
            // End destroys this object. The coroutine still runs to its end because the remaining
            // steps need no further yields.
            End();

            LoginFirstTimeExperienceTimeline("GameStart");

            if (Melvator.Farm.Farm.Instance != null)  
                Melvator.Farm.Farm.Instance.Load();
            if (FarmUI.Instance.userState != null)  
                FarmUI.Instance.userState.SettingUserStateUIPos();

            LoginFirstTimeExperienceTimeline("FarmLoadingFinished"); 
        }

        /// <summary>
        /// Sends the login request and then the first-sync request, stopping with a popup after the
        /// first failure. On success it sets the timer, session id and user id that first sync
        /// depends on.
        /// </summary>
        IEnumerator DoLoginReady(SocialType socialType, string uid)
        {
            ProgressStr = L.Get("Loading.Login", true);

            IsUidInit = true;
            SocialInfo social = new SocialInfo()
            {
                SocialType = socialType,
                Uid = uid
            };

            // login시 type 없으면 기본값 : 0
            int loginType = int.Parse(ObscuredPrefs.GetString("LoginType", "0"));
            var loader = GetLoginActionLoader(social, loginType);
            yield return StartCoroutine(loader.Load());
            // Dequeue is called after each request here.
            NetworkBehaviour.Instance.Dequeue();

            var response = loader.response;
            if (response == null || response.IsError())
            {
                ProgressStr = L.Get("Loading.Login.Failed", true);

                ResultType resultType = ResultType.Invalid;
                if (response != null)
                {
                    resultType = response.Result;

                    // A blocked user's stored social id is cleared, and the popup offers only
                    // Quit.
                    if (resultType == ResultType.BlockedUser)
                    {
                        this.remainBlockedTime = response.RemainBlockedTime;
                        SocialPlugin.ClearSocialUid(SocialPlugin.GetSocialTypeFromPrefs());
                        ShowMessage(ResultType.BlockedUser);
                        yield break;
                    }
                    else if (resultType == ResultType.UnderMaintenance && this.serverInfo != null && this.serverInfo.Maintenance)
                    {
                        // 서버 메모리에 저장되어있는 메시지는 한글뿐.
                        string message = this.serverInfo.MaintenanceMessage;
                        string localized;
                        // Uses the maintenance message for the current locale when one exists;
                        // otherwise it keeps the default message.
                        if (this.serverInfo.MaintenanceMessageLocalization != null
                            && this.serverInfo.MaintenanceMessageLocalization.TryGetValue(GameSettings.Locale, out localized)) {
                            message = localized;
                        }
                        ShowMessage(ResultType.UnderMaintenance, message);
                        yield break;
                    }
                }

                // Null responses and other errors end in the default popup branch, which shows the
                // error code and a Restart button.
                ShowMessage(resultType);
                yield break;
            }

            // The timer, session id and user id must be set before the first-sync request below is
            // sent.
            Timer.Init(response.ServerTime);
            NetworkBehaviour.Instance.SessionId = response.SessionId;
            Farm.User.Instance.UserId = response.UserId;
            if (response.UserId != null)
            {
                Common.Login(response.UserId);
            }

            var syncLoader = GetFirstSyncLoader(social);
            yield return StartCoroutine(syncLoader.Load());
            NetworkBehaviour.Instance.Dequeue();

            this.firstSyncResponse = syncLoader.response;
            
            // A failure shows its popup here, so DoLogin only checks the field and returns.
            if (this.firstSyncResponse == null || this.firstSyncResponse.IsError())
            {
                ProgressStr = L.Get("Loading.Login.Failed", true);

                ResultType resultType = ResultType.Invalid;
                if(this.firstSyncResponse != null)
                {
                    resultType = this.firstSyncResponse.Result;
                }

                ShowMessage(resultType);
                yield break;
            }
        }

        /// <summary>
        /// Only builds the loader; DoLoginReady starts it. loginType is passed in but not used when
        /// the action is built.
        /// </summary>
        URLLoader<ResponseLogin> GetLoginActionLoader(SocialInfo social, int loginType)
        {
            var appVersion = Version.ToAppVersion();
            LoginAction loginAction = new LoginAction(null, social, appVersion);
            var loader = new URLLoader<ResponseLogin>(loginAction);
            return loader;
        }

        /// <summary>
        /// Facebook users send a public profile picture URL built from their uid, and other social
        /// types send an empty string, along with the push token and app version.
        /// </summary>
        URLLoader<ResponseFirstSync> GetFirstSyncLoader(SocialInfo social)
        {
            string userTexture = (social.SocialType == SocialType.FACEBOOK) ? string.Format("http://graph.facebook.com/{0}/picture?type=large", social.Uid) : string.Empty;

            var appVersion = Version.ToAppVersion();
            FirstSyncAction firstSyncAction = new FirstSyncAction(null, userTexture, RemotePushNotification.Instance.GetToken(), appVersion);
            var loader = new URLLoader<ResponseFirstSync>(firstSyncAction);
            return loader;
        }

        /// <summary>
        /// Downloads each cache file in turn. Successes add to the shared download counters and
        /// refresh the progress display, and failures log the file and show the network popup. The
        /// method then waits in 0.1 second steps until DownloadedCount reaches NonCachedByUrlCount.
        /// </summary>
        IEnumerator DownloadCacheFiles(List<FileCacheInfo> cacheFiles)
        {
            // A null or empty list returns at once without resetting the retry count.
            if(cacheFiles == null || cacheFiles.Count <= 0) {
                yield break;
            }

            StaticObjects.Instance.CacheHelperRetryCount = 0;
            foreach(var file in cacheFiles)
            {
                ShowAssetDownloadProgress();
                var fileForLambdaCapture = file;
                yield return StartCoroutine(CacheHelper.LoadTextureAtStart
                    (
                        this,
                        file,
                        (int fileSize) => {
						    Assets.DownloadedCount++;
                            Assets.DownloadedSizeUrl += fileSize;
                            ShowAssetDownloadProgress();
                        },
                        (bool value) => {
							Melvator.Log.Logger.Instance.LogErrorFormat("Title", "DownloadCacheFiles {0} {1} {2}", value, fileForLambdaCapture.Name, fileForLambdaCapture.Url);
						    ShowRestartMessage();
                        }
                    ));
            }
            while(Assets.DownloadedCount < Assets.NonCachedByUrlCount) {
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Polls each frame until the farm reports it is loaded, then shows the island.
        /// </summary>
        IEnumerator WaitingForFarmLoaded()
        {
            while (!Melvator.Farm.Farm.Instance.IsFarmLoaded)
                yield return null;
            Melvator.Farm.Farm.Instance.Island.SetActive(true);
        }

        /// <summary>
        /// Plays the transition sound, opens and closes the cloud transition, and gives it half a
        /// second before the title is destroyed.
        /// </summary>
        IEnumerator PlayLeaveTitleAnimation()
        {
            SoundManager.Instance.PlaySound("se001_btlin.ogg", SoundType.E_BGM_TYPE, null, 1.0f, false, false);
            VisitClouds.Create();
            VisitClouds.Close();
            yield return new WaitForSeconds(0.5f);
        }

        string GetAssetServerUrl(ResponseFirstSync responseLogin)
        {
            if(firstSyncResponse.AssetsServerURL != null)
                return firstSyncResponse.AssetsServerURL;
            return string.Format("{0}/Assets", Define.GameServerURL);
        }

        /// <summary>
        /// The first launch stores the current timestamp. If the stored text does not parse, the
        /// current time is used instead and is not saved.
        /// </summary>
        private long GetInstalledAt()
        {
            string installedAtString = PlayerPrefs.GetString("InstalledAt", "");
            if (string.IsNullOrEmpty(installedAtString))
            {
                installedAtString = Timer.GetTimestamp().ToString();
                PlayerPrefs.SetString("InstalledAt", installedAtString);
                PlayerPrefs.Save();
            }
            if (!long.TryParse(installedAtString, out installedAt))
            {
                installedAt = Timer.GetTimestamp();
            }
            return installedAt;
        }
        /// <summary>
        /// Every three seconds it shows a random tip, or the basic tip when the list is empty.
        /// Random.Range with ints excludes the upper bound, so the index is always valid.
        /// </summary>
        private IEnumerator TipTextChange()
        {
            while (true)
            {
                if (labelTip == null)
                {
                    yield break;
                }
                if (L._TipScriptList == null || L._TipScriptList.Count <= 0)
                {
                    labelTip.text = L.Get("Tip.Basic", true);
                }
                else
                {
                    int MenuIndex = UnityEngine.Random.Range(0, L._TipScriptList.Count);
                    labelTip.text = L._TipScriptList[MenuIndex];
                }

                yield return new WaitForSeconds(3.0f);
            }
        }

        /// <summary>
        /// When every needed file is downloaded the text switches to ready. Otherwise the bar shows
        /// bytes done over total, capped at 1. For example, 300 of 1200 sets the bar to 0.25, and
        /// the label shows the file count such as "(3/12)".
        /// </summary>
        public void ShowAssetDownloadProgress()
        {
            if (Assets.DownloadedCount >= Assets.NeedDownloadCount)
            {
                ProgressStr = L.Get("Loading.Asset.Ready", true);
            }
            else
            {
                float DownloadedBytes = (Assets.DownloadedSizeQlt + Assets.DownloadedSizeUrl + Assets.DownloadedSizeAsset);
                if (DownloadedBytes >= Assets.TotalSizeNeedDownload)
                {
                    DownloadedBytes = Assets.TotalSizeNeedDownload;
                }
                ProgressStr = string.Format("{0} ({1}/{2})", L.Get("Loading.Asset.Downloading", true), Assets.DownloadedCount, Assets.NeedDownloadCount);
                float percent = (DownloadedBytes / Assets.TotalSizeNeedDownload);
                progress.value = percent;
            }
        }
        /// <summary>
        /// Farm initialisation receives this title so it can report progress back to it.
        /// </summary>
        private void LoadFarmObjects()
        {
            ProgressStr = L.Get("Loading.Farm.1", true);

            Melvator.Farm.Farm.Instance.Initialize(this);
        }
        /// <summary>
        /// Wrapped in a coroutine so DoLogin can start it without waiting.
        /// </summary>
        IEnumerator UnloadUnused()
        {
            Assets.UnloadUnusedResources();
            yield return null;
        }

        /// <summary>
        /// Unloads every loaded asset, reloads scene 0 so Start runs again, and clears the network
        /// session id.
        /// </summary>
        void LoadingSceneReload()
        {
            AssetLoader.Instance.UnloadAllSync(true);
            SceneManager.LoadScene(0);
            NetworkBehaviour.Instance.SessionId = null;
        }
		
        /// <summary>
        /// Reuses the NetworkException popup, whose default branch offers Restart, which reloads
        /// the scene.
        /// </summary>
        private void ShowRestartMessage()
        {
            ShowMessage(ResultType.NetworkException);
        }

        /// <summary>
        /// Builds one atlas from the available deco icons. Ids with no loaded texture are skipped,
        /// and the atlas object is hidden after UIHelper receives it.
        /// </summary>
        void CreateDecoAtlas(List<string> decoIds)
        {
            var textures = new List<Texture>();
            foreach (var decoId in decoIds)
            {
                string path = $"deco_icon/Facility.{decoId}.png";
                Texture2D tex = Assets.Load<Texture>(path) as Texture2D;
                if (tex != null)
                {
                    textures.Add(tex);
                }
            }

            UIAtlas atlas = DynamicAtlasMaker.CreateDecoAtlas(textures);
            UIHelper.InitDeco(atlas);
            atlas.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the store page from server info and then quits the app.
        /// </summary>
        public void DoUpdate()
        {
            Application.OpenURL(serverInfo.UpdateUrl);
            Application.Quit();
        }

        /// <summary>
        /// For global-SDK builds, the help URL is used as a format string filled with the support
        /// locale.
        /// </summary>
        public void ShowUpdateDescription()
        {
            string url = SystemOption.UpdateHelpPageUrl;
            if (Melvator.Struct.SDKTypeUtil.GetSdkType() == Melvator.Struct.SDKType.GLOBAL) {
                url = string.Format(url, GameSettings.GetZendeskLocale());
            }
            
            Application.OpenURL(url);
        }

        /// <summary>
        /// Returns at once; the popup appears later from ShowMessageAsync.
        /// </summary>
        public void ShowMessage(ResultType type, string overridenString = null)
        {
            StartCoroutine(ShowMessageAsync(type, overridenString));
        }

        /// <summary>
        /// Waits until the title is shown, then another 0.3 seconds. It looks up the title text
        /// under "ResultType.&lt;name&gt;". An override string is first tried as a localisation key
        /// and used as plain text if no entry is found.
        /// </summary>
        private IEnumerator ShowMessageAsync(ResultType type, string overridenString = null)
        {
            while (!isTitleBgShown)
                yield return null;
            
            yield return new WaitForSeconds(0.3f);

            string title = L.Get(string.Format("ResultType.{0}", type.ToString()), true);
            string text = null;
            if (overridenString == null) {
                var textCode = string.Format("ResultType.{0}.Text", type.ToString());
                if(type == ResultType.UpdateMandatory) {
                    // The mandatory-update text includes the required version from serverInfo,
                    // which is always set when this type is shown.
                    text = L.Format(textCode, serverInfo.StringVersion());
                } else {
                    text = L.Get(textCode, true);
                }
            } else if (!L.TryGet(overridenString, out text, true)) {
                text = overridenString;
            }
            
            PrefabPopup.SetActive(true);
            MainPopupUI popup = PrefabPopup.GetComponent<MainPopupUI>();

            // Each result type chooses its buttons and callbacks. Mandatory update and maintenance
            // also set isLoginBlocked so login cannot start.
            switch (type)
            {
                case ResultType.UpdateMandatory:
                    {
                        isLoginBlocked = true;
                        popup.Init(title, text, true, true, L.Get("Btn.App.Update", true), L.Get("Btn.App.Update.Desc", true), true);
                        popup.SetCallback(new EventDelegate(DoUpdate), new EventDelegate(ShowUpdateDescription));
                    }
                    break;
                case ResultType.UpdateRecommend:
                    {
                        popup.Init(title, text, true, true, L.Get("Btn.App.Update", true), L.Get("Btn.App.Update.Desc", true), true);
                        popup.SetCallback(new EventDelegate(DoUpdate), new EventDelegate(ShowUpdateDescription));
                    }
                    break;
                case ResultType.UnderMaintenance:
                    {
                        isLoginBlocked = true;
                        popup.Init(title, text, true, false, L.Get("Btn.Quit", true), string.Empty);
                        popup.SetCallback(new EventDelegate(OnQuit), null);
                    }
                    break;
                case ResultType.NetworkDisabled:
                    {
                        popup.Init(title, text, true, false, L.Get("Btn.Ok", true), string.Empty);
                        // OK reruns the system option download, which shows this popup again if
                        // the network is still down.
                        popup.SetCallback(new EventDelegate(SystemOptionUpdate), null);
                    }
                    break;
                case ResultType.DownloadData:
                    {
                        popup.Init(title, text, true, false, L.Get("Btn.Ok", true), string.Empty);
                        // OK continues the paused login from its second half.
                        popup.SetCallback(new EventDelegate(ContinueDoLogin), null);
                    }
                    break;
                case ResultType.DiskFull:
                    {
                        popup.Init(title, text, true, false, L.Get("Btn.Quit", true), string.Empty);
                        popup.SetCallback(new EventDelegate(OnQuit), null);
                    }
                    break;
                case ResultType.BlockedUser:
                    {
                        if(this.remainBlockedTime != 0) {
                            text = L.Format("ResultType.BlockedUser.Text", Timer.ToString(this.remainBlockedTime));
                        } else {
                            text = string.Empty;
                        }
                        popup.Init(title, text, true, false, L.Get("Btn.Quit", true), string.Empty);
                        popup.SetCallback(new EventDelegate(OnQuit), null);
                    }
                    break;
                default:
                    {
                        // Adds the negated enum value as an error code; a type with value 12 shows
                        // "(Error : -12)". Restart reloads the scene.
                        text = string.Format("{0}\n(Error : {1})", text, -(int)type);
                        popup.Init(title, text, true, false, L.Get("Btn.Restart", true), string.Empty);
                        popup.SetCallback(new EventDelegate(LoadingSceneReload), null);
                    }
                    break;
            }
        }
        /// <summary>
        /// The first call after entering the title sends only the tag. Later calls also send the
        /// time since the previous call, for example 5 when timestamps 100 and then 105 are read.
        /// </summary>
        private void LoginFirstTimeExperienceTimeline(string nameTag)
        {
            long currentTime = Timer.GetTimestamp();
            if (lastProcessTime == 0) // 타이틀 스크린 진입 후 최초 호출
            {
                IgaworksUnity.IgaworksUnityWrapper.Adbrix.firstTimeExperience(nameTag);    
            }
            else                        // 타이틀 스크린 진입 후 이후 호출
            {
                long deltaTime = currentTime - lastProcessTime;
                IgaworksUnity.IgaworksUnityWrapper.Adbrix.firstTimeExperience(nameTag, deltaTime.ToString());
            }
            lastProcessTime = currentTime;
        }

        /// <summary>
        /// Adds 0.05 every 0.05 seconds and wraps back to zero at 1, so one sweep takes about
        /// twenty steps, or one second. It stops once the progress component is destroyed.
        /// </summary>
        private IEnumerator ChangeProgressbar()
        {
            progress.value = 0.0f;
            while (progress != null)
            {
                if (!isProgressbarPaused)
                {
                    if (progress.value >= 1.0f)
                        progress.value = 0.0f;
                    progress.value += 0.05f;
                }

                yield return new WaitForSeconds(0.05f);
            }
        }
        /// <summary>
        /// Logs the milliseconds elapsed since LoginTimeStart under the given step name.
        /// </summary>
        private void MarkLoginTime(string name)
        {
            double elapsed = (System.DateTime.Now - LoginTimeStart).TotalMilliseconds;
            Melvator.Log.Logger.Instance.LogFormat("Login", "{0}: {1}ms", name, elapsed);
        }
    }
}
