/*
 * Plain data for one linked social account: platform, nickname, external id, profile URL.
 */
namespace Melvator.Helper.SDKHelper
{
    public class SnsInfo
    {
        public PlatformType PlatformType;
        public string Nickname;
        public string ExternalUid;
        public string ProfileUrl;
    }
}
