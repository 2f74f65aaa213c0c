/*
 * Lists the player's creatures that can go on an adventure, or shows an empty-state label when
 * there are none, and passes the picked facility key back to the caller. Show filters the user's
 * creatures by their facility and their const data and keeps the surviving keys in objectId. The
 * scroll list then calls SetSlot for each index it draws. OnSelect runs the caller's callback and
 * then closes through the close callback. The two navigation handlers send the player either to
 * the creature home or to the shop.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class MelvatorSelectUI : UIBase
    {
        public delegate void DelegateCallback(string objectId);
        public delegate void CloseUIDelegateCallback(UIBase obj);


        public GameObject LabelNoMelvator;
        public ScrollList List;

        DelegateCallback callback;
        CloseUIDelegateCallback closeUICallback;

        /// <summary>
        /// Facility keys of the eligible creatures. A ScrollList index maps directly into this
        /// list.
        /// </summary>
        List<string> objectId;
        SkillType targetType;


        public void Close()
        {
            if (closeUICallback != null)
                closeUICallback(this);
        }

        public void Show(SkillType targetType, DelegateCallback callback, CloseUIDelegateCallback closeUICallback)
        {
            this.targetType = targetType;
            this.callback = callback;
            this.closeUICallback = closeUICallback;

            // When the user has no creatures, objectId stays null and the check below treats null
            // the same as an empty list.
            if (User.Instance.Qltons != null && User.Instance.Qltons.Count > 0)
            {
                objectId = new List<string>();

                foreach (var pair in User.Instance.Qltons)
                {
                    var userMelvator = pair.Value;
                    if (userMelvator == null)
                        continue;

                    // Creatures and facilities share the same key. A creature is skipped when it
                    // has no facility or when that facility is stored.
                    if (!User.Instance.Facility.ContainsKey(pair.Key))
                        continue;

                    var facility = User.Instance.Facility[pair.Key];

                    if (facility.IsStored)
                        continue;

                    // Const data is matched on both DataId and level, so a creature whose level
                    // has no row is skipped.
                    var data = ConstData.Instance.Qltons.Find((x) => x.DataId == userMelvator.DataId && x.Level == (int)userMelvator.Level);
                    if (data == null)
                        continue;

                    if (data.Type != SkillType.Adv)
                        continue;

                    objectId.Add(pair.Key);
                }
            }

            bool hasNotQltons = (objectId == null) || !(objectId.Count > 0);
            LabelNoMelvator.SetActive(hasNotQltons);

            if (!hasNotQltons)
            {
                // Init gets the item count and SetSlot, which it calls back with each item and its
                // index into objectId.
                List.Init(objectId.Count, SetSlot);
            }
        }

        public void SetSlot(ScrollListItem item, int index)
        {
            var slot = item as MelvatorSelectSlot;
            // Items that are not a MelvatorSelectSlot are ignored.
            if (slot == null)
                return;

            slot.SetSlot(this, index, objectId[index], targetType);
        }

        public void OnSelect(string objectId)
        {
            // The selection callback runs before Close, so the caller sees the choice while this
            // UI is still registered.
            if (callback != null)
                callback(objectId);

            Close();
        }

        public void OnShowMelvatorHome()
        {
            FacilityModel model;
            // The home only counts once it reaches level 1. Below that, the camera pans to the
            // factory placed on the terrain, and nothing happens if none is placed.
            bool hasMelvatorHome = (User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out model) && model.Level >= 1);
            if (!hasMelvatorHome)
            {
                var facility = Melvator.Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
                if (facility == null)
                    return;

                UIManager.Instance.CloseAll();
                MainCamera.Instance.MoveTo(facility.transform.position);
            }
            else
            {
                UIManager.Instance.CloseAll();
                UIManager.Instance.Open<MelvatorListUI>().Show();
            }
        }

        public void OnShowShop()
        {
            UIManager.Instance.CloseAll();
            FarmUI.Instance.bottom.ShowShop(ShopType.Melvator);
        }
    }
}
