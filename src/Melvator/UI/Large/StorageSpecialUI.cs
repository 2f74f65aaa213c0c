/*
 * Shows the contents of the special storage warehouse as a grid of item slots, with a label and a
 * fill slider for used versus total capacity. Start looks up the user's warehouse, its static
 * definition and the setting row for its current level, and stops without building anything if any
 * of them is missing. It then lists every containable item, sorts the list by count, and creates
 * one slot per entry in the same order. While the window is open, item-spend events lower the
 * listed counts and refresh the slots and the capacity display. OnCloseUI removes that
 * subscription and destroys the slots.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Farm = Melvator.Farm;
using GameEvent = Melvator.GameEvent;
using Model = Melvator.Model;
using Data = Melvator.Data;
using UI = Melvator.UI;
using Slot = Melvator.UI.Slot;
using Sound = Melvator.Sound;
using Effect = Melvator.Effect;
using small = Melvator.UI.small;
using Types = Melvator.Types;
using Util = Melvator.Util;

namespace Melvator.UI.Large
{
    public class StorageSpecialUI : UIBase
    {
        public UISlider Slider;         // スライダー
        public UILabel LabelCount;      // ラベル
        public UIGrid Grid;             // グリッド
        public GameObject SlotPrefab;   // スロットファイル
        public UIScrollView ScrollView; // スクロールビュー

        /// <summary>
        /// One entry per grid slot, in the same order, because UpdateItem pairs grid child i with
        /// storage[i]; it stays null when Start exits early.
        /// </summary>
        private List<Struct.DataInfo> storage;
        private Model.WarehouseModel warehouseModel;
        /// <summary>
        /// The setting row for the warehouse's current level; only its Capacity is read, as the
        /// slider and label denominator.
        /// </summary>
        private Data.WarehouseSettingData warehouseSettingData;

        public override void OnBackBtn()
        {
            this.Close();
        }

        public override void OnCloseUI()
        {
            GameEvent.GameEvent.ItemSpend -= this.OnItemSpend;

            // Destroy takes effect at the end of the frame, so childCount does not shrink while
            // this loop runs and every child is reached.
            for (int i = 0; i < this.Grid.transform.childCount; i++)
            {
                GameObject.Destroy(this.Grid.transform.GetChild(i).gameObject);
            }
        }

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        private void Start()
        {
            // Each of the three lookups below ends Start silently, leaving an empty grid, an unset
            // label and no event subscription.
            if (!Farm.User.Instance.Warehouse.TryGetValue(Define.SpecialStorageId, out this.warehouseModel))
            {
                return;
            }

            Data.WarehouseData warehouseData;
            if (!Data.ConstData.Instance.Warehouse.TryGetValue(Define.SpecialStorageId, out warehouseData))
            {
                return;
            }

            this.warehouseSettingData = Data.ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == Define.SpecialStorageId && x.Level == this.warehouseModel.Level);
            if (this.warehouseSettingData == null)
            {
                return;
            }

            // Subscribed only after every lookup has succeeded, so OnItemSpend never runs without
            // warehouseModel and warehouseSettingData.
            GameEvent.GameEvent.ItemSpend += this.OnItemSpend;

            this.storage = new List<Struct.DataInfo>();

            //被りがあるので注意
            //ここをコメントアウトしておけば、船以外の共通の素材Dataに従うので、外しちゃまずい。。
            foreach (var item in Data.ConstData.Instance.Item)
            {
                if (!warehouseData.ContainableItemTypes.Contains(item.Value.Type))
                {
                    continue;
                }

                string id = item.Key;

                //船用に。Mappingだけ表示しない
                if (Data.ConstData.Instance.ItemMapping.ContainsKey(id))
                {
                    continue;
                }

                // Count is the holding at the moment the window opens; after that, only spend
                // events change it.
                this.storage.Add(new Struct.DataInfo
                {
                    ObjectType = Types.ObjectType.Item,
                    DataId = id,
                    Count = Farm.User.Instance.GetItemCount(id)
                });
            }

            // Sorts by count in descending order; List.Sort is not stable, so items with equal
            // counts can end up in any order.
            this.storage.Sort((x, y) =>
            {
                if (x.Count > y.Count)
                {
                    return -1;
                }
                else if (x.Count < y.Count)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });

            for (int index = 0, count = this.storage.Count; index < count; index++)
            {
                // Slots are created in sorted order, so the child index of each slot equals its
                // index in storage.
                GameObject slotObject = NGUITools.AddChild(this.Grid.gameObject, this.SlotPrefab);
                slotObject.SetActive(true);

                var itemSlot = slotObject.GetComponent<Slot.RoadSideItemSlot>();
                itemSlot.SetItemSlot(index, this.storage[index], 0.8f);
            }

            int totalCount = this.warehouseModel.GetTotalCount();
            int capacity = this.warehouseSettingData.Capacity;
            // The localisation key is "Warehouse." followed by the warehouse id, formatted with
            // the used count and the capacity.
            this.LabelCount.text = L.Format (string.Format("Warehouse.{0}", Define.SpecialStorageId), totalCount, capacity);

            float value = (float)totalCount / (float)capacity;
            // The slider starts at a random point within 0.1 of the true ratio and bounces to it
            // over 1.2 seconds; for 30 used of 100 it starts between 0.2 and 0.4 and settles at
            // 0.3.
            this.Slider.value = UnityEngine.Random.Range(value - 0.1f, value + 0.1f);
            HOTween.To(this.Slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);

            Sound.SoundManager.Instance.PlaySound (@"tap_specialstorage.ogg", Sound.SoundType.E_EFFECT_TYPE);

            //  ちょっと移動させる。
            this.StartCoroutine(this.GridCoroutine());
        }

        /// <summary>
        /// Only the first entry with a matching DataId is lowered, in place; spends of unlisted
        /// items still refresh the label and the slider.
        /// </summary>
        private void OnItemSpend(object sender, GameEvent.ItemEventArgs e)
        {
            if (this.storage != null)
            {
                foreach (var inventory in this.storage)
                {
                    if (inventory.DataId == e.DataId)
                    {
                        inventory.Count -= e.Count;
                        break;
                    }
                }
            }

            this.UpdateItem();
        }

        /// <summary>
        /// Rewrites every slot from storage by child index and re-tweens the slider from its
        /// current value, with no random jitter.
        /// </summary>
        private void UpdateItem()
        {
            for (int i = 0; i < this.Grid.transform.childCount; i++)
            {
                var itemSlot = this.Grid.transform.GetChild(i).GetComponent<Slot.RoadSideItemSlot>();
                if (itemSlot != null)
                {
                    itemSlot.SetItemSlot(i, this.storage[i], 0.8f);
                }
            }

            int totalCount = this.warehouseModel.GetTotalCount();
            int capacity = this.warehouseSettingData.Capacity;
            this.LabelCount.text = L.Format (string.Format("Warehouse.{0}", Define.SpecialStorageId), totalCount, capacity);

            float value = (float)totalCount / (float)capacity;
            HOTween.To(this.Slider, 1.2f, "value", value, false, EaseType.EaseOutBounce, 0f);
        }

        /// <summary>
        /// Waits one frame so the grid sees the newly added children before Reposition, then
        /// another so the scroll view resets against the laid-out grid.
        /// </summary>
        private IEnumerator GridCoroutine()
        {
            yield return null;

            this.Grid.Reposition();

            yield return null;

            this.ScrollView.ResetPosition();
        }
    }
}
