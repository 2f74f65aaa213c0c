/*
 * One row of the deco cheat list. Assigning DecoId sets its icon and name, and a click toggles the
 * id in the parent CheatDecoUI's selection. Holding for 0.7 seconds either places a temporary
 * facility in old-way mode, or earns the selection and places the stored facility.
 */
using System.Collections;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class CheatDecoSlot : ScrollListItem
    {
        public UISprite icon;
        public UILabel label;
        public UISprite Checkicon;

        private string decoId;
        private CheatDecoUI parent;
        private const string CoroutineBuild = "Build";

        public string DecoId
        {
            get { return decoId; }
            set
            {
                decoId = value;
                if (!UIHelper.SetDecoIcon(icon, decoId))
                {
                    // Ids with no deco icon get the item icon red1 at 0.6 scale instead.
                    UIHelper.SetItemIcon(icon, "red1", 0.6f);
                }

                label.text = L.Facility(decoId);
            }
        }

        public void Start()
        {
            parent = GetComponentInParent<CheatDecoUI>();
        }
        private void OnClick() {
            if (parent == null) { return; }
            if (parent.IsOld) { return; }
            // The icon is set from membership before the list changes, so its new state matches
            // the toggle that follows.
            if (Checkicon != null) {
                Checkicon.gameObject.SetActive(!parent.SelectedDecoIds.Contains(decoId));
            }
            if (parent.SelectedDecoIds.Contains(decoId))
            {
                parent.SelectedDecoIds.Remove(decoId);
            }
            else
            {
                parent.SelectedDecoIds.Add(decoId);
            }
        }
        void OnPress(bool state)
        {
            if (state)
            {
                // Started by name so that releasing the press can stop it by the same name; a
                // release before 0.7 seconds cancels the build.
                StartCoroutine(CoroutineBuild);
            }
            else
            {
                StopCoroutine(CoroutineBuild);
            }
        }

        private IEnumerator Build()
        {
            yield return new WaitForSeconds(0.7f);
            if (parent.IsOld)
            {
                Farm.Farm.Instance.CreateTempFacility(decoId);
                if (parent != null)
                {
                    parent.OnClose();
                }
            }
            else {
                // Waits for the cheat request, which adds this id to the selection, sends all
                // selected ids and closes the parent. The facility is placed only if the user then
                // has it stored.
                yield return StartCoroutine(parent.EarnDecoCheat(decoId));

                string objectId;
                FacilityModel facility;
                if (User.Instance.TryGetStoredFacility(decoId, out objectId, out facility))
                {
                    Farm.Farm.Instance.CreateFacility(objectId, facility);
                    FarmUI.Instance.bottom.Hide();
                }
            }
        }
    }
}
