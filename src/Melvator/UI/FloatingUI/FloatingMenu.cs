/*
 * Shows a menu over a farm object. Show names it after a Facility and flags fields, then hands off
 * to NoneFacilityShow, which records the target id, rebuilds one FloatingMenuItem per item id and
 * spreads them over half a circle. IsTarget lets a drop receiver check its id against the open
 * menu, and OnHide clears the target so an old id stops matching. During a drag, OnItemSelected
 * hides the other items and ShowAllItems puts every item back at its place.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 시설 위에 둥글게 펼쳐지는 메뉴. 항목(FloatingMenuItem)을 끌어 농장 오브젝트에 놓으면 그 오브젝트가 처리한다.
    /// 어느 오브젝트의 메뉴인지(대상 아이디)를 기억해, 끌기 메시지를 받은 오브젝트가 자기 것인지 확인한다.
    /// </summary>
    public class FloatingMenu : FloatingUIBase
    {
        public UILabel labelTitle;
        public FloatingMenuItem itemPrefab;
        public float radius = 120f;

        private readonly List<FloatingMenuItem> items = new List<FloatingMenuItem>();
        private string targetId;

        /// <summary>
        /// 밭의 메뉴면 다른 밭에도 끌어 놓을 수 있다.
        /// </summary>
        public bool IsTargetField { get; private set; }

        public void Show(Facility facility, string objectId, List<string> itemIds)
        {
            NoneFacilityShow(objectId, facility.gameObject, itemIds, L.Facility(facility.DataId), facility is Field);
        }

        public void NoneFacilityShow(string objectId, GameObject obj, List<string> itemIds, string title, bool isTargetField)
        {
            targetId = objectId;
            IsTargetField = isTargetField;
            labelTitle.text = title;
            SetItems(objectId, itemIds);
            base.Show(obj);
        }

        public bool IsTarget(string id)
        {
            // An id matches only while the menu is active and holds a non-empty target, so nothing
            // matches after OnHide has cleared it.
            return _isActive && !string.IsNullOrEmpty(targetId) && targetId == id;
        }

        public string GetTargetId()
        {
            return targetId;
        }

        /// <summary>
        /// 밭에 심을 때마다 남은 수량을 다시 센다.
        /// </summary>
        public void CheckFieldTarget()
        {
            if (!IsTargetField)
                return;

            foreach (var item in items)
                item.RefreshCount();
        }

        public void DecreaseItem(string itemId)
        {
            foreach (var item in items) {
                // Only items whose count label is showing are decreased; other items with the same
                // id are left unchanged.
                if (item.ItemId == itemId && item.labelCount.gameObject.activeSelf)
                    item.DecreaseCount();
            }
        }

        /// <summary>
        /// 끌기 시작한 항목만 남기고 나머지를 숨긴다.
        /// </summary>
        public void OnItemSelected(GameObject selected)
        {
            foreach (var item in items)
                item.gameObject.SetActive(item.gameObject == selected);
        }

        public void ShowAllItems()
        {
            for (int i = 0; i < items.Count; i++) {
                items[i].gameObject.SetActive(true);
                items[i].transform.localPosition = GetItemPosition(i, items.Count);
            }
        }

        public override void OnHide()
        {
            targetId = null;
            IsTargetField = false;
        }

        private void SetItems(string objectId, List<string> itemIds)
        {
            // Items from the previous Show are destroyed first, so repeated calls don't pile up
            // children under the menu.
            foreach (var item in items)
                Destroy(item.gameObject);
            items.Clear();

            int userLevel = User.Instance.Info.Level;
            for (int i = 0; i < itemIds.Count; i++) {
                var item = NGUITools.AddChild(gameObject, itemPrefab.gameObject).GetComponent<FloatingMenuItem>();
                item.SetObjectId(objectId);
                item.ItemId = itemIds[i];

                ItemData data;
                // An item missing from ConstData gets unlock level 0 and is always enabled;
                // otherwise it is enabled once the user level reaches UnlockLevel, e.g. unlock 5
                // at level 5.
                int unlockLevel = ConstData.Instance.Item.TryGetValue(itemIds[i], out data) ? data.UnlockLevel : 0;
                item.requiredUserLevel = unlockLevel;
                item.IsEnable = unlockLevel <= userLevel;
                item.ItemCountLabel(i);
                item.Init();
                items.Add(item);
            }
            ShowAllItems();
        }

        private Vector3 GetItemPosition(int index, int count)
        {
            // Angles start at the top (π/2) and step by π/count counterclockwise; with 4 items and
            // radius 120 they sit at 90°, 135°, 180° (-120, 0) and 225°. Max keeps the divisor at
            // least 1.
            float angle = Mathf.PI * (0.5f + (float)index / Mathf.Max(1, count));
            return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
        }
    }
}
