/*
 * Gives each kind of network request a fixed integer code, grouped by game feature. Most features
 * own a block of one hundred: facilities in the 100s, fields in the 200s, the factory in the 300s,
 * and so on. The kinds within a feature take consecutive values inside its block. Every member has
 * an explicit value, so reordering lines leaves the codes unchanged. Editing a number changes the
 * integer that the request casts to.
 */
namespace Melvator.Network {
	public enum RequestType {
		/// <summary>
		/// Invalid is 0, which is also default(RequestType). A field that was never assigned
		/// therefore reads as Invalid.
		/// </summary>
		Invalid = 0,
		Login = 1,
		FirstSync = 2,
		Deactivate = 3,
		UserNameSubmit = 4,
		UserCommentSubmit = 5,
		UserProfileSet = 6,
		UserProfileUpload = 7,
		Buy_Resource = 8,
		Buy_GameMoneyShop = 9,
		Polling = 10,
		Tutorial = 11,
		SetFullLevel = 12,
		DataCheckInfo = 13,
		UserProvideInfo = 14,
		GetTestResource = 15,
		
		/// <summary>
		/// FirstPolling is at 20, so no member uses 16 to 19. Guest keys and social linking start
		/// another run at 30.
		/// </summary>
		FirstPolling = 20,
		
		RequestGuestAccessKey = 30,
		ConnectSocial = 31,
		
		// 시설물
		Facility_Buy = 100,
		Facility_Land = 101,
		Facility_Activate = 102,
		Facility_Upgrade = 103,
		Facility_InstantComplete = 104,
		Facility_Store = 105,
		Facility_UpgradeComplete = 106,
		Facility_LandAll = 107,
		Facility_StoreAll = 108,
		Facility_LandmarkExpUp = 109,
		Facility_BasicRepair = 110,
		Facility_BasicRepairComplete = 111,
		
		// 밭
		Field_Produce = 200,
		Field_Gather = 201,
		Field_InstantComplete = 202,
		Field_ProduceAll = 203,
		Field_GatherAll = 204,
		
		// 공장
		Factory_Produce = 300,
		Factory_Gather = 301,
		Factory_InstantComplete = 302,
		Factory_BuySlot = 303,
		Factory_BuyDisposableSlot = 304,
		Factory_SetTimeReduce = 305,
		
		// 가축
		Livestock_Buy = 400,
		Livestock_Produce = 401,
		Livestock_Gather = 402,
		Livestock_InstantComplete = 403,
		Livestock_Produce_All = 404,
		Livestock_Gather_All = 405,
		
		// 과수
		FruitTree_Buy = 500,
		FruitTree_Gather = 501,
		FruitTree_Revive = 502,
		FruitTree_InstantComplete = 503,
		FruitTree_Destroy = 504,
		FruitTree_Help = 505,
		
		// 장애물
		Obstacle_Destroy = 600,
		
		/// <summary>
		/// Warehouse expansion is the only member in the 700 block.
		/// </summary>
		Warehouse_Expand = 700,
		
		// 업적
		Achievement_Collect = 800,
		
		// 게시판
		Quest_Complete = 801,
		/// <summary>
		/// The quest requests continue the 800 block after Achievement_Collect instead of opening
		/// their own hundred.
		/// </summary>
		Quest_List = 802,
		
		// 영역
		Area_Expand = 900,
		Area_RepairBridge = 901,
		Area_RepairBridgeInstantComplete = 902,
		
		// 용사의 게시판
		BoardQuest_AddSlot = 1000,
		BoardQuest_Complete = 1001,
		BoardQuest_Discard = 1002,
		BoardQuest_Buy = 1003,
        BoardQuest_Reward = 1004,
		
		/// <summary>
		/// FetchFriend is alone in the 1100 block and is separate from the Friend_ requests in the
		/// 2200s.
		/// </summary>
		FetchFriend = 1100,
		
		// 야생 가게
		UserShop_List = 1200,
		UserShop_Buy = 1201,
		UserShop_Sell = 1202,
		UserShop_Gather = 1203,
		UserShop_Extend = 1204,
		UserShop_ShortenTime = 1205,
		UserShop_View = 1206,
		UserShop_FetchBuyingUser = 1207,
		UserShop_Empty = 1208,
		
		// 광고 가게
		Advertisement_Refresh = 1300,
		
		// 가챠
		Gacha_Buy = 1400,
		Gacha_GetCompleteReward = 1401,
		Gacha_BuyMany = 1402,
		
		// 바자
		Bazaar_List = 1500,
		Bazaar_Buy = 1501,
		Bazaar_CatalogBuy = 1502,
		Bazaar_CatalogList = 1503,
		
		// 선물함
		GiftBox_List = 1600,
		GiftBox_Accept = 1601,
		GiftBox_AcceptAll = 1602,
		GiftBox_Send = 1603,
		GiftLetter_Fetch = 1604,
		GiftLetter_Accept = 1605,
		
		// 우체통
		PrivateBoard_Fetch = 1700,
		PrivateBoard_Write = 1701,
		PrivateBoard_Remove = 1702,
		PrivateBoard_Update = 1703,
		
		// 요정상점
		FairyShop_List = 1850,
		FairyShop_Buy = 1851,
		
		// 교역
		Trade_Start = 1900,
		Trade_List = 1901,
		Trade_Offer = 1902,
		Trade_Accept = 1903,
		Trade_Finish = 1904,
		Trade_Refresh = 1905,
        Trade_Reject = 1906,
        Trade_AcceptCancel = 1907,
        Trade_AddMessage = 1908,
        Trade_Fetch = 1909,
		
		// 미니보틀
		MiniBottle_Action = 2000,
		MiniBottle_Refresh = 2001,
		
		//잡화
		Deco_Synethsis = 2101,
		
		// 친구
		Friend_Follow = 2200,
		Friend_HelpRequest = 2201,
		Friend_FetchHelpRequest = 2202,
		Friend_ThanksForHelp = 2203,
		Friend_InfoList = 2204,
		Friend_Recommend = 2205,
		Friend_Unfollow = 2206,
		Friend_Search = 2207,
        Friend_KakaoInvite = 2208,
        Friend_FollowList = 2209,
        Friend_FetchVisitedUser = 2210,
		
		// 추천 상품
		Recommend_Fetch = 2300,
		Recommend_Buy = 2301,
		
		// 편지
		Letter_Confirm = 2400,
		Letter_ListRenew = 2401,
		
		// HappySecond
		HappySeconds_Touch = 2500,
		HappySeconds_Apply = 2501,
		HappySeconds_ToFriend = 2502,
		HappySeconds_Receive = 2503,
		HappySeconds_Buy = 2504,
		HappySeconds_ReceiveAll = 2505,
		
		// 액션 로그
		ActionLog = 2600,
		
		// Cash 동기화
		CashSync = 2601,
		
		// 성인인증
		AgeVerification = 2602,
		
		// 캐쉬구매
		CashPurchase = 2603,
		
		// 캐쉬 무료 구매
		CashFree = 2604,
		
		// Client 에러발생
		ClientErrorWrite = 2605,
		
		// 캐쉬 획특 (광고)
		GetCashByAds = 2606,

		// 보물상자 획득
		GetTreasureBox = 2607,
		
		//획득기능.
		Earn = 2700,
		
		// 코드 입력
		CodeInput = 2800,
		
		// 뽑기 상자 구매
		GiftBoxBuy = 2900,
		
		// 뽑기 상자 아이템 획득
		GiftBoxGetItem = 2901,
		
		/// <summary>
		/// The event requests share the 3000 block, and each event kind takes a run of ten.
		/// Harvest, new-year, friend-invite and cowork use 3000 to 3004, event quests start at
		/// 3010, rankings at 3020, monthly quests at 3030, weekly quests at 3040 and the cash shop
		/// at 3050. Newbie requests follow at 3056 instead of 3060.
		/// </summary>
		EventHarvest_FetchRanking = 3000,
		EventHarvest_Submit = 3001,
		EventNewYear_GetReward = 3002,
		EventFriendInvite_GetCount = 3003,
		EventCowork_FetchRanking = 3004,
		
		EventQuest_Submit = 3010,
		EventQuest_GetReward = 3011,
		
		Event_FetchSeveralRank = 3020,
		Event_FetchSeveralRankResult = 3021,
		
		EventQuestMonthly_New = 3030,
		EventQuestMonthly_Submit = 3031,
		EventQuestMonthly_GetReward = 3032,
		
		EventQuestWeekly_Submit = 3040,
		EventQuestWeekly_GetReward = 3041,
		EventQuestWeekly_PartlyComplete = 3042,
		
		EventCashShop_GetReward = 3050,

		EventNewbie_Submit = 3056,
		EventNewbie_GetReward = 3057,
		EventNewbie_PartlyComplete = 3058,
		
		// 초대 코드 입력
		InvitationCodeSubmit = 3100,

		// 쿠폰코드 입력
		Coupon_Redeem = 3200,
		
		// 랄지 다운로드 완료
		Lazy_Download_Done = 3400,
		
		// 모험
		Adv_Create = 3500,
		Adv_PartlyComplete = 3501,
		Adv_Complete = 3502,
		Adv_NonComplete = 3503,
		Adv_GetReward = 3504,
		Adv_InstanceCall = 3505,
		Adv_HelpRequest = 3506,
		Adv_ThanksForHelp = 3507,
		Adv_FetchRank = 3508,
		Adv_RepairStart = 3509,
		Adv_RepairComplete = 3510,
		Adv_RepairCompleteInst = 3511,
		Adv_Refresh = 3512,
		Adv_Abort = 3513,
		Adv_FirstCreate = 3514,
		
		// 접속 시간 갱신
		UpdateUserLastLog = 3600,
		
		// 방문 가게
		VisitNpc_Sell = 3700,
		/// <summary>
		/// LoginReward_Get takes 3701, which is inside the visiting-NPC block between the two NPC
		/// sale codes.
		/// </summary>
		LoginReward_Get = 3701,
		VisitPremiumNpc_Sell = 3702,
		VisitPremiumNpc_Discard = 3703,
		
		// 상점
		ShopMelvator_Buy = 3800,
		ShopMelvator_Reward = 3801,
		/// <summary>
		/// The Melvator_ requests continue the 3800 shop block after ShopMelvator_Buy and
		/// ShopMelvator_Reward, running up to 3808.
		/// </summary>
		Melvator_NameSubmit = 3802,
		Melvator_FeedItem = 3803,
		Melvator_LevelUp = 3804,
		Melvator_Instant_FullExp = 3805,
		Melvator_Instant_FullEnergy = 3806,
		Melvator_ActionReward = 3807,
		Melvator_ActionInstantComplete = 3808,
		
		// 상점요소 - 상품 구매
		PurchaseProduct = 3900,
		PurchaseProductIOSReview = 3901,
		
		// 광산 요소
		Mine_RepairStart = 4000,
		Mine_RepairComplete = 4001,
		Mine_RepairCompleteInst = 4002,
		Mine_Mining = 4003,
		Mine_Gather = 4004,
		
		// 플로팅 UI
		FloatingUISell = 4100,
		
		// 마켓-상점요소 - 상품 구매
		Market_Refresh = 4200,
		Market_BuySlot = 4201,
		Market_BuyItem = 4202,
		
		/// <summary>
		/// The NPC quest requests use the 4300 block. It has no group comment but keeps the
		/// one-hundred layout, with codes 4300 to 4306.
		/// </summary>
		NpcQuest_Repair = 4300,
		NpcQuest_PartlyComplete = 4301,
		NpcQuest_HelpRequest = 4302,
		NpcQuest_Complete = 4303,
		NpcQuest_CallInst = 4304,
		NpcQuest_GetReward = 4305,
		NpcQuest_HelpReceived = 4306,
		// 치트
		Cheat = 10000,

        //(예외 상황) 재접속요청(서버중보/긴급점검 등)
        Reconnect = 10001,
        
        
    };
}
