namespace Melvator.Util.StaticRoutes
{
	// CDN 에 올려 둔 서버 정보 파일 (server/{서버 아이디}.json).
	// Title 이 앱 정보의 ServerId 로 받아 로그인 서버 주소와 버전 제한을 읽는다.
	public class ServerInfo
	{
		public string Url { get; set; }
		// 이 버전보다 낮으면 업데이트 필수
		public int MinimumVersion { get; set; }
		// 이 버전보다 낮으면 업데이트 권장
		public int UpdateRecommendVersion { get; set; }
		// 업데이트 받을 스토어 주소
		public string UpdateUrl { get; set; }
		// 점검 중이면 로그인 대신 점검 메시지(언어별 번역이 있으면 그것)를 보여준다
		public bool Maintenance { get; set; }
		public string MaintenanceMessage { get; set; }
		public System.Collections.Generic.Dictionary<string, string> MaintenanceMessageLocalization { get; set; }

		// 필수 버전 (11603 => "1.16.3")
		public string StringVersion()
		{
			return string.Format("{0}.{1}.{2}", MinimumVersion / 10000, MinimumVersion / 100 % 100, MinimumVersion % 100);
		}

		// isTest: 검수용 서버 정보 파일
		public static string GetFileName(string serverId, bool isTest)
		{
			return string.Format("server/{0}{1}.json", serverId, isTest ? "_test" : string.Empty);
		}
	}
}
