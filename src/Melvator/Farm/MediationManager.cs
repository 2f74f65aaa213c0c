using Melvator.UI;
using Melvator.UI.small;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The farm's ad mediation: the rewarded video behind the ad board and the ad shown once the
    /// farm has loaded. Ads come from the ad SDK, whose stand-in never has one to show, so the
    /// board tells the player there is no ad and nothing is shown after loading.
    /// </summary>
    public class MediationManager : MonoBehaviour
    {
        public void WatchAds()
        {
            AlertUI alert = UIManager.Instance.Open<AlertUI>();
            if (alert != null)
            {
                alert.Show(L.Get("Ads.NotReady"));
            }
        }

        /// <summary>
        /// Shows the after-load ad when the SDK has one ready; it never has.
        /// </summary>
        public void TryToShowObject()
        {
        }
    }
}
