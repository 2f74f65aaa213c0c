using System.Collections.Generic;
using System.Linq;
using Melvator.Types;

namespace Melvator.Util.StaticRoutes
{
	// 앱 정보 항목 목록을 하나의 시스템 옵션 사전으로 만든다.
	public static class AppInfoListExtensions
	{
		// 이 앱에 적용되는 항목만 남긴다
		public static List<AppInfo> Filter(this List<AppInfo> infos, OSType osType, int version)
		{
			return infos == null ? new List<AppInfo>() : infos.Where(x => x != null && x.IsFor(osType, version)).ToList();
		}

		// 넓은 항목에서 좁은 항목 순으로 정렬한다: 모든 OS 용이 먼저, 같은 조건이면 낮은 MinVersion 이 먼저.
		public static List<AppInfo> Normailze(this List<AppInfo> infos)
		{
			return infos.OrderBy(x => x.OSType == null ? 0 : 1).ThenBy(x => x.MinVersion).ToList();
		}

		// 순서대로 옵션을 합친다. 같은 키는 뒤 (좁은) 항목의 값이 이긴다.
		public static Dictionary<string, object> Flatten(this List<AppInfo> infos)
		{
			var result = new Dictionary<string, object>();
			foreach (var info in infos)
			{
				if (info.Options == null)
					continue;
				foreach (var option in info.Options)
					result[option.Key] = option.Value;
			}
			return result;
		}
	}
}
