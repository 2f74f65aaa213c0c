namespace Melvator.Types {
	public enum FactoryBonusType {
		None = 0,
		ProductionSpeedPercent = 1,		// 생산 속도 촉진
		BoardQuestExpAmount = 2,		// 게시판 경험치 수치
		BoardQuestGameMoneyAmount = 3,	// 게시판 게임머니 수치
		MelvatorAttackAmount = 4,			// 공격력 수치
		MelvatorHpAmount = 5,				// HP 수치
	}
}
