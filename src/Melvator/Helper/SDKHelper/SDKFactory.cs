/*
 * Creates the SDK helper once and caches it in a static field, so every later GetSDK call returns
 * the same object. The type comes from SDKTypeUtil: GLOBAL yields GlobalSDKHelper, and DEFAULT or
 * any other value yields VoidSDKHelper.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Gs;
using Melvator.Util;
using Melvator.Social;
using Melvator.UI;
using Melvator.UI.small;
using Melvator;
using Melvator.Data;
using Melvator.IAP;
using Melvator.Model;
using Melvator.Structure;
using Melvator.Types;
using Melvator.UnityUtils;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Melvator.Helper.SDKHelper
{
    public static class SDKFactory
    {
        private static SDKHelper _sdkInstance = null;

        public static SDKHelper GetSDK()
        {
            if (_sdkInstance != null)
            {
                return _sdkInstance;
            }

            // Read only on the first call; changing the configured type afterwards does not affect
            // the cached helper.
            Struct.SDKType sdkType = SDKTypeUtil.GetSdkType();

            switch (sdkType)
            {
                case SDKType.GLOBAL:
                    _sdkInstance = new GlobalSDKHelper();
                    break;
                case SDKType.DEFAULT:
                default:
                    _sdkInstance = new VoidSDKHelper();
                    break;
            }

            return _sdkInstance;
        }
    }
}
