using System.Collections;
using Melvator.Action;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.UI;
using Melvator.UI.small;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The farm's ad mediation: the rewarded video behind the ad board, asked of the ad SDK. A video
    /// watched to the end earns cash (EarnCashByAdsAction); when the SDK has none ready, the board
    /// tells the player there is no ad. Nothing is shown after the farm has loaded.
    /// </summary>
    public class MediationManager : MonoBehaviour
    {
        public void WatchAds()
        {
            if (!Supersonic.Agent.HasRewardedVideo())
            {
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(L.Get("Ads.NotReady"));
                }
                return;
            }

            Supersonic.Agent.ShowRewardedVideo(watched =>
            {
                if (watched)
                {
                    StartCoroutine(EarnCash());
                }
            });
        }

        private IEnumerator EarnCash()
        {
            var helper = new ActionHelper<ResponseBase>(new EarnCashByAdsAction(User.Instance.Context));
            yield return helper.StartCoroutine();
        }

        /// <summary>
        /// Called once the farm has loaded; this game shows no ad then.
        /// </summary>
        public void TryToShowObject()
        {
        }
    }
}
