/*
 * Holds one shared player state object, built on UserSchema, for the player's own farm and for the
 * farm being visited. OnLogin fills it from the first sync response. UpdateSchema copies the
 * schema onto it, and OnFullSync then patches facility models. UpdateServerResponse merges later
 * polling data through the Receive and Update helpers and ends with CheckNpcInfo. VisitingUserId
 * alone decides whether CurrentFarmUser is the player or the visited user. ClearData, Logout and
 * DeactivateAccount tear the state down at increasing depth, and several PlayerPrefs keys are
 * prefixed with UserId so that each account keeps its own flags and counters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Util;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Action;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Data;
using Melvator.UI.Screen;
using Melvator.Tutorial;
using Melvator.Context;
using Melvator.Helper.SDKHelper;
using Melvator.UnityUtils;

namespace Melvator.Farm {
    //===========================================
    // 農場ユーザー
    //===========================================
    public class User : UserSchema
    {
        /// <summary>
        /// Created lazily on first access, with no locking. ClearData empties fields but keeps this
        /// same object, so the instance lives for the whole process.
        /// </summary>
        private static User _instance;
        public static User Instance {
            get {
                if( _instance == null ){
                    _instance = new User();
                }
                return _instance;
            }
        }

        //===========================================
        // プロパティ
        //===========================================
        // ログイン判定
        public bool Login { get; set; }
        // 訪問中ユーザID
        public string VisitingUserId { get; set; }
        // 訪問中ユーザ
        public UserSchema VisitingUser { get; set; }
        // 受け取り済みのハッピーベル
        public List<HappySecondsInfo> VisitingUserReceivedHappySeconds { get; set; }
        // 訪問先のショップ情報
        public Dictionary<int, UserShopModel> VisitingUserShop { get; set; }
        // 受け取り済みのヘルプリクエスト
        public List<UserHelpRequestInfo> VisitingUserReceivedHelpRequest { get; set; }
        // 広告制御用最終取得時間
        public long AdvertisementUpdatedTime { get; set; }
        // 広告個数
        public List<AdvertiseInfo> Advertisements { get; set; }

        // ユーザショップ情報
        public Dictionary<int, UserShopModel> UserShop { get; set; }

        /// <summary>
        /// Visiting depends only on a non-empty VisitingUserId. VisitingUser is not checked, so a
        /// visit counts as soon as the id is set.
        /// </summary>
        public bool IsVisiting { get { return !string.IsNullOrEmpty(VisitingUserId); } }

        public bool IsVisitingNpc {
            get {
                if( !IsVisiting ){
                    return false;
                }
                // A visited farm belongs to a non-player neighbour when its id is a key in the
                // FarmNpc table.
                return ConstData.Instance.FarmNpc.ContainsKey( VisitingUserId );
            }
        }

        /// <summary>
        /// Unlike IsVisiting, this reads VisitingUser and compares its id with the configured fake
        /// user id, so VisitingUserId plays no part here.
        /// </summary>
        public bool IsFakeUser { get { return VisitingUser != null && VisitingUser.UserId == StaticObjects.Instance.FakeUserId; } }

        //===========================================
        /// <summary>[READONLY] コンテキスト</summary>
        //===========================================
        public BaseSessionContext Context {
            // Each read builds a new context wrapping this object, so callers never share one
            // context instance.
            get {
                BaseSessionContext context = new BaseSessionContext( this );
                return context;
            }
        }

        /// <summary>
        /// Returns the singleton when no visit is set and VisitingUser otherwise. That can be null
        /// if VisitingUserId was set before VisitingUser was loaded.
        /// </summary>
        public UserSchema CurrentFarmUser {
            get {
                if( string.IsNullOrEmpty( VisitingUserId ) ){
                    return Instance;
                }
                return VisitingUser;
            }
        }

        //===========================================
        /// <summary>[READONLY] ユーザーの情報</summary>
        //===========================================
        public Dictionary<string, UserPartInfo> UserInfo { get; set; }

        public Dictionary<string, UserPartInfo> VisitingUserInfo { get; set; }

        //===========================================
        /// <summary>[READONLY] ボードクエストで選択されたID</summary>
        //===========================================
        public string BoardQuestSelectedId { get; set; }

        public EventInfo HarvestInfo { get; set; }

        public HarvestInfo HarvestLastInfo { get; set; }

        public EventInfo EventCoworkInfo { get; set; }

        public int EventCoworkTotalEPPercent { get; set; }

        public CoworkInfo EventCoworkLastInfo { get; set; }

        public int NetworkActionFailCount { get; set; }

        public bool RefreshedDaily { get; set; }

        public bool IsRecommendDailyItemGet { get; set; }

        public string SearchCode { get; set; }

        public List<string> Follows { get; set; }

        public List<string> Followers { get; set; }

        public Dictionary<string, SocialScore> SocialScores { get; set; }

        public Dictionary<long, GiftInfo> GiftBoxList { get; set; }

        public Dictionary<long, HappySecondsInfo> HappySeconds {get;set;}
        public Dictionary<long, HappySecondsInfo> ReceivedHappySeconds { get; set; }

        // ヘルプリクエスト受けたかどうか
        public List<UserHelpRequestInfo> ReceivedHelpRequests { get; set; }

        // 協力したかどうか
        public Dictionary<string, bool> FriendNeedHelpRequest { get; set; }

        // 自分のいる農場へ訪問した最新ユーザ情報
        // ※日付でソートされて送られてくるので、先に送られてきた物(=画面に近い物が優先)
        public List<UserPartInfo> FriendHelpList { get; set; }

        // 自分を農場に呼んでいるフレンドの件数
        public int FriendCountByInvitedMe { get; set; }

        // イベントの状態
        public EventStateManager EventState { get; set; }

        //===========================================
        /// <summary>[READONLY] ホワイトデーランダムBOXを受け取ったかどうか</summary>
        //===========================================
        public bool IsGetWhiteDayRandomBox { get; set; }

        public List<SeveralRankResultInfo> SeveralRankResultInfoList { get; set; }
        public bool SeveralRankHasNewSticker { get; set; }

        /// <summary>
        /// Both flags compare the player's level with a threshold read from settings, where 15 and
        /// 14 are the values passed as default arguments.
        /// </summary>
        public bool IsDisplayDpUnlocked { get { return (int)Instance.Info.Level >= SettingData.GetSettingValueAsInteger( "DisplayDPUnlockLevel", 15 ); } }
        public bool IsDisplayMelvatorPointUnlocked { get { return Instance.Info != null && (int)Instance.Info.Level >= SettingData.GetSettingValueAsInteger( "DisplayMelvatorPointUnlockLevel", 14 ); } }

        //===========================================
        /// <summary>
        /// [内部用] ログイン状態にする
        /// </summary>
        /// <param name="res">レスポンス情報</param>
        //===========================================
        public void OnLogin( ResponseFirstSync res )
        {
            // Login is raised first, and each later step fills state from the response in order.
            Login = true;

            SystemOption.Update( res.systemOptionUpdate, SystemOption.UpdateFromServer.From.LOGIN_SERVER );
            // UpdateSchema copies the response schema and runs OnFullSync, so Info and Facility
            // are set before any step below reads them.
            UpdateSchema( res.UserSchema );

            // Clearing the advertisement list and its timestamp makes the next advertisement fetch
            // start from nothing after each login.
            Advertisements = null;
            AdvertisementUpdatedTime = 0;

            BoardQuestSelectedId = string.Empty;

            SearchCode = res.SearchCode;

            RefreshedDaily = res.RefreshedDaily;
            IsRecommendDailyItemGet = res.IsRecommendDailyItemGet;

            GiftBoxList = res.GiftBox;

            // -1 is set here instead of 0, a value no real friend count can take.
            FriendCountByInvitedMe = -1;

            SeveralRankHasNewSticker = res.SeveralRankHasNewSticker;

            // Must come after UpdateSchema, because it reads Info.ProfileUrl from the freshly
            // copied schema.
            CheckSDKProfile();

            HarvestInfo = res.HarvestInfo;
            HarvestLastInfo = res.HarvestLastInfo;

            EventCoworkInfo = res.EventCoworkInfo;
            EventCoworkLastInfo = res.EventCoworkLastInfo;

            // Event infos are assigned just above because SetEventFirstState reads HarvestInfo and
            // EventCoworkInfo. Those calls run against a fresh EventStateManager.
            EventState = new EventStateManager();

            List<EventType> events = new List<EventType>() {
                EventType.Harvest, EventType.Cowork,
            };
            for( int i = 0;i < events.Count;i++ )
            {
                var eventType = events[i];
                SetEventFirstState( eventType );
            }

            // 期限切れのキャッシュを削除
            CacheHelper.ClearExpired();

            // Starts as an empty map so that UpdateServerResponse can merge friend scores into it
            // by key.
            SocialScores = new Dictionary<string, SocialScore>();

            NetworkActionFailCount = 0;
        }

        /// <summary>
        /// [内部用] SDKのプロフィール画像をサーバに保存
        /// </summary>
        private void CheckSDKProfile()
        {
            // Asks the SDK only when no profile URL is known. The callback runs later and only
            // writes a non-empty URL into Info, and SDK errors are ignored.
            if( string.IsNullOrEmpty( Info.ProfileUrl ) )
            {
                SDKHelper sdk = SDKFactory.GetSDK();
                sdk.GetMyInfo( ( snsInfo ) =>
                {
                    if( !string.IsNullOrEmpty( snsInfo.ProfileUrl ) )
                    {
                        Info.ProfileUrl = snsInfo.ProfileUrl;
                    }
                }, ( error ) =>
                {
                } );
            }
        }

        #region イベントの状態管理場所
        // イベントの状態管理場所
        public void SetEventFirstState( EventType type )
        {
            EventInfo eventInfo = null;
            switch( type ) {
                case EventType.Harvest:
                    eventInfo = HarvestInfo;
                break;
                
                case EventType.Cowork:
                    eventInfo = EventCoworkInfo;
                break;
            }
            // Event types other than Harvest and Cowork, or an event with no info yet, leave the
            // flag untouched.
            if( eventInfo == null ){ return; }            
            // For example, user "abc" with Harvest number 3 in state Open gives the key
            // "abc:Harvest.IsStateFirst:3:Open". The first read finds 0 and sets IsStateFirst
            // true, then 1 is written, so later calls on this device return false until the number
            // or state changes.
            string key = string.Format("{0}:{1}.IsStateFirst:{2}:{3}", Instance.UserId, type.ToString(), eventInfo.Number, eventInfo.State );            
            eventInfo.IsStateFirst = PlayerPrefs.GetInt( key, 0 ) == 0;
            PlayerPrefs.SetInt( key, 1 );
            PlayerPrefs.Save();
        }

        public void SetEventLocalPush( EventType type )
        {
            // Nothing is scheduled unless event notices are switched on in the game settings.
            if( !GameSettings.IsNoticeEvent ){ return; }

            string eventStartDate = string.Empty;
            string eventEndDate = string.Empty;
            switch( type ){
                case EventType.Harvest:
                    // Skips a closed event, and also skips one whose number differs from the
                    // player's current harvest record, so reminders are set only for the event the
                    // player is taking part in.
                    if( HarvestInfo == null || HarvestInfo.State == Melvator.Struct.EventState.None || Instance.CurrentHarvest == null || Instance.CurrentHarvest.EventNumber != HarvestInfo.Number ){ 
                        return;
                    }
                    HarvestSettingData harvest = null;
                    // Start and end dates come from the settings table keyed by event number, and
                    // a missing row means no reminder.
                    if( !EventConstData.Instance.HarvestSetting.TryGetValue( HarvestInfo.Number, out harvest ) ){
                        return;
                    }
                    eventStartDate = harvest.StartDate;
                    eventEndDate = harvest.EndDate;
                break;

                case EventType.Cowork:
                    if( EventCoworkInfo == null || EventCoworkInfo.State == Melvator.Struct.EventState.None || Instance.CurrentCowork == null || Instance.CurrentCowork.EventNumber != EventCoworkInfo.Number ){ 
                        return;
                    }                
                    CoworkSettingData cowork = null;
                    if( !EventConstData.Instance.CoworkSetting.TryGetValue( EventCoworkInfo.Number, out cowork ) ){
                        return;
                    }
                    eventStartDate = cowork.StartDate;
                    eventEndDate = cowork.EndDate;
                break;
            }

            // The delays below are in seconds, since the end reminder subtracts 2 * 3600 from a
            // parsed date.
            long now = Timer.GetTimestamp();

            string eventTitleKeyStart = string.Format("Push.Title.{0}.Start", type.ToString() );
            string eventMessageKeyStart = string.Format("Push.Text.{0}.Start", type.ToString() );
            string eventTitleKeyEnd = string.Format("Push.Title.{0}.End", type.ToString() );
            string eventMessageKeyEnd = string.Format("Push.Text.{0}.End", type.ToString() );

            // イベント開始
            long eventStartTime = Timer.ParseQltDateString( eventStartDate );
            long eventStartTimerSecond = eventStartTime - now;
            // Only a start still in the future is scheduled. Cancelling the same id first keeps a
            // single pending start reminder. Harvest and Cowork share this id, so scheduling one
            // replaces the other's.
            if( eventStartTimerSecond > 0 ){
                LocalPushNotification.Cancel( Define.PushEventStartId ); 
                LocalPushNotification.Reserve( Define.PushEventStartId, L.Get( eventTitleKeyStart, true ), L.Get( eventMessageKeyStart, true ), (int)eventStartTimerSecond );
            }

            // イベント終了-2時間              終了時刻-(2*3600)-現在時刻=利く時間
            long eventEndTime = Timer.ParseQltDateString( eventEndDate ) - (2 * 3600);
            // For example, an end at now + 10800 gives eventEndTime = now + 3600, so the reminder
            // fires in 3600 seconds. With under two hours left, nothing is scheduled.
            eventStartTimerSecond = eventEndTime - now;
            if( eventStartTimerSecond > 0 ){
                LocalPushNotification.Cancel( Define.PushEventEndId ); 
                LocalPushNotification.Reserve( Define.PushEventEndId, L.Get( eventTitleKeyEnd, true ), L.Get( eventMessageKeyEnd, true ), (int)eventStartTimerSecond );
            }

        }

        #endregion

        //===========================================
        /// <summary>
        /// [内部用] NPC情報をアップデート
        /// </summary>
        //===========================================
        public void CheckNpcInfo()
        {
            long now = Timer.GetTimestamp();
            int deltaStamp = 0;

            // Creates the map so the loop can run before any polling data has arrived.
            if( UserInfo == null ){
                UserInfo = new Dictionary<string, UserPartInfo>();
            }
            JsonStore<FarmNpcData> farmNpc = ConstData.Instance.FarmNpc;
            foreach( KeyValuePair<string, FarmNpcData> kvp in farmNpc )
            {
                // Only neighbours already present in UserInfo from server data are refreshed.
                // Missing ones are logged and skipped, and they do not advance deltaStamp.
                if( !UserInfo.ContainsKey( kvp.Key ) ){
                    Debug.LogWarningFormat( "UserInfo key {0} == null", kvp.Key );
                    continue;
                }
                UserPartInfo npc = UserInfo[ kvp.Key ];
                FarmNpcData data = farmNpc[ npc.UserId ];
                npc.Level = data.Level;
                // Name and comment are localized from keys built from the neighbour's id, for
                // example "<id>.Name", and the rest comes from the FarmNpc table.
                npc.Name = L.Get( string.Format( "{0}.Name", npc.UserId ), true );
                npc.Comment = L.Get( string.Format( "{0}.Comment", npc.UserId ), true );
                // Login times are staggered by one per neighbour in table order: the first gets
                // now - 10000000, the next now - 9999999, and so on, which keeps each value
                // distinct.
                npc.LastLoginTime = now - 10000000L + deltaStamp;
                deltaStamp++;
                npc.ProfileUrl = data.ProfileUrl;
            }
        }

        //===========================================
        /// <summary>
        /// [内部用] データをクリアする
        /// </summary>
        //===========================================
        public void ClearData()
        {
            // Resets the account-bound state. Fields not listed here, such as GiftBoxList,
            // Advertisements and FriendNeedHelpRequest, keep their values.
            Login = false;
            SocialInfo = null;
            Info = null;
            Area = null;
            Warehouse = null;
            BoardQuest = null;
            Facility = null;

            Achievement = null;

            Follows = null;
            Followers = null;

            UserShop = null;

            VisitingUserId = null;
            VisitingUser = null;

            UserInfo = null;
            VisitingUserInfo = null;

            HarvestInfo = null;
            HarvestLastInfo = null;

            EventCoworkInfo = null;
            EventCoworkLastInfo = null;
            IsGetWhiteDayRandomBox = false;
            SocialScores = null;
            
            HappySeconds = null;
            ReceivedHappySeconds = null;
            ReceivedHelpRequests = null;
            IsGetWhiteDayRandomBox = false;
            
            SeveralRankResultInfoList = null;
        }

        /// <summary>
        /// [内部用] ログアウトのリセット
        /// </summary>
        public void Logout()
        {
            // Farm coroutines are stopped before its objects are removed, so no running routine
            // touches a destroyed object.
            Farm.Instance.StopAllCoroutines();
            Farm.Instance.RemoveObjects();
            
            // Assets are unloaded and static objects cleared before the remaining coroutines and
            // pending actions are stopped.
            AssetLoader.Instance.UnloadAllSync( true );
            StaticObjects.Clear();

            CoroutineManager.Instance.StopAllCoroutines();
            ActionHelper.Clear();
            NetworkBehaviour.Instance.StopAllCoroutines();
            // Suppresses error popups while teardown cancels network work.
            NetworkBehaviour.Instance.IsShowErrorPopup = false;
            
            // Reloads scene 0 to restart the game. This method does not call ClearData, so fields
            // on this object survive the reload.
            UnityEngine.SceneManagement.SceneManager.LoadScene( 0 );   
        }

        //===========================================
        /// <summary>
        /// [内部用] 部分的な値更新
        /// </summary>
        //===========================================
        public void UpdateSchema( UserSchema schema )
        {
            if( schema == null )
            {
                return;
            }

            // Copies every public property that has both a getter and a setter on the schema's
            // runtime type. Null values are copied too, so each such property is overwritten
            // rather than merged.
            System.Reflection.PropertyInfo[] prop = schema.GetType().GetProperties();
            foreach( var p in prop )
            {
                System.Reflection.MethodInfo getter = p.GetGetMethod();
                System.Reflection.MethodInfo setter = p.GetSetMethod();
                if( getter == null || setter == null ){
                    continue;
                }
                setter.Invoke( this, new object[]{ getter.Invoke( schema, null ) } );
            }
            // Runs after every copy, not only after the first, so the facility fixes below see the
            // new data.
            OnFullSync();
        }

        //===========================================
        /// <summary>
        /// [内部用] アカウント凍結
        /// </summary>
        //===========================================
        public void DeactivateAccount()
        {
            // Tutorial prefs are cleared before PlayerPrefs.DeleteAll wipes all plain prefs.
            // ObscuredPrefs, the Anti-Cheat Toolkit store, is wiped separately.
            Melvator.Tutorial.Tutorial.Instance.ClearPrefs();

            PlayerPrefs.DeleteAll();
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();

            // The stored social link is dropped only when no social type is set, and any other
            // link is kept.
            if( GameSettings.SocialInfo.SocialType == SocialType.None )
            {
                GameSettings.SocialInfo = null;
            }
            // Ends with the full Logout teardown and scene reload.
            Logout();            
        }
        /// <summary>
        /// [内部用] フルデータ受けた後に一回だけ実行する処理
        /// </summary>
        //===========================================
        public void OnFullSync()
        {
            if( Facility != null )
            {
                // 古いデータの場合はここで置き換える
                foreach( KeyValuePair<string, FacilityModel> kvp in Facility )
                {
                    // Applies only to the three obstacle types, whose valid PrefabIdx values are 0
                    // and 1.
                    if( kvp.Value.DataId == Define.ObstacleBushId || kvp.Value.DataId == Define.ObstacleTreeId || kvp.Value.DataId == Define.ObstacleMarshId )
                    {
                        // 範囲外の値の時だけ置き換える
                        if( kvp.Value.PrefabIdx < 0 || kvp.Value.PrefabIdx > 1 )
                        {
                            // An out-of-range index is derived from the column: column 5 gives 1
                            // and column 4 gives 0.
                            kvp.Value.PrefabIdx = kvp.Value.Col % 2;
                        }
                    }
                }
            }
            if( IsVisiting == false )
            {
                // Only on the player's own farm after its first load are the live terrain
                // facilities rebound to the freshly copied models. Terrain entries with no
                // matching key keep their old model.
                if( Farm.Instance.IsFirstFarmLoaded && _instance.Facility != null )
                {
                    FacilityModel facility = null;
                    foreach( KeyValuePair<string, Facility> data in Farm.Instance.Terrain.Facilities )
                    {
                        facility = null;
                        if( string.IsNullOrEmpty( data.Key ) ){ continue; }
                        if( _instance.Facility.TryGetValue( data.Key, out facility ) == false){ continue; }
                        if( facility == null ){ continue; }
                        data.Value.Model = facility;
                    }
                }
            }
        }

        /// <summary>
        /// [内部用] 最初のリクエスト以外のレスポンスを処理する(ユーザ情報以外)
        /// (フォロー、フォロ、通知)
        /// </summary>
        //===========================================
        public void UpdateServerResponse(ResponseFirstPolling response)
        {
            //================================
            // フォローリストの更新
            //================================
            if( response.Follows != null )
            {
                if( Follows == null ){ Follows = new List<string>(); }
                // Appends rather than replaces, so ids already in the list are added again.
                Follows.AddRange( response.Follows );
            }

            //================================
            // フォロワーリストの更新
            //================================
            if( response.Followers != null )
            {
                if( Followers == null ){ Followers = new List<string>(); }
                Followers.AddRange( response.Followers );
            }

            //================================
            // フォロワーカウント更新
            //================================
            if( response.FollowerCount != 0 ){
                FollowerCount = response.FollowerCount;
            }

            //================================
            // フォロワーMAXID更新
            //================================
            if( response.FollowerMaxId != 0 ){
                FollowerMaxId = response.FollowerMaxId;
            }

            //================================
            // ユーザ情報の更新
            //================================
            if( response.UserInfo != null ){
                if( UserInfo == null ){ UserInfo = new Dictionary<string, UserPartInfo>(); }
                foreach( KeyValuePair<string, UserPartInfo> kvp in response.UserInfo ){
                    // Entries are merged by user id: a new entry overwrites an old one, and absent
                    // ids are kept.
                    UserInfo[ kvp.Key ] = kvp.Value;
                }
            }

            //================================
            // フレンド応援スコア情報の更新
            //================================
            if( response.SocialScores != null ){
                if( SocialScores == null ){ SocialScores = new Dictionary<string, SocialScore>(); }
                foreach( KeyValuePair<string, SocialScore> kvp in response.SocialScores ){
                    SocialScores[ kvp.Key ] = kvp.Value;
                }
            }

            //================================
            // ギフトリクエストの受け取り
            // ギフト送信による通知数更新
            //================================
            ReceiveGift( response.UpdateGiftBox, response.GiftBoxListMaxId );

            // Assigned with no null or zero check, so every polling response replaces the
            // discount.
            CashDiscount = response.CashDiscount;

            UpdateHelpRequestReceived( response.HelpRequests );

            UpdateHappySecondsReceived( response.HappySecondsReceived );
            UpdateTodayHappySeconds( response.TodayHappySecondsInfos );

            UpdateUserShopIndicator( response.UserShop );

            // Runs last because the merge above may have replaced neighbour entries with server
            // copies, which this refills with local data.
            CheckNpcInfo();
        }

        //===========================================
        /// <summary>
        /// [内部用] サーバーから送られてきたギフトボックスの情報を反映する
        /// </summary>
        //===========================================
        public void ReceiveGift( Dictionary<long, GiftInfo> updateGiftBox, long giftBoxListMaxId )
        {
            if( giftBoxListMaxId > 0 ){
                // Any positive id replaces the stored maximum without comparing it to the old one.
                Instance.GiftBoxListMaxId = giftBoxListMaxId;
            }

            if( updateGiftBox != null && updateGiftBox.Count > 0 )
            {
                if( GiftBoxList == null ) { GiftBoxList = new Dictionary<long, GiftInfo>(); }

                foreach( KeyValuePair<long, GiftInfo> kvp in updateGiftBox )
                {
                    // Gifts are merged by id. An id already present is overwritten.
                    GiftBoxList[ kvp.Key ] = kvp.Value;
                }

                // 新着数のカウントアップ
                string giftNewCountKey = string.Format( "{0}:GiftBoxNewCount", UserId );
                int giftNewCount = PlayerPrefs.GetInt( giftNewCountKey, 0 );
                // The badge grows by the size of the update, even when entries replace known ids.
                // For example, a stored 2 plus 3 updates gives 5, which is shown and saved under
                // the key for that user.
                int nextGiftNewCount = giftNewCount + updateGiftBox.Count;
                FarmUI.Instance.SetMenuNewCount( true, FarmUI.Instance.newGift, FarmUI.Instance.LabelNewGift, nextGiftNewCount );
                PlayerPrefs.SetInt( giftNewCountKey, nextGiftNewCount );
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 農場に設置されているショップのインジケーターの更新処理
        /// </summary>
        /// <param name="userShopList"></param>
        public void UpdateUserShopIndicator( Dictionary<int, UserShopModel> userShopList )
        {
            UIFacility shop = Farm.Instance.RoadsideShop.GetComponent<UIFacility>();

            // The marker is turned off first, so a null list or no match leaves it hidden.
            shop.SetActiveIndicator(false);

            if(userShopList == null)
            {
                return;
            }

            // On the player's own farm the marker means a filled slot has sold. On a visited farm
            // it means a filled slot is still for sale.
            bool isSoldPage = !IsVisiting;

            foreach(var shopModel in userShopList)
            {
                if(shopModel.Value != null &&
                    shopModel.Value.IsEmpty == false &&
                    shopModel.Value.IsSold == isSoldPage)
                {
                    shop.SetActiveIndicator(true);
                    return;
                }
            }

        }

        public void UpdateHappySecondsReceived( List<HappySecondsInfo> updateValue )
        {
            // A null list keeps the stored entries. Otherwise entries are merged by Key, so
            // repeated keys keep the last one.
            if( updateValue == null ){ return; }
            if( ReceivedHappySeconds == null ){ ReceivedHappySeconds = new Dictionary<long, HappySecondsInfo>(); }

            foreach( HappySecondsInfo info in updateValue )
            {
                ReceivedHappySeconds[ info.Key ] = info; 
            }
        }

        public void UpdateTodayHappySeconds( List<HappySecondsInfo> updateValue )
        {
            if( updateValue != null )
            {
                // Same keyed merge as above, applied to today's entries.
                if( HappySeconds == null ){ HappySeconds = new Dictionary<long, HappySecondsInfo>(); }

                foreach( HappySecondsInfo info in updateValue )
                {
                    HappySeconds[ info.Key ] = info; 
                }
            }
        }

        public void UpdateHelpRequestReceived( List<UserHelpRequestInfo> updateValue )
        {
            // A null list keeps the previous requests.
            if( updateValue == null ){ return; }
            // The old list object is emptied in place before it is replaced, so anyone still
            // holding it sees it empty.
            if( ReceivedHelpRequests != null ){ ReceivedHelpRequests.Clear(); }

            // Requests of a feature the player cannot use yet are dropped: NpcQuest ones when the
            // player has no NpcQuest entries, and Adventure ones until the repair is complete.
            bool isHideNpcQuest = (Instance.NpcQuest == null || Instance.NpcQuest.Count <= 0);
            bool isHideAdvRepair = Instance.AdvDockRepiarIsComplete == false;

            if( isHideNpcQuest ){
                updateValue = updateValue.Where( x => x.HelpRequestType != HelpRequestType.NpcQuest ).ToList();
            }
            if( isHideAdvRepair ){
                updateValue = updateValue.Where( x => x.HelpRequestType != HelpRequestType.Adventure ).ToList();
            }
            ReceivedHelpRequests = updateValue;
        }

        // 訪問中フレンドを助けるリクエストできるか
        public void VisitingHelpRequest( List<UserHelpRequestInfo> helpRequests )
        {
            if( FriendNeedHelpRequest == null ){
                FriendNeedHelpRequest = new Dictionary<string, bool>();
            }

            // Each visited friend's flag is stored under VisitingUserId. No requests means the
            // flag is false and the list is null.
            if( helpRequests == null || helpRequests.Count == 0 ){
                VisitingUserReceivedHelpRequest = null;
                FriendNeedHelpRequest[ VisitingUserId ] = false;
                return;
            }

            if( VisitingUserReceivedHelpRequest == null ){ VisitingUserReceivedHelpRequest = new List<UserHelpRequestInfo>(); }
            VisitingUserReceivedHelpRequest.Clear();
            // The requests are copied into the list this object owns, and then the visited user's
            // adventure and quest statuses are updated from them, so VisitingUser must already be
            // loaded.
            VisitingUserReceivedHelpRequest.AddRange( helpRequests );
            UserSchema.UpdateAdvCompleteStatus( VisitingUser.AdvQuest, VisitingUserReceivedHelpRequest );
            UserSchema.UpdateNpcQuestStatus( VisitingUser.NpcQuest, VisitingUserReceivedHelpRequest );

            FriendNeedHelpRequest[ VisitingUserId ] = true;
        }

        public void RefreshHelpState( string friendUserId )
        {
            if( Instance.VisitingUserReceivedHelpRequest == null ){ return; }

            // A friend can be helped when any request has an empty UserId. The result is stored
            // under the given friendUserId, which may differ from VisitingUserId.
            bool possible = false;
            foreach( UserHelpRequestInfo info in Instance.VisitingUserReceivedHelpRequest )
            {
                if( string.IsNullOrEmpty( info.UserId ) )
                {
                    possible = true;
                    break;
                }
            }

            // With no flag map yet, nothing is stored.
            if( Instance.FriendNeedHelpRequest != null ){
                Instance.FriendNeedHelpRequest[ friendUserId ] = possible;
            }
        }
    }
}
