/*
 * Sets up the creature-point shop. In Start, four fixed point ids are paired by position with an
 * unlock level and a cash price from comma-separated settings and passed to the matching slot. Any
 * mismatch in counts closes the popup. The guide button opens the how-to-earn popup.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.small;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class MelvatorPointShopUI : UIBase
    {
        // ----------------------------------
        // public Prefab Method & Field
        // ----------------------------------
        public List<MelvatorPointShopSlot> Slot = null;

        // ----------------------------------
        // private Prefab Method & Field
        // ----------------------------------
        private List<string> dataId = null;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        void Start()
        {
            dataId = new List<string>
            {
                 "10700000"
                , "10700010"
                , "10700020"
                , "10700030"
            };

            // Defaults apply when a setting is unset; e.g. the default "10,20,40,80" gives the
            // second slot a price of 20.
            string unlockLevelValue = SettingData.GetSettingValue("MelvatorPointUnlockLevel", "15,15,15,15");
            string cashAmountValue = SettingData.GetSettingValue("MelvatorPointCashAmount", "10,20,40,80");

            if (unlockLevelValue == null || cashAmountValue == null)
            {
                OnClose();
                return;
            }

            string[] unlockLevelArray = unlockLevelValue.Split(',');
            string[] cashAmountArray = cashAmountValue.Split(',');

            // Both lists and the slot list must hold exactly one entry per id, or the popup closes
            // before any slot is filled.
            if (unlockLevelArray == null || unlockLevelArray.Length != dataId.Count ||
                cashAmountArray == null || cashAmountArray.Length != dataId.Count ||
                Slot == null || Slot.Count != dataId.Count)
            {
                OnClose();
                return;
            }

            for (int i = 0; i < Slot.Count; i++)
            {
                string dataId = this.dataId[i];
                int unlockLevel = 0;
                int cashAmount = 0;

                // An entry that fails to parse leaves 0, so that slot gets unlock level 0 or price
                // 0.
                int.TryParse(unlockLevelArray[i], out unlockLevel);
                int.TryParse(cashAmountArray[i], out cashAmount);

                Slot[i].Init(dataId, unlockLevel, cashAmount);
            }
        }

        public void OnShowGuide()
        {
            MelvatorPointInfoUI ui = UIManager.Instance.Open<MelvatorPointInfoUI>();
            if (ui != null)
            {
                ui.Init();
            }
        }
    }
}
