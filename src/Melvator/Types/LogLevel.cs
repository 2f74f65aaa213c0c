namespace Melvator.Types {
	/// <summary>
	/// 서버에서 쓰이는 로그는 5개의 레벨이 존재합니다.
	/// 클라이언트에 노출되는 것은 오직 Info 뿐이며 나머지는 운영 리포팅용으로만 쓰이며
	/// 그 차이는 메일의 데코레이션에만 차이가 있습니다.
	/// 기본적으로 Info는 Information 메일로, 나머지는 대개 긴급성 메일로 발송됩니다.
	/// 또한 ERROR나 CRIT의 경우 서버 쪽에서 단순한 예외 문구가 아닌 하여튼 비정상적인 사항에서 쓰입니다.
	/// </summary>
	public enum LogLevel {
		DEBUG = 0,
		INFO = 10,
		WARNING = 20,
		ERROR = 30,
		CRIT = 40
	}
}
