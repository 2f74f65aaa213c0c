using System.Collections.Generic;

namespace Melvator.UI.small
{
    /// <summary>
    /// Offers the game money the player lacks for cash, bought as BuyResourceUI buys any
    /// resource; the success callback gets the id the caller set.
    /// </summary>
    public class BuyGameMoneyUI : BuyResourceUI
    {
        public void SetSuccessCallback(CallbackDelegate successCallback, string dataId)
        {
            SetInfo(dataId, successCallback);
        }

        public void Show(Dictionary<string, int> materials, string funnelModel)
        {
            Show(materials, null, funnelModel);
        }
    }
}
