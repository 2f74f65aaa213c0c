using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 시설 위에 뜨는 진행 막대. 남은 시간과 즉시 완료 비용을 보여 준다.
    /// 한 번에 한 오브젝트만 쓸 수 있어, 다른 오브젝트가 가져가거나 닫히면 이전 주인에게 알린다.
    /// </summary>
    public class FloatingProgress : FloatingUIBase
    {
        public UILabel labelName;
        public UILabel labelTime;
        public UILabel labelCash;
        public UIProgressBar progressbar;
        public UIButton btnComplete;

        /// <summary>
        /// 즉시 완료 버튼을 누르면 실행된다.
        /// </summary>
        public EventDelegate OnInstantComplete;

        private UICallback interruptCallback;
        private int time;

        public int Time
        {
            get { return time; }
            set
            {
                time = value;
                labelTime.text = Timer.ToString(value);
                labelCash.text = Calculator.TimeToCashValue(value).ToString();
            }
        }

        public float Value
        {
            get { return progressbar.value; }
            set { progressbar.value = value; }
        }

        private void Awake()
        {
            EventDelegate.Add(btnComplete.onClick, OnBtnComplete);
        }

        public void Show(GameObject obj, string name)
        {
            Interrupt();
            OnInstantComplete = null;
            labelName.text = name;
            btnComplete.gameObject.SetActive(true);
            base.Show(obj);
        }

        /// <summary>
        /// 진행 막대를 잃을 때 부를 함수를 정한다.
        /// </summary>
        public void SetInterruptCallback(UICallback callback)
        {
            interruptCallback = callback;
        }

        public override void Hide()
        {
            Interrupt();
            OnInstantComplete = null;
            base.Hide();
        }

        /// <summary>
        /// 즉시 완료가 끝났다: 버튼을 거둔다.
        /// </summary>
        public void OnClickComplete()
        {
            OnInstantComplete = null;
            btnComplete.gameObject.SetActive(false);
        }

        private void OnBtnComplete()
        {
            if (OnInstantComplete != null)
                OnInstantComplete.Execute();
        }

        private void Interrupt()
        {
            UICallback callback = interruptCallback;
            interruptCallback = null;
            if (callback != null)
                callback();
        }
    }
}
