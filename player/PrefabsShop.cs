// The start: the market, roadside shop, storage, farm shop, cash and game money shops, completed as their prefabs hold them.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildShopPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                // The market: a slot to copy for each offer, whose box buys it; refresh, guide and close buttons.
                case "MarketUI":
                    BuildPopup(prefab);
                    var market = prefab.GetComponent("MarketUI");
                    var marketSlot = Add((GameObject)Get(market, "Slot"), "Melvator.UI.Slot.MarketSlot");
                    Wire(((Component)Get(marketSlot, "BtnBox")).gameObject, marketSlot, "OnSelectSlot");
                    marketSlot.gameObject.SetActive(false);
                    WireWith(Child(prefab, "BtnRefresh"), market, "OnRefreshList");
                    Wire(Child(prefab, "BtnGuide"), market, "OnGuide");
                    Wire(Child(prefab, "BtnClose"), market, "Close");
                    break;
                // The roadside shop: a slot to copy for each place, tapped to list, gather or empty it; the friends' shops and home.
                case "RoadSideShopUI":
                    BuildPopup(prefab);
                    var shop = prefab.GetComponent("RoadSideShopUI");
                    // The prefab holds no slots: they are made from the template as the shop loads.
                    var placeholders = (System.Collections.IList)Get(shop, "userShopSlot");
                    foreach (Component placeholder in placeholders) Object.DestroyImmediate(placeholder.gameObject);
                    placeholders.Clear();
                    var shopSlot = Add((GameObject)Get(shop, "Slot"), "Melvator.UI.Slot.RoadSideShopSlot");
                    Wire(shopSlot.gameObject, shopSlot, "OnSelectSlot");
                    // What a listing shows stands in its container, hidden while the place is empty.
                    var listing = ((GameObject)Get(shopSlot, "ContainerItem")).transform;
                    foreach (var part in new[] { "Icon", "LabelQuantity", "LabelPrice", "Sold", "LabelBuyer" })
                        shopSlot.transform.Find(part).SetParent(listing, false);
                    ((GameObject)Get(shopSlot, "Sold")).SetActive(false);
                    shopSlot.gameObject.SetActive(false);
                    ((GameObject)Get(shop, "SlotAddByFollow")).SetActive(false);
                    ((GameObject)Get(shop, "buyCountObject")).SetActive(false);
                    ((Component)Get(shop, "toolTip")).gameObject.SetActive(false);
                    Wire(((Component)Get(shop, "btnReturnHome")).gameObject, shop, "OnClickReturn");
                    Wire(((Component)Get(shop, "btnLeftFriend")).gameObject, shop, "OnClickLeftFriend");
                    Wire(((Component)Get(shop, "btnRightFriend")).gameObject, shop, "OnClickRightFriend");
                    Wire(Child(prefab, "BtnClose"), shop, "OnBackBtn");
                    break;
                // Listing an item: a tab per storage (named by its id), the rows of what it holds, the amount's and the price's - and +, the advertisement and entry buttons.
                case "RoadSideShopSelectUI":
                    BuildPopup(prefab);
                    var select = prefab.GetComponent("RoadSideShopSelectUI");
                    var tab = (GameObject)Get(select, "DefaultTab");
                    tab.name = "02000001";
                    foreach (var storageTab in new[] { tab, Child(tab.transform.parent.gameObject, "02000002") })
                        storageTab.AddComponent<UIToggle>().onChange.Add(new EventDelegate((MonoBehaviour)select, "OnTabClicked", storageTab));
                    var row = (GameObject)Get((Component)Get(select, "List"), "TemplatePrefab");
                    Add(row, "Melvator.UI.Slot.RoadSideItemSlot");
                    WireWith(row, select, "OnClickItem");
                    row.SetActive(false);
                    BuildChangeButtons(select, "AmountBtnMinus", "AmountBtnPlus", "PriceBtnMinus", "PriceBtnPlus");
                    Wire(((Component)Get(select, "BtnEntry")).gameObject, select, "OnEntry");
                    Wire((GameObject)Get(select, "BtnAdvertise"), select, "OnAdvertiseClick");
                    Wire((GameObject)Get(select, "BtnAdvertiseCash"), select, "OnAdvertiseByCash");
                    Wire(Child(prefab, "BtnClose"), select, "OnBackBtn");
                    break;
                // The storage: a slot to copy for each item it holds, tapped to sell it; the materials the next level needs, each with its buy button; extend and info.
                case "StorageUI":
                    BuildPopup(prefab);
                    var storage = prefab.GetComponent("StorageUI");
                    var itemSlot = (GameObject)Get(storage, "SlotPrefab");
                    var item = Add(itemSlot, "Melvator.UI.Slot.RoadSideItemSlot");
                    Wire(itemSlot, storage, "OnSelectItem", ((Component)Get(item, "Icon")).gameObject);
                    itemSlot.SetActive(false);
                    var material = Add(Child((GameObject)Get(storage, "materials"), "Material"), "Melvator.UI.Slot.MaterialSlot");
                    var buy = (UIButton)Get(material, "btnBuy");
                    buy.transform.SetParent(((GameObject)Get(material, "buy")).transform, false);
                    buy.onClick.Add(new EventDelegate((MonoBehaviour)storage, "OnBuy", ((Component)Get(material, "icon")).gameObject));
                    Wire(((Component)Get(storage, "btnExtend")).gameObject, storage, "OnBtn");
                    Wire((GameObject)Get(storage, "InfoButton"), storage, "OpenExtendMaterialInfoUI");
                    Wire(Child(prefab, "BtnClose"), storage, "Close");
                    break;
                // The special storage: a slot to copy for each material it holds; close.
                case "StorageSpecialUI":
                    BuildPopup(prefab);
                    var special = prefab.GetComponent("StorageSpecialUI");
                    var specialSlot = (GameObject)Get(special, "SlotPrefab");
                    Add(specialSlot, "Melvator.UI.Slot.RoadSideItemSlot");
                    specialSlot.SetActive(false);
                    Wire(Child(prefab, "BtnClose"), special, "Close");
                    break;
                // Where expansion materials come from: the fields and the happy seconds.
                case "ExtendMaterialInfoUI":
                    BuildPopup(prefab);
                    var sources = prefab.GetComponent("ExtendMaterialInfoUI");
                    Wire(((Component)Get(sources, "FieldBtn")).gameObject, sources, "MoveField");
                    Wire(((Component)Get(sources, "HappySecondBtn")).gameObject, sources, "HappySecond");
                    Wire(Child(prefab, "BtnClose"), sources, "Close");
                    break;
                // A full storage: expand it, or make room by selling at the roadside shop or the storage, or by orders and the board.
                case "AlertStorageExpandUI":
                    BuildPopup(prefab);
                    var full = prefab.GetComponent("AlertStorageExpandUI");
                    foreach (var way in new[] { "Npc", "AdvAirship", "Board", "RoadSide", "StorageSell", "Melvator" })
                        Wire(((Component)Get(full, "Goto" + way + "Btn")).gameObject, full, way == "RoadSide" ? "GotoRoadsideShop" : way == "StorageSell" ? "GotoStorage" : "Goto" + way);
                    Wire(((Component)Get(full, "LabelBtn")).gameObject, full, "OnClickBtn");
                    Wire(Child(prefab, "BtnClose"), full, "Close");
                    break;
                // The second set of factories asks before the buy; its buttons are wired by the window itself.
                case "BuySpecialFacilityUI":
                    BuildPopup(prefab);
                    break;
                // The green points: a deco that adds them beside a facility that uses them, each with the way to its shop; close.
                case "DPGreenPointInfoUI":
                    BuildPopup(prefab);
                    var points = prefab.GetComponent("DPGreenPointInfoUI");
                    Set(points, "DecoId", "90000001");
                    Set(points, "FacilityId", "04000004");
                    Wire((GameObject)Get(points, "BtnMoveLeft"), points, "OnMove");
                    Wire((GameObject)Get(points, "BtnMoveRight"), points, "OnMoveBuy");
                    Wire(Child(prefab, "BtnClose"), points, "Close");
                    break;
                // The small windows with a close button: the market's guide, the cash held, and the green points lacking (with the way to the shop).
                case "MarketGuideUI":
                case "OptionCashInfoUI":
                case "DPConfirmUI":
                    BuildPopup(prefab);
                    var window = prefab.GetComponent(prefab.name);
                    Wire(Child(prefab, "BtnClose"), window, prefab.name == "OptionCashInfoUI" ? "Close" : "OnClose");
                    if (prefab.name == "DPConfirmUI") Wire(Child(prefab, "BtnShop"), window, "OnShop");
                    break;
                // The cash shop and the game money shop: a slot for each product, whose tap buys it through the store; a close button.
                case "CashShopUI":
                case "CashShopEventUI":
                case "GameMoneyShopUI":
                    BuildPopup(prefab);
                    var products = prefab.GetComponent(prefab.name);
                    for (int i = 0; i < 3; i++)
                    {
                        var product = Add(Child(prefab, "Slot" + i), "Melvator.UI.Slot.CashShopSlot");
                        product.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate((MonoBehaviour)products, "OnSlotClick", product.gameObject));
                    }
                    Wire(Child(prefab, "BtnClose"), products, "OnClose");
                    // The event's shop: its info button, enabled once the window has scaled in, opens the special bonus.
                    if (prefab.name != "CashShopEventUI") break;
                    Wire(((Component)Get(products, "BtnInfo")).gameObject, products, "OnInfo");
                    prefab.GetComponent<TweenScale>().onFinished.Add(Call(products, "OnShowTweenScaleFinished"));
                    break;
                // The cash shop event's special bonus: a slot to copy for each reward; its shop button, enabled once the window has scaled in, and close.
                case "SpecialBonusUI":
                    BuildPopup(prefab);
                    var bonus = prefab.GetComponent("SpecialBonusUI");
                    var bonusSlot = (GameObject)Get(bonus, "slotPrefab");
                    Add(bonusSlot, "Melvator.UI.Slot.SpecialBonusSlot");
                    bonusSlot.SetActive(false);
                    prefab.GetComponent<TweenScale>().onFinished.Add(Call(bonus, "OnShowTweenScaleFinished"));
                    Wire(((Component)Get(bonus, "BtnOpenShop")).gameObject, bonus, "OpenCashShop");
                    Wire(Child(prefab, "BtnClose"), bonus, "Close");
                    break;
                default: return false;
            }
            return true;
        }

        // The barn's item sale, in the tooltip so that it closes with it: the amount's - and + buttons, held down to count on, and the sell button.
        static void BuildTooltipShop(Component floating)
        {
            var sale = (Component)Get(floating, "tooltipShop");
            sale.transform.SetParent(((Component)Get(floating, "tooltip")).transform, false);
            BuildChangeButtons(sale, "AmountBtnMinus", "AmountBtnPlus");
            Wire(((Component)Get(sale, "BtnSell")).gameObject, sale, "OnBtnSell");
            sale.gameObject.SetActive(false);
        }

        /// <summary>
        /// The window's - and + buttons (its Btns), named as its handler tells them apart: a finger put down on one starts
        /// changing the value, lifted stops it, as the prefab's event trigger does.
        /// </summary>
        static void BuildChangeButtons(Component target, params string[] names)
        {
            var buttons = (System.Collections.Generic.List<UIButton>)Get(target, "Btns");
            for (int i = buttons.Count - 1; i >= names.Length; i--) { Object.DestroyImmediate(buttons[i].gameObject); buttons.RemoveAt(i); }
            for (int i = 0; i < names.Length; i++)
            {
                var button = buttons[i].gameObject;
                button.name = names[i];
                var trigger = button.AddComponent<UIEventTrigger>();
                trigger.onPress.Add(Call(target, "OnChangeValuePress", button));
                trigger.onRelease.Add(Call(target, "OnChangeValueRelease"));
            }
        }

        /// <summary>A click runs the handler with the button itself, as a prefab's delegate keeps it, so a copy's button hands on itself.</summary>
        static void WireWith(GameObject button, Component target, string method)
        {
            var uiButton = button.GetComponent<UIButton>() ?? button.AddComponent<UIButton>();
            uiButton.onClick.Add(new EventDelegate((MonoBehaviour)target, method, button));
        }
    }
}
