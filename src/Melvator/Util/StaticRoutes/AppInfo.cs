using System.Collections.Generic;
using Melvator.Types;

namespace Melvator.Util.StaticRoutes
{
	// 앱 정보 파일 (배포 대상별 하나) 의 한 항목.
	// OSType 이 없으면 모든 OS, MinVersion/MaxVersion 이 0 이면 그쪽 제한 없음.
	// Options 의 키는 SystemOption 의 속성 이름이다.
	public class AppInfo
	{
		public OSType? OSType { get; set; }
		public int MinVersion { get; set; }
		public int MaxVersion { get; set; }
		public Dictionary<string, object> Options { get; set; }

		public static string GetFileName(DeployTarget target)
		{
			return string.Format("app/{0}.json", target);
		}

		// 이 OS, 이 버전의 앱에 적용되는 항목인가
		public bool IsFor(OSType osType, int version)
		{
			return (OSType == null || OSType == osType)
				&& (MinVersion == 0 || MinVersion <= version)
				&& (MaxVersion == 0 || version <= MaxVersion);
		}
	}
}
