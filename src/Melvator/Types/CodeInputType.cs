namespace Melvator.Types {
	public enum CodeInputType {
		Invitation = 0,	// 초대 코드
		Gift = 1,		// 서비스 운영진이 제공하는 선물 코드
	}
}
