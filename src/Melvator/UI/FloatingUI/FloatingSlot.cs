using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.GameAction.Factory;
using Melvator.Model;
using Melvator.Response;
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
        /// 잠긴 칸: 캐시로 칸을 늘린다. 가격은 labelSlotCash 에 보인다.
        /// </summary>
        public UIButton btnBuySlot;
        public UILabel labelSlotCash;
        /// <summary>
        /// 슬롯 확장권으로 한 번 쓰고 사라지는 칸을 연다.
        /// </summary>
        public UIButton btnDisposableSlot;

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
            EventDelegate.Add(btnBuySlot.onClick, () => StartCoroutine(BuySlot(new FactoryBuySlotAction(User.Instance.Context, objectId))));
            EventDelegate.Add(btnDisposableSlot.onClick, () => StartCoroutine(BuySlot(new FactoryBuyDisposableSlotAction(User.Instance.Context, objectId))));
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

            // 잠긴 칸은 최대 칸 수까지, 가격은 기본 칸 수를 넘은 만큼의 순번으로 정한다.
            string[] prices = SettingData.GetSettingValue("FacilitySlotCashPriceList", string.Empty).Replace(" ", string.Empty).Split(',');
            int priceIndex = model.SlotCount - SettingData.GetSettingValueAsInteger("FacilitySlotDefaultCount", 2);
            btnBuySlot.gameObject.SetActive(model.SlotCount < Define.FactoryMaxSlotCount && priceIndex < prices.Length);
            labelSlotCash.text = priceIndex < prices.Length ? prices[priceIndex] : string.Empty;
        }

        /// <summary>
        /// 칸을 늘리는 액션을 보내고, 늘어난 칸을 다시 보인다. 실패하면 ActionHelper 가 알린다.
        /// </summary>
        private IEnumerator BuySlot(ActionBase action)
        {
            action.GameObject = _currentObject;
            var helper = new ActionHelper<ResponseFacility>(action);
            yield return helper.StartCoroutine(response => {
                Refresh(null);
                return true;
            });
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
