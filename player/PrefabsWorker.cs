// The start: workers, gacha, laboratory, landmark, sticker book, treasure box, completed as their prefabs hold them.
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildWorkerPrefab(GameObject prefab)
        {
            // A farm building's prefab is named after its data id and level ("17000001_1").
            switch (prefab.name.Split('_')[0])
            {
                // The marker over the gacha house when a new gacha has opened.
                case "GachaIndicator": Add(prefab, "Melvator.UI.Screen.FacilityIndicator"); return true;
                // The gacha house, whose shop keeper (an NPC) waits for the draws.
                case "17000001": Add(prefab, "Melvator.Farm.Gacha.GachaManager"); return true;
                case "GachaUI": BuildGacha(prefab); return true;
                case "GachaCheckBuyUI":
                    var check = prefab.GetComponent("GachaCheckBuyUI");
                    foreach (var button in new[] { "BuyWithCash", "BuyWithTicket" })
                        ((UIButton)Get(check, button)).onClick.Add(Call(check, "OnGachaBuy"));
                    Wire(Child(prefab, "BtnClose"), check, "OnClose");
                    return true;
                case "GachaCheckBuyManyUI":
                    var checkMany = prefab.GetComponent("GachaCheckBuyManyUI");
                    Wire(Child(prefab, "BtnBuy"), checkMany, "OnGachaBuy");
                    Wire(Child(prefab, "BtnClose"), checkMany, "OnClose");
                    return true;
                // A draw's result, one or many: the fireworks, another draw, back to the farm (or to the decorations).
                case "GachaResultUI":
                case "GachaResultManyUI":
                    var result = prefab.GetComponent(prefab.name);
                    foreach (GameObject firework in (GameObject[])Get(result, "FireWork")) Add(firework, "EffectFirework");
                    foreach (var button in new[] { "BtnGachaByCash", "BtnGachaByTicket" })
                        if (Field(result, button) != null) Wire((GameObject)Get(result, button), result, "OnGacha");
                    Wire(Child(prefab, "BtnFarm"), result, "OnFarm");
                    if (prefab.name == "GachaResultUI") Wire(Child(prefab, "BtnInstall"), result, "OnInstall");
                    // A slot for each decoration a many draw gives.
                    else Keep((System.Collections.IList)Get(result, "Slot"), Melvator.Data.ConstData.Instance.Gacha.Max(g => g.Value.ManyCount));
                    return true;
                case "GachaAnim": BuildGachaAnimation(prefab); return true;
                // The treasure box: the question to open it for cash, and its reward.
                case "TreasureBoxUI":
                    var box = prefab.GetComponent("TreasureBoxUI");
                    Wire(Child(prefab, "BtnOpen"), box, "OnOpenBox");
                    Wire(Child(prefab, "BtnClose"), box, "OnClose");
                    return true;
                case "TreasureBoxResultUI": Wire(Child(prefab, "BtnOk"), prefab.GetComponent("TreasureBoxResultUI"), "OnClose"); return true;
                // A landmark: its info (exp up, or buy), the decorations from storage to give it, the question and the results.
                case "LandmarkInfoUI":
                    var info = prefab.GetComponent("LandmarkInfoUI");
                    foreach (var pair in new[] { "BtnExpUp:OnExpUp", "BtnClose:OnClose", "BtnGuide:OnClickGuide", "BtnBuy:OnBuy" })
                        Wire(Child(prefab, pair.Split(':')[0]), info, pair.Split(':')[1]);
                    return true;
                case "LandmarkExpUpUI":
                    var expUp = prefab.GetComponent("LandmarkExpUpUI");
                    var slot = Template((Component)Get(expUp, "list"), "Melvator.UI.Slot.LandmarkExpUpSlot");
                    Object.DestroyImmediate(((Component)Get(slot, "MainUI")).gameObject);
                    Set(slot, "MainUI", expUp);
                    Wire(Child(prefab, "BtnExpUp"), expUp, "OnExpUp");
                    Wire(Child(prefab, "BtnClose"), expUp, "Close");
                    return true;
                case "LandmarkExpUpConfirmUI":
                    var confirm = prefab.GetComponent("LandmarkExpUpConfirmUI");
                    Object.DestroyImmediate(((Component)Get(confirm, "MainUI")).gameObject);
                    Wire(Child(prefab, "BtnOk"), confirm, "OnConfirm");
                    Wire(Child(prefab, "BtnClose"), confirm, "OnClose");
                    return true;
                case "LandmarkExpUpResultUI":
                case "LandmarkLevelUpUI":
                    Wire(Child(prefab, "BtnOk"), prefab.GetComponent(prefab.name), "OnClose");
                    return true;
                // A worker on the farm: its body, named after its kind, and its animation.
                case "30001": Child(prefab, "Red1").AddComponent<Animator>(); return true;
                case "30002": Child(prefab, "Wing1").AddComponent<Animator>(); return true;
                // The worker's panel over the farm, its info (feed, reward, finish at once, level up) and its level up.
                case "MelvatorUI":
                    var panel = prefab.GetComponent("MelvatorUI");
                    foreach (var pair in new[] { "BtnShowInfo:OnShowInfo", "BtnLevelUp:OnLevelUp", "BtnFullExp:OnFullExp", "BtnFullEnergy:OnFullEnergy" })
                        Wire((GameObject)Get(panel, pair.Split(':')[0]), panel, pair.Split(':')[1]);
                    Wire(Child(prefab, "BtnList"), panel, "OnShowList");
                    return true;
                case "MelvatorInfoUI":
                    var workerInfo = prefab.GetComponent("MelvatorInfoUI");
                    foreach (var pair in new[] { "BtnReward:OnReward", "BtnInstantComplete:OnInstantComplete", "BtnLevelUp:OnLevelUp" })
                        Wire((GameObject)Get(workerInfo, pair.Split(':')[0]), workerInfo, pair.Split(':')[1]);
                    foreach (var pair in new[] { "BtnFeed:OnFeed", "BtnSkill:OnShowSkill", "BtnClose:Close" })
                        Wire(Child(prefab, pair.Split(':')[0]), workerInfo, pair.Split(':')[1]);
                    return true;
                case "MelvatorLevelUI":
                    var level = prefab.GetComponent("MelvatorLevelUI");
                    Wire(Child(prefab, "BtnLevelUp"), level, "OnLevelUp");
                    Wire(Child(prefab, "BtnClose"), level, "Close");
                    return true;
                case "MelvatorLevelUpConfirmUI":
                    var levelConfirm = prefab.GetComponent("MelvatorLevelUpConfirmUI");
                    Wire(Child(prefab, "BtnOk"), levelConfirm, "LevelUp");
                    Wire(Child(prefab, "BtnClose"), levelConfirm, "Close");
                    return true;
                case "MelvatorLevelUpUI":
                    var levelUp = prefab.GetComponent("MelvatorLevelUpUI");
                    foreach (GameObject firework in (GameObject[])Get(levelUp, "FireWork")) Add(firework, "EffectFirework");
                    Wire(Child(prefab, "BtnOk"), levelUp, "OnOk");
                    return true;
                case "MelvatorCheckCashUI":
                    var checkCash = prefab.GetComponent("MelvatorCheckCashUI");
                    Wire(Child(prefab, "BtnOk"), checkCash, "OnBuy");
                    Wire(Child(prefab, "BtnClose"), checkCash, "OnClose");
                    return true;
                // The workers' list: a row per worker (its info, store, install), and an empty row that opens the shop.
                case "MelvatorListUI":
                    var list = prefab.GetComponent("MelvatorListUI");
                    var row = Template((Component)Get(list, "List"), "Melvator.UI.Slot.MelvatorListSlot");
                    // A worker's row is in its Container, the empty row's count in ContainerEmpty: each shows alone.
                    var container = ((GameObject)Get(row, "Container")).transform;
                    foreach (Transform part in row.transform.Cast<Transform>().ToList())
                        if (part != container && part.name != "ContainerEmpty" && part.name != "ExclamationMarkObj")
                            part.SetParent(part.name.StartsWith("LabelMelvator") ? ((GameObject)Get(row, "ContainerEmpty")).transform : container);
                    foreach (var pair in new[] { "BtnFindMelvator:OnFindMelvator", "BtnInstall:OnInstall", "BtnStore:OnStore" })
                        Wire((GameObject)Get(row, pair.Split(':')[0]), row, pair.Split(':')[1]);
                    Wire((GameObject)Get(row, "Container"), row, "OnShowInfo");
                    Wire(((Component)Get(row, "IconSkill")).gameObject, row, "OnShowSkill");
                    Wire((GameObject)Get(row, "ContainerEmpty"), row, "OnShowShopMelvator");
                    Wire(Child(prefab, "BtnClose"), list, "Close");
                    return true;
                // The workers who can go on an adventure: a row per worker picks it; none, the way to the workers' home or the shop.
                case "MelvatorSelectUI":
                    var select = prefab.GetComponent("MelvatorSelectUI");
                    var pick = Template((Component)Get(select, "List"), "Melvator.UI.Slot.MelvatorSelectSlot");
                    Wire(pick.gameObject, pick, "OnSelect");
                    foreach (var pair in new[] { "BtnHome:OnShowMelvatorHome", "BtnShop:OnShowShop", "BtnClose:Close" })
                        Wire(Child(prefab, pair.Split(':')[0]), select, pair.Split(':')[1]);
                    return true;
                case "MelvatorSkillInfoUI": Wire(Child(prefab, "BtnClose"), prefab.GetComponent("MelvatorSkillInfoUI"), "OnClose"); return true;
                case "MelvatorWorkResultUI": Wire(Child(prefab, "BtnOk"), prefab.GetComponent("MelvatorWorkResultUI"), "OnClose"); return true;
                // The laboratory: its factories, a factory's upgrades, and the question that spends the jewels.
                case "LaboratoryUI":
                    var laboratory = prefab.GetComponent("LaboratoryUI");
                    Template((Component)Get(laboratory, "list"), "Melvator.UI.Slot.LaboratoryFacilitySlot");
                    Wire(Child(prefab, "BtnClose"), laboratory, "OnClose");
                    Wire(Child(prefab, "BtnGuide"), laboratory, "OpenGuideUI");
                    return true;
                case "LaboratoryUpgradeUI":
                    var upgrades = prefab.GetComponent("LaboratoryUpgradeUI");
                    var effect = (GameObject)Get(upgrades, "EffectPrefab");
                    effect.SetActive(false);
                    var effectSlot = Add(effect, "LaboratoryUpgradeSlot");
                    Object.DestroyImmediate(((Component)Get(effectSlot, "ParentUI")).gameObject);
                    Set(effectSlot, "ParentUI", upgrades);
                    ((UIButton)Get(effectSlot, "BtnUpgrade")).onClick.Add(Call(effectSlot, "OnUpgradeClicked"));
                    Wire(Child(prefab, "BtnClose"), upgrades, "OnClose");
                    return true;
                case "LaboratoryUpgradeConfirmUI":
                    var upgradeConfirm = prefab.GetComponent("LaboratoryUpgradeConfirmUI");
                    var price = (GameObject)Get(upgradeConfirm, "PricePrefab");
                    Child(price, "Icon").AddComponent<UISprite>();
                    Child(price, "Amount").AddComponent<UILabel>();
                    Wire(Child(prefab, "BtnUpgrade"), upgradeConfirm, "OnUpgradeClicked");
                    Wire(Child(prefab, "BtnClose"), upgradeConfirm, "OnClose");
                    return true;
                // The worker points' shop: one slot for each of the four kinds of point, bought with cash once unlocked.
                case "MelvatorPointShopUI":
                    var pointShop = prefab.GetComponent("MelvatorPointShopUI");
                    var slots = (System.Collections.IList)Get(pointShop, "Slot");
                    Keep(slots, 4);
                    foreach (Component pointSlot in slots) Wire((GameObject)Get(pointSlot, "Open"), pointSlot, "OnBuy");
                    Wire(Child(prefab, "BtnClose"), pointShop, "OnClose");
                    Wire(Child(prefab, "BtnGuide"), pointShop, "OnShowGuide");
                    return true;
                default: return false;
            }
        }

        /// <summary>Keeps the list's first entries, the placeholders past them destroyed.</summary>
        static void Keep(System.Collections.IList slots, int count)
        {
            while (slots.Count > count)
            {
                Object.DestroyImmediate(((Component)slots[count]).gameObject);
                slots.RemoveAt(count);
            }
        }

        /// <summary>The list's row, hidden in the prefab, carrying its slot script.</summary>
        static Component Template(Component list, string slot)
        {
            var template = (GameObject)Get(list, "TemplatePrefab");
            template.SetActive(false);
            return Add(template, slot);
        }

        // The gacha window: a banner per gacha opens its page, whose buttons draw (free, cash, ticket, many) and take the
        // complete reward (a decoration's slot answers its tap itself), and a tap on the page during the draw's animation moves it on.
        static void BuildGacha(GameObject prefab)
        {
            var gacha = prefab.GetComponent("GachaUI");
            foreach (Component slot in (System.Collections.IList)Get(gacha, "Slot"))
                Wire(slot.gameObject, slot, "OnShowDetail");
            var content = (Component)Get(gacha, "Content");
            foreach (var pair in new[] { "BtnByFree:ProcessGachaFree", "BtnByCash:BuyWithCash", "BtnByTicket:BuyWithTicket", "BtnByCashMany:BuyWithCashMany", "BtnGetCompleteReward:GetCompleteReward" })
                Wire((GameObject)Get(content, pair.Split(':')[0]), content, pair.Split(':')[1]);
            Wire(Child(content.gameObject, "AnimationSkip"), content, "SetGachaAnimSkipTrigger");
            Wire(Child(prefab, "BtnClose"), gacha, "OnClose");
        }

        // The draw's animation: its camera, the machine and the ball, and the fade at its end. Its controller moves the
        // ball to its last state (c03) once it is told to skip, the way the clip's transitions do.
        static void BuildGachaAnimation(GameObject prefab)
        {
            var camera = Child(prefab, "camera");
            camera.AddComponent<Animator>();
            var converter = Add(Child(camera, "converter"), "MayaCamera_Converter", false);
            if (converter != null) Set(converter, "_camera", Child(converter.gameObject, "_camera").AddComponent<Camera>());
            Child(prefab, "gacha_01").AddComponent<Animator>();
            Child(prefab, "Sphere_c01").AddComponent<Animator>().gameObject.AddComponent<GachaBallClip>();
            Child(prefab, "GachaFadeOut").AddComponent<TweenAlpha>();
        }

        /// <summary>The ball's animation controller: a skip ends its clip.</summary>
        class GachaBallClip : MonoBehaviour
        {
            void Update()
            {
                var animator = GetComponent<Animator>();
                if (animator.GetBool("SkipAnimation")) animator.Play("c03");
            }
        }
    }
}
