namespace Melvator
{
	// 게임 전역 상수.
	// 시설 아이디는 시설 종류(FacilityType) 세 자리 + 일련번호 다섯 자리로 짓는다. (장식은 9로 시작)
	public static class Define
	{
		// 게임 서버 주소: Title 이 서버 정보를 받은 뒤, 또는 LoginSettingUI 에서 정한다.
		public static string GameServerURL = string.Empty;

		// << 네트워크 >>
		public const int NetworkRetryCount = 3;
		public static readonly int[] NetworkConnectionTimeoutsMillis = { 5000, 10000, 15000 };
		public static readonly int[] NetworkReadWriteTimeoutsMillis = { 10000, 20000, 30000 };
		// 서버와 클라이언트 시각의 허용 오차 (초)
		public const long NetworkToleranceSeconds = 5;
		// 정지 시각이 현재보다 이만큼(초) 이상 미래면 시간 조작으로 본다.
		public const long PreventTimeCrackLimit = 60;

		// << 농장 >>
		public const int FarmColSize = 60;
		public const int FarmRowSize = 60;
		public const int GameUILayer = 5;
		public const int FactoryMaxSlotCount = 9;
		public const int BoardListCount = 20;
		public const int DefaultAdvertiseCount = 10;
		public const long DefaultCachingMaximumSpace = 1024L * 1024 * 1024;

		// << 재화 >>
		public const string GameMoneyItem = "10100000";
		public const string CashItem = "10200000";
		// 과일나무 도움 요청 (떠 있는 메뉴의 항목)
		public const string TreeHelpRequestId = "20900000";

		// << 시설 >>
		public const string HouseId = "01000001";
		public const string MelvatorHouseId = "01000002";
		public const string StorageId = "02000001";
		public const string SpecialStorageId = "02000002";
		public const string FieldId = "03000001";
		public const string FeedFactoryId = "04000001";
		public const string OvenId = "04000002";
		public const string FishFeedMillId = "04000003";
		public const string FishFarmId = "04000004";
		public const string ChickenCageId = "06000001";
		public const string CowCageId = "06000002";
		public const string PigCageId = "06000003";
		public const string BeeCageId = "06000004";
		public const string ChickenId = "06100001";
		public const string CowId = "06100002";
		public const string BeeId = "06100004";
		public const string GachaId = "17000001";
		public const string TrophyId = "17000002";
		public const string MineId = "17000003";
		public const string LaboratoryId = "17000004";
		public const string MelvatorFactoryId = "17000005";
		public const string MarketId = "17000006";
		public const string TreasureId = "18000001";
		public const string ObstaclePrefix = "190";
		public const string ObstacleTreeId = "19000001";
		public const string ObstacleBushId = "19000002";
		public const string ObstacleMarshId = "19000003";

		// << 푸시 >>
		public const string LocalPushBrokerClass = "com.melvator.push.LocalPushBroker";
		public const string RemotePushBrokerClass = "com.melvator.push.RemotePushBroker";
		public const string PushProductionId = "production";
		public const string PushMidnightId = "midnight";
		public const string PushEventStartId = "event_start";
		public const string PushEventEndId = "event_end";
		public const string PushEtcTreasureBoxId = "etc_treasure_box";
		public const string PushEtcEmotionId = "etc_emotion";
	}
}
