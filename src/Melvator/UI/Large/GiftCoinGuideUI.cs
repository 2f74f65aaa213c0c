/*
 * Closes itself through UIManager when its close handler runs; nothing else is defined.
 */
namespace Melvator.UI.Large
{
    using UnityEngine;

    public class GiftCoinGuideUI : UIBase
    {
        public GiftCoinGuideUI()
        {
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
