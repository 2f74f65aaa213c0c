/*
 * Asks whether to refresh the pamphlet's advertisements at once for cash. OK hands the paid
 * refresh to the pamphlet that opened this popup.
 */
using Melvator.Data;
using Melvator.UI.Screen;

namespace Melvator.UI.small
{
    public class PamphletRefreshUI : UIBase
    {
        public UILabel LabelCost;

        private PamphletUI pamphletUI;

        public void SetPamphletUI(PamphletUI ui)
        {
            pamphletUI = ui;
            LabelCost.text = SettingData.GetSettingValueAsInteger("PamphletRefreshCost", 2).ToString();
        }

        public void OnOk()
        {
            UIManager.Instance.Close(this);
            if (pamphletUI != null)
                pamphletUI.InstantRefresh();
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
