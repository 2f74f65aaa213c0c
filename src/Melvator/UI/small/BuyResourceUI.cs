/*
 * Prices the lacking materials in cash, lists them, and checks the total against the balance on
 * OK. The caller first picks a mode: SetInfo with an id and callbacks, SetInfo with a plain
 * action, or SetInfoWithoutAction; then Show fills the labels and wires the buttons. A short
 * balance sends the player to CashShopUI, and cancel or back runs every fail callback that was
 * set.
 */
using System.Collections.Generic;
using System.Text;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.small
{
    /// <summary>
    /// Offers the resources the player lacks for cash. With SetInfo the purchase runs as a
    /// BuyResourceAction and the caller's callback follows; with SetInfoWithoutAction the lacking
    /// materials are handed to the caller, whose own action pays for them.
    /// </summary>
    public class BuyResourceUI : UIBase
    {
        public delegate void CallbackDelegate(string dataId);
        public delegate void CallbackDelegateMaterial(Dictionary<string, int> material);

        public UILabel labelText;
        public UILabel labelCash;
        public UIButton btnOk;
        public UIButton btnCancel;

        /// <summary>
        /// Show overwrites this, so the list stored by SetInfoWithoutAction is replaced by whatever
        /// Show receives.
        /// </summary>
        private Dictionary<string, int> materials;
        private string reason;
        private string feature;
        private int totalCash;

        private string dataId;
        private CallbackDelegate okCallback;
        private CallbackDelegate failCallback;
        private System.Action okAction;
        private CallbackDelegateMaterial okMaterialCallback;
        private CallbackDelegateMaterial failMaterialCallback;
        /// <summary>
        /// Set only by SetInfoWithoutAction and never reset, so from then on every OK skips
        /// BuyResourceAction.
        /// </summary>
        private bool withoutAction;

        public void SetInfo(string dataId, CallbackDelegate okCallback, CallbackDelegate failCallback = null)
        {
            this.dataId = dataId;
            this.okCallback = okCallback;
            this.failCallback = failCallback;
        }

        public void SetInfo(System.Action okCallback)
        {
            this.okAction = okCallback;
        }

        public void SetInfoWithoutAction(Dictionary<string, int> material, CallbackDelegateMaterial okCallback, CallbackDelegateMaterial failCallback = null)
        {
            this.materials = material;
            this.okMaterialCallback = okCallback;
            this.failMaterialCallback = failCallback;
            this.withoutAction = true;
        }

        public void Show(string dataId, int count, string feature)
        {
            Show(new Dictionary<string, int> { { dataId, count } }, null, feature);
        }

        public void Show(Dictionary<string, int> materials, string reason, string feature)
        {
            this.materials = materials;
            // An empty reason reaches BuyResourceAction as null.
            this.reason = string.IsNullOrEmpty(reason) ? null : reason;
            this.feature = feature;

            StringBuilder text = new StringBuilder();
            // Rebuilt from zero on each Show; this is the sum OnOk checks. Example: counts 2 and 1
            // of materials costing 30 and 10 each give 70.
            totalCash = 0;
            foreach (KeyValuePair<string, int> material in materials)
            {
                totalCash += GetCashPrice(material.Key, material.Value);
                text.AppendLine(string.Format("{0} x{1}", L.Item(material.Key), material.Value));
            }
            // AppendLine ends every row with a newline; TrimEnd drops the last one.
            labelText.text = text.ToString().TrimEnd();
            labelCash.text = totalCash.ToString();

            // Clearing first keeps repeated Show calls from stacking handlers on the buttons.
            btnOk.onClick.Clear();
            btnOk.onClick.Add(new EventDelegate(OnOk));
            btnCancel.onClick.Clear();
            btnCancel.onClick.Add(new EventDelegate(OnCancel));
        }

        /// <summary>
        /// The cash price by the rules of BuyResourceAction.
        /// </summary>
        private static int GetCashPrice(string dataId, int count)
        {
            ItemData item;
            CurrencyData currency;
            // This id is priced on its whole count by Calculator.GameMoneyToCashValue rather than
            // per unit; items cost InstantCash times count, and any other id adds 0.
            if (dataId == "10100000")
                return Calculator.GameMoneyToCashValue(count);
            if (ConstData.Instance.Item.TryGetValue(dataId, out item))
                return item.InstantCash * count;
            if (ConstData.Instance.Currency.TryGetValue(dataId, out currency) && currency.Type == CurrencyType.MelvatorPoint)
            {
                // The index is the id's last two digits divided by ten, so the id must end in two
                // digits. With the default list, an id ending in 20 gives index 2 and 40 per unit;
                // one ending in 40 gives index 4, past the list, and costs 0.
                string[] pointCash = SettingData.GetSettingValue("MelvatorPointCashAmount", "10,20,40,80").Split(',');
                int index = int.Parse(dataId.Substring(dataId.Length - 2)) / 10;
                int cash = 0;
                if (index < pointCash.Length)
                    int.TryParse(pointCash[index], out cash);
                return cash * count;
            }
            return 0;
        }

        private void OnOk()
        {
            // Checked before either mode, so okMaterialCallback never runs when the total is
            // short.
            if (!User.Instance.CheckCurrency("10200000", totalCash))
            {
                Close();
                CashShopUI.OpenCashShop(null, feature);
                return;
            }

            if (withoutAction)
            {
                Close();
                if (okMaterialCallback != null)
                    okMaterialCallback(materials);
                return;
            }

            BuyResourceAction action = new BuyResourceAction(User.Instance.Context, materials, reason);
            action.GameObject = gameObject;
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action);
            // The dialog closes first, then okCallback and okAction each run if set.
            helper.StartCoroutine(response =>
            {
                Close();
                if (okCallback != null)
                    okCallback(dataId);
                if (okAction != null)
                    okAction();
                return true;
            }, response =>
            {
                // Only NotEnoughCash is handled here, reopening the cash shop; any other result
                // returns false.
                if (response.Result != ResultType.NotEnoughCash)
                    return false;
                Close();
                CashShopUI.OpenCashShop(null, feature);
                return true;
            });
        }

        private void OnCancel()
        {
            Close();
            // Both fail callbacks are tried, since either mode may have set one; failCallback gets
            // null when SetInfo never set an id.
            if (failCallback != null)
                failCallback(dataId);
            if (failMaterialCallback != null)
                failMaterialCallback(materials);
        }

        public override void OnBackBtn()
        {
            OnCancel();
        }

        private void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}
