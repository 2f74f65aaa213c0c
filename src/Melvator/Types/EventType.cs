/***********************************************
 * 이벤트의 종류(EventType)
 * 출력되는 UI가 다르고, 이벤트의 방식이 모두 다르므로
 * 이벤트 타입으로 분리한다.
 ***********************************************/
namespace Melvator.Types {
	public enum EventType {
		None = 0,
		Harvest = 1,		// 수확 이벤트
		NewYear = 2,		// 신년맞이 이벤트
		FriendInvite = 3,	// 친구 입당 이벤트
		HappyHour = 4,		// 해피아워
		EventQuest = 5,		// 일본 이벤트 퀘스트
		CashEvent = 6,		// Cash로 받을 수 있는 보상책정(일본 전용)
		GameMoneyEvent = 7,	// Game Money로 받을 수 있는 보상산정(일본 전용)
		EventQuestMonthly = 8,	// 한국 이벤트 퀘스트
		WhiteDay = 9,		// 화이트 데이 이벤트
		EventQuestWeekly = 10,	// 일본 주간 퀘스트
		EventArborDay = 11,	// 식목일 이벤트
		Cowork = 12,		// 협동 이벤트(1/4 분기 이벤트)
		CashShop = 13,		// 상점요소 이벤트 (총판매량, 총기부량)
	}
}
