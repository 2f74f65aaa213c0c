namespace Melvator.Types {
	/// <summary>
	/// Request 결과
	/// </summary>
	public enum ResultType {
		OK = 0,				// 성공 여부 판단 시 사용

		Invalid = 1,			// 잘못된 요청.
		InvalidPeriod = 2,		// 잘못된 시간 정보 요청
		
		NotExistsData = 100,	// 요청 과정에서 처리 자료가 존재하지 않습니다.
		NotExistsUser = 101,	// 유저를 찾을 수 없습니다.
		NotExistsModel = 102,	// 모델이 없습니다.
		NotExistsMelvator = 103,

		NotEnoughGameMoney = 200,	// 겜머니 부족
		NotEnoughCash = 201,		// 캐쉬 부족
		NotEnoughItem = 202,		// 아이템 갯수 부족
		NotEnoughCapacity = 203,	// 저장소 용량 부족
		NotEnoughFairyDrop = 204,	// 요정의눈물 부족
		NotEnoughGachaTicket = 205,	// 가챠 티켓 부족
		NotEnoughSlotTicket = 206,	// 슬롯 티켓 부족
		NotEnoughMelvatorPoint = 207,	// 포인트 부족
		NotEnoughCoin = 208,		// 코인 부족
		NotEnoughSlotCapacity = 209,// 슬롯 용량 부족
		FullStorage = 210,			// 저장소 용량이 모두 채워짐
		UnlockLevel = 211,			// 사용할 수 없는 레벨
		NotFollowing = 212,			// 상호 팔로우를 할 수 없음
		NotAvailableGift = 213,		// 선물 전달 불가
		NotClearedHappySeconds = 214,	// HappySeconds 상태가 아님
		NotFactory = 215,		// 공장 아님
		NotSellable = 216,		// 판매할 수 없음
		NotEnoughGreenPoint = 217,
		NotEnoughHappyPoint = 218,
		NotEnoughMelvatorEnergy = 219,
		MelvatorCoolDown = 220,	// 쿨다운 중

		NotEnoughCurrency = 221,
		NotCompleted = 222,		// completedAt가 되지 않음.
		
		NotLandable = 300,		// 특수 건설물은 깔 수 없음 (마을 홈 중심에 있는 건물 등...)
		NotAvailableArea = 301,	// Enabled 상태가 아닌 영역에 시도할 때
		NotLandableLivestock = 302,		// 축사 레벨에 맞지 않아 가축을 배치할 수 없음.

		NotEmpty = 400,				// 비어있지 않음(건설물 건설 등..)
		NGWord = 401,				// 닉네임 NG 단어
		DuplicateName = 402,		// 닉네임 중복
		
		NeedSync = 500,		// 동기화 이슈 : SyncVersion가 맞지 않음
		
		FollowCountMax = 600,
		TradeCountMax = 601,
		FacilityCountMax = 602,
		
		ExceedCountLimit = 700,	// arraySlot 또는 Rate가 기준 초과
		ExceedTimeLimit = 701,	// waitingTime가 기준 초과
		
		DecoMaxLimit = 702,		// 잡화 최대 배치 개수
		FenceRoadMaxLimit = 703,	// 펜스 or 도로 최대 배치 개수
		FloorLandMaxLimit = 704,	// 잔디 or 토지 최대 배치 개수(21x21)
		MelvatorMaxLimit = 705,		// 최대 개수(현재는 마을에 하나만 배치 가능하도록 제한 걸어둠)

		AlreadyCompleted = 800,		// 이미 진행 완료
		AlreadyHelped = 801,		// 이미 도움 받음

		ExpiredPeriod = 900,	// 기간 만료

		CouponInvalid = 5000,		// 존재하지 않는 쿠폰코드
		CouponDisabled = 5001,		// 이미 사용한 쿠폰
		CouponLowVersion = 5002,	// 버전이 낮아 새로운 버전에서만 쿠폰을 쓸 수 있음 (발생하지 않음, 현재 버전이 낮으면 쿠폰 목록에서 지우고 쿠폰코드 자체를 비활성화시키므로 위 조건은 발생하지 않는다)
		CouponAlreadyUsedByYou = 5003,		// 이미 당신이 사용한 쿠폰코드
		CouponAlreadyUsedByOther = 5004,	// 다른 사람이 이미 사용한 쿠폰코드
		CouponAlreadyUsedAnotherCopuon = 5005,// 그룹 쿠폰 코드의 경우 그룹 내 다른 코드를 사용한 경우
		CouponDisabledPeriod = 5006,// 사용 가능한 기간이 아님

		RunOnServer = 10000,	//서버입니다. 클라이언트에서는 나올 수 없는 오류 코드입니다

		ServerException = 20000,	// 서버 상의 DB/Security 이슈 등으로 실패한 경우(내부 예외)
		NetworkException = 20001,	// 통신 관련 예외
		NetworkTimeout = 20002,		// 응답을 받지 못해 timeout이 된 경우
		UnderMaintenance = 20003,	// 긴급 점검
		ChangedToken = 20004,		// 토큰이 변경되어 인증에 실패한 경우
        NetworkDisabled = 20005,    // 현재 접속 제한 걸려있을 때
        BlockedUser = 20006,        // 블랙 리스트
		
		UpdateMandatory = 30000,	//강제 업데이트1
		UpdateRecommend = 30001,	//강제 업데이트2
		ClientTypeDisabled = 30002,	//disabled client
		
		InvalidRoute = 30003,	// InValid Access(http 방식으로 raw data 보냈을 때 오류)
		DownloadData = 30004,	// 데이터 다운로드 중(클라이언트에서 DB 체크 중 )
		DiskFull = 30005,

		SdkLoginFailed = 40000,		// SDK 로그인 예외
		PaymentValidationFailed = 40001, // 검증 실패
		SdkLoginByGoogleFailed = 40002, // 구글 로그인 실패
		SdkLoginByFacebookFailed = 40003, // 페이스북 로그인 실패
	}
}
