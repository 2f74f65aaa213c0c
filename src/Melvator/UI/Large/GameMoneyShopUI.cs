/*
 * Shows a shop of game-money packs and starts their purchase. OpenGameMoneyShop opens the panel
 * through UIManager only when SystemOption.EnableFreeGameMoneyShop is set. It then fills the
 * balance label and binds each CashShopSlot child to one entry of
 * ConstData.Instance.GameMoneyShop. A slot click reads the product id stored on that slot and
 * passes it to PurchaseUIUtils.TryPurchase. On success it shows a completion alert, raises an earn
 * event for the slot's total amount and refreshes the balance.
 */
using System.Collections.Generic;
using UnityEngine;

using Melvator.Action;
using Melvator.Farm;
using Melvator.Data;
using Melvator.IAP;
using Melvator.Response;

using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    public class GameMoneyShopUI : UIBase
    {
        public UILabel labelGameMoneyCount;

        void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        /// <summary>
        /// Returns null both when the shop flag is off and when UIManager.Open yields nothing, so
        /// callers must check the result before using it.
        /// </summary>
        public static GameMoneyShopUI OpenGameMoneyShop(UIManager.UICloseCallback callback = null)
        {
            if (SystemOption.EnableFreeGameMoneyShop == false)
                return null;

            GameMoneyShopUI part = UIManager.Instance.Open<GameMoneyShopUI>(callback);
            if (part != null)
            {
                part.ShowGameMoneyShop();
            }
            return part;
        }

        void ShowGameMoneyShop()
        {
            if (SystemOption.EnableFreeGameMoneyShop == false)
                return;

            UpdateGameMoney();
            
            InitSlot();
        }
        public void UpdateGameMoney()
        {
            if (labelGameMoneyCount != null)
                labelGameMoneyCount.text = User.Instance.Info.GameMoney.ToString();
        }

        /// <summary>
        /// Slots and data entries are paired by position: the idx-th non-null entry goes to the
        /// idx-th slot. Because idx only advances when a slot is filled, null entries leave no
        /// gaps. Entries beyond the slot count are dropped.
        /// </summary>
        void InitSlot()
        {
            CashShopSlot[] slots = GetComponentsInChildren<CashShopSlot>();

            int idx = 0;

            foreach (KeyValuePair<string, GameMoneyShopData> kvp in ConstData.Instance.GameMoneyShop)
            {
                var data = kvp.Value;
                if ( data == null )
                    continue;
                
                if (idx >= slots.Length)
                    break;

                var slot = slots[idx];
                if (slot == null)
                    break;

                // The event lookup uses the slot position before idx is incremented below, so slot
                // 0 asks about event index 0.
                bool isEvent = User.Instance.EventState.IsOpenEvent(global::Melvator.Types.EventType.GameMoneyEvent, idx);
                if (slot.EventIcon != null) {
                    slot.EventIcon.SetActive(isEvent);
                }
                
                slot.productId = data.ProductId;
                slot.index = idx++;
                slot.labelPrice.text = ProductManager.Instance.GetPriceStr(data.ProductId);
                slot.labelCount.text = string.Format ("{0}", data.GameMoney);
                slot.labelBonus.gameObject.SetActive (data.BonusGameMoney > 0);
                if (data.BonusGameMoney > 0) 
                {
                    slot.labelBonus.text = string.Format ("+{0}", data.BonusGameMoney);
                }
                // Total granted amount: GameMoney 100 with BonusGameMoney 20 gives 120, which
                // OnSlotClick reports in its earn event.
                slot.amount = data.GameMoney + data.BonusGameMoney;
            }
        }
        
        public void OnSlotClick(GameObject go)
        {
            // Purchases are refused entirely while SystemOption.IsChinaBuild is set.
            if (SystemOption.IsChinaBuild) {
                return;
            }

            if (go == null)
                return;
            
            CashShopSlot slot = go.GetComponent<Melvator.UI.Slot.CashShopSlot>();
            if (slot == null)
                return;

            PurchaseUIUtils.TryPurchase(this, slot.productId, (ResponseBase successResponse) =>
            {
                PurchaseUIUtils.ShowAlertUI(L.Get("Purchase.Complete"), new EventDelegate(() => {
                    // The login confirmation is shown only when the completion alert's delegate
                    // runs, and it receives OnClose as its callback.
                    PurchaseUIUtils.ShowConfirmLoginUI(OnClose);
                }));

                User.Instance.EventEarnCurrency(slot.gameObject, "10100000", slot.amount, true);
                UpdateGameMoney();
                IgaworksUnity.IgaworksUnityWrapper.Adbrix.buy(slot.productId);
            }, null);
        }
    }
}
