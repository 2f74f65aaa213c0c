using Melvator.Types;

namespace Melvator.Struct
{
    /// <summary>
    /// 빌드 대상(DeployTarget)으로 쓸 SDK 종류를 정한다. 글로벌 대상만 GLOBAL SDK 를 쓴다.
    /// </summary>
    public static class SDKTypeUtil
    {
        public static SDKType GetSdkType()
        {
            switch (Version.DeployTarget)
            {
                case DeployTarget.QA_GLOBAL:
                case DeployTarget.PRODUCTION_GLOBAL:
                case DeployTarget.QA_GLOBAL_PUB:
                case DeployTarget.PRODUCTION_GLOBAL_PUB:
                    return SDKType.GLOBAL;
                default:
                    return SDKType.DEFAULT;
            }
        }
    }
}
