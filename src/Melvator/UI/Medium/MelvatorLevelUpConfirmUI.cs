/*
 * Lists the materials a creature level-up costs and runs the level-up when confirmed. Init fills
 * one icon-and-count slot per material and ticks each slot the user can already afford. It also
 * stores the shortage map and the level-up callback. LevelUp goes through the resource purchase
 * popup when anything is short, or runs the callback straight away.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI.small;
using System.Collections.Generic;
using UnityEngine;


namespace Melvator.UI.Medium
{
    /// <summary>
    /// Popup UI - Confirm level up of Melvator
    /// </summary>
    public class MelvatorLevelUpConfirmUI : UIBase
    {
        // ----------------------------------
        // public Prefab Field
        // ----------------------------------
        public List<UISprite> IconLevelUpCost = null;
        public List<UILabel> LabelLevelUpCost = null;
        public List<GameObject> IconCheckCost = null;

        public GameObject IconCheckExp = null;

        public UIGrid GridLevelUpCost = null;


        // ----------------------------------
        // private Field
        // ----------------------------------
        private EventDelegate callback = null;
        private Dictionary<string, int> lackMaterial = null;


        public void Init(QltonsData dataNow, Dictionary<string, int> lackMaterial, bool isIconCheckExpActive, EventDelegate callback)
        {
            this.callback = callback;
            this.lackMaterial = lackMaterial;

            // Walks the label slots, not the materials: slot i shows only when material i exists,
            // so materials past the slot count are not displayed, and IconLevelUpCost needs at
            // least as many entries as LabelLevelUpCost.
            for (int i = 0; i < LabelLevelUpCost.Count; i++)
            {
                LabelLevelUpCost[i].gameObject.SetActive(i < dataNow.Materials.Count);

                if (i < dataNow.Materials.Count)
                {
                    string dataId = dataNow.Materials[i].DataId;
                    int count = dataNow.Materials[i].Count;

                    CurrencyData curData;
                    // Ids found in the currency table are checked as currency, with creature-point
                    // icons drawn at 0.55 scale; any other id is checked as a spendable item and
                    // drawn at full scale.
                    if (ConstData.Instance.Currency.TryGetValue(dataId, out curData))
                    {
                        float currencyScale = (curData.Type == Types.CurrencyType.MelvatorPoint) ? 0.55f : 1.0f;
                        UIHelper.SetItemIcon(IconLevelUpCost[i], dataId, currencyScale);

                        if (IconCheckCost != null && i < IconCheckCost.Count)
                        {
                            IconCheckCost[i].SetActive(User.Instance.CheckCurrency(dataId, count));
                        }
                    }
                    else
                    {
                        UIHelper.SetItemIcon(IconLevelUpCost[i], dataId, 1.0f);

                        if (IconCheckCost != null && i < IconCheckCost.Count)
                        {
                            IconCheckCost[i].SetActive(User.Instance.CheckSpendItem(dataId, count));
                        }
                    }

                    LabelLevelUpCost[i].text = string.Format("x {0}", count);
                }
            }

            if (IconCheckExp != null)
            {
                IconCheckExp.SetActive(isIconCheckExpActive);
            }

            if (GridLevelUpCost != null)
            {
                // Repositions after unused slots are hidden so the visible ones sit together in
                // the grid.
                GridLevelUpCost.Reposition();
            }
        }

        public void LevelUp()
        {
            // Not enough material - Open confirm ui
            if (lackMaterial != null && lackMaterial.Count > 0)
            {
                // Hands the shortage map to the purchase popup and registers LevelUpByCash with it
                // through SetInfo, so running the level-up callback is left to that popup instead
                // of happening here.
                BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
                if (ui != null)
                {
                    ui.Show(lackMaterial, "melvator_levelup", string.Empty);
                    ui.SetInfo(LevelUpByCash);
                }
                return;
            }

            // Level up by cash
            LevelUpByCash();
        }

        /// <summary>
        /// Runs the callback given to Init; with no callback it does nothing.
        /// </summary>
        private void LevelUpByCash()
        {
            if (callback != null)
            {
                callback.Execute();
            }
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
