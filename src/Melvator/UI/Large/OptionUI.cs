/*
 * The settings screen. It switches the double-tap guard for cash spending and opens the language,
 * coupon and account succession screens; succession returns here when it closes.
 */
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class OptionUI : UIBase
    {
        public OptionToggleSlot ToggleDoubleClickToUseCash;

        /// <summary>
        /// The switch is drawn on; it is flipped once to show a setting that is off.
        /// </summary>
        private void Start()
        {
            if (!GameSettings.IsDoubleClickToUseCash)
            {
                ToggleDoubleClickToUseCash.Toggle();
            }
        }

        public void OnToggleDoubleClickToUseCash()
        {
            GameSettings.IsDoubleClickToUseCash = !GameSettings.IsDoubleClickToUseCash;
            ToggleDoubleClickToUseCash.Toggle();
        }

        public void OnLanguage()
        {
            UIManager.Instance.Open<OptionLanguageUI>();
        }

        public void OnCoupon()
        {
            UIManager.Instance.Open<OptionCouponUI>();
        }

        public void OnSuccession()
        {
            OnClose();
            OptionSuccessionUI ui = UIManager.Instance.Open<OptionSuccessionUI>();
            if (ui != null)
            {
                ui.SetBackToOption();
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
