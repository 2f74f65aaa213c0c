/*
 * Storage gauge on the HUD. It listens for item earn and spend events and shows how full the
 * matching warehouse is. Init resolves the warehouse from an item id or a house id, stores its
 * current count and capacity (level capacity plus expansion) in shared fields, sets the icon and
 * chooses which of the three labels is visible; SetLabelCount then writes those values into that
 * label. SetLabelCountNoShow refreshes one warehouse's label without changing the icon or fading
 * the gauge in. Show fades the sprite in over 0.5 s and queues a fade-out that starts 3 s later.
 */
using System.Linq;

using UnityEngine;

using Holoville.HOTween;

using Melvator.GameEvent;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Data;
using Melvator.UI.small;

namespace Melvator.UI.Screen
{
    public class StorageGaugeUI : MonoBehaviour
    {
        public UISprite sprite;
        public UIProgressBar progress;
        public UILabel labelCountMelvator;
        public UILabel labelCountWare;
        public UILabel labelCountSpecialWare;
        public UISprite icon;
        public TweenScale iconTween;

        private string warehouseId;
        private WarehouseModel warehouse;
        /// <summary>
        /// Init and SetLabelCountNoShow both write current and capacity, and SetText formats
        /// whichever values were written last.
        /// </summary>
        private int current;
        private int capacity;

        private void Start()
        {
            // Starts hidden; Show only fades the sprite in while its alpha is zero.
            sprite.alpha = 0.0f;

            // The handlers are removed again in OnDestroy, so these static events stop calling
            // into this object once it is destroyed.
            GameEvent.GameEvent.ItemEarn += OnItemEarn;
            GameEvent.GameEvent.ItemSpend += OnItemSpend;

            UIHelper.ChangeFont(gameObject);

            // An empty item id means the house id alone picks the warehouse for each label.
            SetLabelCountNoShow(string.Empty, Define.MelvatorHouseId);
            SetLabelCountNoShow(string.Empty, Define.StorageId);
            SetLabelCountNoShow(string.Empty, Define.SpecialStorageId);
        }

        /// <summary>
        /// Recomputes all three labels from the current user data, leaving current and capacity set
        /// for the last warehouse handled.
        /// </summary>
        public void SyncCount()
        {
            SetLabelCountNoShow(string.Empty, Define.MelvatorHouseId);
            SetLabelCountNoShow(string.Empty, Define.StorageId);
            SetLabelCountNoShow(string.Empty, Define.SpecialStorageId);
        }

        private void OnDestroy()
        {
            GameEvent.GameEvent.ItemEarn -= OnItemEarn;
            GameEvent.GameEvent.ItemSpend -= OnItemSpend;
        }

        private void Show()
        {
            // Returns while the sprite is visible, so repeated events don't restart the fade; the
            // fade-out already queued still runs.
            if (sprite.alpha > 0.0f)
            {
                return;
            }

            HOTween.To(sprite, 0.5f, "alpha", 1.0f, false, EaseType.EaseInCubic, 0f);
            // The fade-out's 3 s delay counts from this call, so the gauge is fully visible for
            // about 2.5 s after its 0.5 s fade-in.
            HOTween.To(sprite, 0.5f, "alpha", 0.0f, false, EaseType.EaseInCubic, 3f);
        }

        private void OnItemEarn(object sender, ItemEventArgs e)
        {
            // Ignores earn events that don't ask for the gauge.
            if (!e.ShowGauge)
            {
                return;
            }

            if (!Init(e.DataId, string.Empty))
            {
                return;
            }

            Show();

            //현재값으로 게이지 변경
            progress.value = (float)(current - e.Count) / capacity;
            // The bar jumps to the level before the gain and, after a 2 s delay, tweens to the new
            // level. For example, current 60, gain 10 and capacity 100 jump to 0.5 and then rise
            // to 0.6.
            HOTween.To(progress, 1f, "value", (float)current / capacity, false, EaseType.EaseInCubic, 2f);
        }

        private void OnItemSpend(object sender, ItemEventArgs e)
        {
            // A spend updates only the label and does not fade the gauge in.
            if (!Init(e.DataId, string.Empty))
            {
                return;
            }

            SetLabelCount();
        }

        /// <summary>
        /// 창고 라벨 갱신
        /// </summary>
        private void SetLabelCount()
        {
            SetText(warehouseId);
        }

        /// <summary>
        /// Chooses the label by house id and fills the localized "Warehouse.&lt;id&gt;" text with
        /// current and capacity. An id matching none of the three leaves every label unchanged.
        /// </summary>
        private void SetText(string houseId)
        {
            var format = string.Format("Warehouse.{0}", houseId);
            if (Define.MelvatorHouseId.Equals(houseId))
                labelCountMelvator.text = L.Format(format, current, capacity);
            else if (Define.StorageId.Equals(houseId))
                labelCountWare.text = L.Format(format, current, capacity);
            else if (Define.SpecialStorageId.Equals(houseId))
            {
                var tempFormat = L.Format(format, current, capacity);
                if (labelCountSpecialWare != null)
                    labelCountSpecialWare.text = tempFormat;
            }
        }

        private void SetLabelCountNoShow(string dataId, string warehouseId)
        {
            // A non-empty warehouse id is used as is; otherwise the warehouse is found from the
            // item id.
            string houseId = !string.IsNullOrEmpty(warehouseId) ? warehouseId : User.Instance.FindWarehouseId(dataId);
            if (string.IsNullOrEmpty(houseId))
            {
                return;
            }

            // Returns before current and capacity change if the warehouse or its level settings
            // are missing.
            if (User.Instance.Warehouse == null || !User.Instance.Warehouse.ContainsKey(houseId))
            {
                return;
            }

            WarehouseModel house = User.Instance.Warehouse[houseId];
            var expand = 0;

            //창고 레벨 데이터
            var settingData = ConstData.Instance.WarehouseSetting.Find(x =>
                x.FacilityId == houseId && x.Level == house.Level);
            if (settingData == null)
            {
                return;
            }

            //창고 확장 데이터
            if (User.Instance.WarehouseExpand != null &&
                User.Instance.WarehouseExpand.ContainsKey(houseId))
            {
                expand = User.Instance.WarehouseExpand[houseId];
            }

            //데이터 갱신
            current = house.GetTotalCount();
            // Capacity is the level's base capacity plus the expansion value, for example 100 + 20
            // = 120.
            capacity = settingData.Capacity + expand;

            //레이블 갱신
            SetText(houseId);
        }

        /// <summary>
        /// 창고 데이터 초기화, 데이터가 없으면 표시하지 않는다.
        /// </summary>
        /// <param name="itemId">아이템 ID</param>
        /// <param name="houseId">창고 ID</param>
        /// <returns>데이터가 없으면 false</returns>
        private bool Init(string itemId, string houseId)
        {
            // Here the item id is checked before the house id, the reverse of the order in
            // SetLabelCountNoShow.
            string currentId = !string.IsNullOrEmpty(itemId) ? User.Instance.FindWarehouseId(itemId) : houseId;
            if(string.IsNullOrEmpty(currentId))
            {
                return false;
            }

            // The special storage has no gauge: Init returns false for it, so earn, spend and
            // ShowAtStorageExpand do nothing for that warehouse.
            if (currentId == Define.SpecialStorageId)
            {
                return false;
            }

            //창고 데이터
            warehouse = User.Instance.Warehouse[currentId];
            int currentLevel = warehouse.Level;

            //창고 레벨 데이터
            var settingData = ConstData.Instance.WarehouseSetting.Find(x =>
                x.FacilityId == currentId && x.Level == currentLevel);
            if (settingData == null)
            {
                return false;
            }

            //창고 확장 데이터
            int expand = 0;
            if (User.Instance.WarehouseExpand.ContainsKey(currentId))
            {
                expand = User.Instance.WarehouseExpand[currentId];
            }

            //데이터 갱신
            current = warehouse.GetTotalCount();
            capacity = settingData.Capacity + expand;
            // The warehouse id doubles as the icon's sprite name.
            icon.spriteName = currentId;
            icon.MakePixelPerfect();
            // SetLabelCount later passes this id to SetText.
            warehouseId = currentId;

            //레이블 갱신
            labelCountMelvator.gameObject.SetActive(Define.MelvatorHouseId.Equals(warehouseId));
            labelCountWare.gameObject.SetActive(Define.StorageId.Equals(warehouseId));
            if (labelCountSpecialWare != null)
                labelCountSpecialWare.gameObject.SetActive(Define.SpecialStorageId.Equals(warehouseId));

            return true;
        }

        /// <summary>
        /// 창고 확장시 사용하는 함수
        /// </summary>
        /// <param name="houseId">창고 ID</param>
        public void ShowAtStorageExpand(string houseId)
        {
            // Looks up the warehouse by house id, fades the gauge in and writes the new capacity
            // into its label.
            if(!Init(string.Empty, houseId))
            {
                return;
            }

            Show();
            SetLabelCount();
        }

        /// <summary>
        /// 창고를 갱신한다.
        /// </summary>
        /// <param name="itemId">아이템 ID</param>
        /// <param name="isShowGauge">게이지 표시 여부</param>
        public void Refresh(string itemId, bool isShowGauge)
        {
            // With isShowGauge, it rewrites the label of the warehouse Init last set and ignores
            // itemId. Without it, it recomputes the label of the item's warehouse from user data.
            if (isShowGauge)
            {
                SetLabelCount();
            }
            else
            {
                SetLabelCountNoShow(itemId, string.Empty);
            }
        }
    }
}
