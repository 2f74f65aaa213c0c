using Melvator.Struct;
using Melvator.Types;

namespace Melvator
{
	// 빌드 정보: 배포 대상, OS, 앱 버전.
	// 앱 버전은 주.부.수 를 두 자리씩 붙인 정수다. (11603 = 1.16.3)
	public static class Version
	{
		public static class DeployMode
		{
			public const DeployTarget Debug = DeployTarget.EDITOR;
		}

		public static readonly DeployTarget DeployTarget = DeployTarget.PRODUCTION_GLOBAL;

		public const int NumericVersion = 11603;

#if UNITY_ANDROID
		public const OSType OSType = Melvator.Types.OSType.Android;
#elif UNITY_IOS
		public const OSType OSType = Melvator.Types.OSType.IOS;
#else
		public const OSType OSType = Melvator.Types.OSType.Editor;
#endif

		public static string StringVersion()
		{
			return string.Format("{0}.{1}.{2}", NumericVersion / 10000, NumericVersion / 100 % 100, NumericVersion % 100);
		}

		public static AppVersion ToAppVersion()
		{
			return new AppVersion { DeployTarget = DeployTarget, OSType = OSType, Version = NumericVersion };
		}

		// 개발용 빌드 (에디터, 개발, QA) 인가
		public static bool IsDevelopmentBuild(DeployTarget target)
		{
			switch (target)
			{
				case DeployTarget.EDITOR:
				case DeployTarget.DEV:
				case DeployTarget.QA:
				case DeployTarget.QA_GLOBAL:
				case DeployTarget.QA_GLOBAL_PUB:
					return true;
				default:
					return false;
			}
		}
	}
}
