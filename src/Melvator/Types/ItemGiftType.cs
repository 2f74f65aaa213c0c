namespace Melvator.Types {
	public enum ItemGiftType {
		// 겜머니
		GameMoney = 0,
		
		// 가챠
		Gacha_EventHelp = 1,
		
		// 캐시
		Cash = 2,
		
		// 카탈로그 80개 획득권
		Catalog = 3,
		
		// 초대 포상금
		Invite = 4,
		
		// 이벤트 퀘스트 포상금
		EventQuest = 5,
		
		// 기획된 프로모션
		// 최초 진입
		Promotion = 6,
	}        
}
