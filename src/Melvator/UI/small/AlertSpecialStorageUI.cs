/*
 * Confirmation dialog whose buttons carry the caller's delegates plus OnClose, which Start adds to
 * both; OnClose empties both click lists and closes the dialog at most once.
 */
namespace Melvator.UI.small
{
    /// <summary>
    /// 특산품 창고 구매를 물어보는 UI. 어느 버튼이든 누르면 닫힌다.
    /// </summary>
    public class AlertSpecialStorageUI : UIBase
    {
        public UIButton btnOk;
        public UIButton btnCancel;

        private bool isClosed = false;

        public EventDelegate OkCallback
        {
            set { btnOk.onClick.Add(value); }
        }

        public EventDelegate CancelCallback
        {
            set { btnCancel.onClick.Add(value); }
        }

        private void Start()
        {
            btnCancel.onClick.Add(new EventDelegate(OnClose));
            btnOk.onClick.Add(new EventDelegate(OnClose));
        }

        public void OnClose()
        {
            // A tap and the back button can both arrive, so any later call returns here instead of
            // closing twice.
            if (isClosed)
                return;
            isClosed = true;
            btnCancel.onClick.Clear();
            btnOk.onClick.Clear();
            UIManager.Instance.Close(this);
        }

        public override void OnBackBtn()
        {
            OnClose();
        }
    }
}
