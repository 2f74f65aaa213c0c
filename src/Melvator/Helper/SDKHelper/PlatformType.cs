namespace Melvator.Helper.SDKHelper
{
    /// <summary>
    /// SDK 에 연결하는 SNS 플랫폼. DEFAULT 는 연결된 플랫폼이 없음(게임 기본 프로필).
    /// </summary>
    public enum PlatformType
    {
        DEFAULT = 0,
        SOLLEVIK,
        FACEBOOK,
        TWITTER,
    }
}
