/*
 * Closes the NPC quest guide panel through the shared UI manager.
 */
namespace Melvator.UI.Large
{
    public class NpcQuestGuideUI : UIBase
    {
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
