/*
 * Debug screen that lists every facility of type Deco, lets the user filter ids by substring and
 * select several, then sends the selected ids in one EarnDeco cheat action and closes. Slots
 * change the selection through SelectedDecoIds, and a long press acts through EarnDecoCheat or
 * through the old-way mode set by IsOld. Scroll position and the IsOld flag are static, so they
 * outlive closing and reopening the screen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Debug;
using Melvator.Log;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class CheatDecoUI : UIBase
    {
        private static Vector3 scrollPos = Vector3.zero;
        private static bool isOld = false;
        public bool IsOld
        {
            get { return isOld; }
            set
            {
                // Setting the flag also updates the check icon, so the toggle and its indicator
                // stay in sync.
                isOld = value;
                if (OldWayCheckIcon != null)
                {
                    OldWayCheckIcon.SetActive(isOld);
                }
            }
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            scrollPos = list.transform.localPosition;
            UIManager.Instance.Close(this);
        }

        public ScrollList list;
        public List<string> SelectedDecoIds;
        public GameObject OldWayCheckIcon;
        List<string> decoIds;
        List<string> searchData;
        IEnumerator Start()
        {
            decoIds = new List<string>();
            searchData = new List<string>();
            // Selection is reset on every Start, even though scroll position and IsOld persist.
            SelectedDecoIds = new List<string>();

            if (OldWayCheckIcon != null)
            {
                OldWayCheckIcon.SetActive(IsOld);
            }
            
            var data = ConstData.Instance.Facility;
            foreach (KeyValuePair<string, FacilityData> x in data)
            {
                if (x.Value.Type == FacilityType.Deco)
                {
                    decoIds.Add(x.Key);
                }
            }
            list.Init(decoIds.Count, InitSlot);

            yield return null;
            // Waits a frame after list.Init before springing back to the position saved by
            // OnClose; a saved y of 0 skips the restore.
            if (scrollPos.y != 0)
                SpringPanel.Begin(list.gameObject, scrollPos, 10f);
        }
        private void InitSlot(ScrollListItem item, int index)
        {
            // Assumes the list's items are CheatDecoSlot. The check icon mirrors whether the id is
            // currently selected, so selections still show after the list is rebuilt.
            var slot = item as CheatDecoSlot;

            slot.DecoId = decoIds[index];
            if (slot.Checkicon != null)
            {
                slot.Checkicon.gameObject.SetActive(SelectedDecoIds.Contains(slot.DecoId));
            }
        }
        public void SearchDecoById(UILabel input)
        {
            input.text = input.text.Trim();
            StartCoroutine(Search(input.text));
        }
        private IEnumerator Search(string by)
        {
            // Plain substring match on the id; an empty query matches every id, since IndexOf of
            // an empty string returns 0. The list is rebuilt with SearchInitSlot, which reads from
            // searchData instead of decoIds.
            searchData = decoIds.Where(x => x.IndexOf(by) != -1).ToList();
            list.Init(searchData.Count, SearchInitSlot);
            yield return null;
        }
        private void SearchInitSlot(ScrollListItem item, int index)
        {
            var slot = item as CheatDecoSlot;

            slot.DecoId = searchData[index];
            if (slot.Checkicon != null)
            {
                slot.Checkicon.gameObject.SetActive(SelectedDecoIds.Contains(slot.DecoId));
            }
        }
        
        public void EarnDeco()
        {
            StartCoroutine(EarnDecoCheat());
        }

        public IEnumerator EarnDecoCheat(string decoId = null)
        {
            // A single id from a slot's long press is added to the current selection, and all
            // selected ids are then sent together.
            if (!string.IsNullOrEmpty(decoId))
            {
                SelectedDecoIds.Add(decoId);
            }

            UIManager.Instance.ShowIndicator();
            yield return new ActionHelper<ResponseBase>(new CheatAction(User.Instance.Context, CheatAction.CheatType.EarnDeco, SelectedDecoIds.ToArray()) { GameObject = gameObject }, false).StartCoroutine();
            UIManager.Instance.HideIndicator();

            OnClose();
        }

        public void CheckOld() {
            IsOld = !IsOld;
        }
    }
}
