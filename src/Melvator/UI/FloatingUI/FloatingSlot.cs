using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 공장 위에 뜨는 생산 대기열. 만들고 있는 것과 기다리는 것을 칸마다 보이고, 끌고 있는 항목을 빈 칸에 미리 보인다.
    /// </summary>
    public class FloatingSlot : FloatingUIBase
    {
        public List<UISprite> slots;
        public UIProgressBar progressbar;
        public UILabel labelTime;
        public UILabel labelCash;
        public UIButton btnComplete;

        /// <summary>
        /// 즉시 완료 버튼을 누르면 실행된다.
        /// </summary>
        public EventDelegate OnInstantComplete;

        private UICallback interruptCallback;
        private string objectId;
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

        private void Awake()
        {
            EventDelegate.Add(btnComplete.onClick, OnBtnComplete);
        }

        public void Show(GameObject obj, string objectId)
        {
            Interrupt();
            OnInstantComplete = null;
            this.objectId = objectId;
            btnComplete.gameObject.SetActive(true);
            base.Show(obj);
            Refresh(null);
        }

        /// <summary>
        /// 끌기 메뉴 항목이 이 칸들 위에 있으면 그 주인(공장)이 대상이 된다.
        /// </summary>
        public GameObject GetOwner()
        {
            return _currentObject;
        }

        public void SetInterruptCallback(UICallback callback)
        {
            interruptCallback = callback;
        }

        /// <summary>
        /// 아직 끝나지 않은 생산물을 앞 칸부터 채우고, 미리 보기 항목은 그 다음 칸에 놓는다. 열리지 않은 칸은 숨긴다.
        /// </summary>
        public void Refresh(string previewId)
        {
            FacilityModel model;
            if (string.IsNullOrEmpty(objectId) || !User.Instance.Facility.TryGetValue(objectId, out model))
                return;

            int completed = model.GetCompletedCount(User.Instance);
            List<string> waiting = model.Producing.GetRange(completed, model.Producing.Count - completed);
            if (!string.IsNullOrEmpty(previewId))
                waiting.Add(previewId);

            int opened = model.SlotCount + model.DisposableSlotCount;
            for (int i = 0; i < slots.Count; i++) {
                slots[i].gameObject.SetActive(i < opened);
                if (i < waiting.Count)
                    UIHelper.SetItemIcon(slots[i], waiting[i]);
                else
                    slots[i].spriteName = string.Empty;
            }

            btnComplete.gameObject.SetActive(waiting.Count > (string.IsNullOrEmpty(previewId) ? 0 : 1));
        }

        public override void Hide()
        {
            Interrupt();
            OnInstantComplete = null;
            objectId = null;
            base.Hide();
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
