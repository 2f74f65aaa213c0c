// The start: options, coupon, ads, screenshots, push and cheat views, completed as their prefabs hold them.
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildOptionPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                // The settings: the double-tap switch, drawn on, whose tweens play from on to off, and the buttons to the language, coupon and succession windows.
                case "OptionUI":
                    BuildPopup(prefab);
                    var option = prefab.GetComponent("OptionUI");
                    var toggle = (Component)Get(option, "ToggleDoubleClickToUseCash");
                    var onBg = ((GameObject)Get(toggle, "OnBg")).AddComponent<TweenAlpha>();
                    onBg.gameObject.AddComponent<UISprite>();
                    onBg.to = 0f;
                    var knob = ((GameObject)Get(toggle, "Btn")).AddComponent<TweenPosition>();
                    knob.from = new Vector3(30f, 0f, 0f);
                    knob.to = new Vector3(-30f, 0f, 0f);
                    var off = ((GameObject)Get(toggle, "Off")).AddComponent<TweenScale>();
                    off.from = off.transform.localScale = Vector3.zero;
                    ((GameObject)Get(toggle, "On")).AddComponent<TweenScale>().to = Vector3.zero;
                    foreach (var tween in toggle.GetComponentsInChildren<UITweener>(true)) tween.enabled = false;
                    Wire(knob.gameObject, option, "OnToggleDoubleClickToUseCash");
                    foreach (var button in new[] { "Language", "Coupon", "Succession" })
                        Wire(Child(prefab, "Btn" + button), option, "On" + button);
                    Wire(Child(prefab, "BtnClose"), option, "OnClose");
                    break;
                // The languages: a flag for each, named by its locale, with a check on the current one.
                case "OptionLanguageUI":
                    BuildPopup(prefab);
                    var language = prefab.GetComponent("OptionLanguageUI");
                    var grid = ((Component)Get(language, "Grid")).gameObject;
                    foreach (GameObject placeholder in (System.Collections.IList)Get(language, "Flags")) Object.DestroyImmediate(placeholder);
                    var flags = Locales.Select(l => Child(grid, l)).ToList();
                    Set(language, "Flags", flags);
                    foreach (var flag in flags)
                    {
                        Child(flag, "Check").AddComponent<UISprite>();
                        Wire(flag, language, "OnSelect", flag);
                    }
                    Wire(Child(prefab, "BtnClose"), language, "OnClose");
                    break;
                // The coupon: the code's field, cleaned as it is typed and sent on submit or OK; the error line is hidden until an answer.
                case "OptionCouponUI":
                    BuildPopup(prefab);
                    var coupon = prefab.GetComponent("OptionCouponUI");
                    var input = (UIInput)Get(coupon, "InputChat");
                    input.onChange.Add(Call(coupon, "OnChangeText"));
                    input.onSubmit.Add(Call(coupon, "OnSubmit"));
                    ((Component)Get(coupon, "LabelError")).gameObject.SetActive(false);
                    Wire(Child(prefab, "BtnOk"), coupon, "OnSubmit");
                    Wire(Child(prefab, "BtnClose"), coupon, "OnClose");
                    break;
                case "OptionSuccessionUI":
                    BuildPopup(prefab);
                    Wire(Child(prefab, "BtnClose"), prefab.GetComponent("OptionSuccessionUI"), "OnClose");
                    break;
                // The screenshot menu: a button for each camera preset, and its close; the saved picture's preview closes too.
                case "ScreenshotUI":
                    BuildPopup(prefab);
                    foreach (var preset in new[] { "Base", "Area1", "Area2", "Entire" })
                        Wire(Child(prefab, "BtnPreset" + preset), prefab.GetComponent("ScreenshotUI"), "ScreenshotPreset" + preset);
                    Wire(Child(prefab, "BtnClose"), prefab.GetComponent("ScreenshotUI"), "OnClose");
                    break;
                case "ScreenshotReviewUI":
                    BuildPopup(prefab);
                    Wire(Child(prefab, "BtnClose"), prefab.GetComponent("ScreenshotReviewUI"), "OnClose");
                    break;
                // The test menu: a button for each of its commands (BtnReconnect for OnReconnect, BtnCash1000 for OnCash1000, BtnAllItem10 for AllItem10...).
                case "CheatUI":
                    BuildPopup(prefab);
                    var cheat = prefab.GetComponent("CheatUI");
                    foreach (var command in cheat.GetType().GetMethods().Where(m => m.DeclaringType == cheat.GetType() && m.ReturnType == typeof(void) && m.GetParameters().Length == 0))
                        Wire(Child(prefab, "Btn" + (command.Name.StartsWith("On") ? command.Name.Substring(2) : command.Name)), cheat, command.Name);
                    break;
                // The decoration test menu: a row for each decoration (a click selects it), the earn button, the old way's switch, close.
                case "CheatDecoUI":
                    BuildPopup(prefab);
                    var decoCheat = prefab.GetComponent("CheatDecoUI");
                    ListTemplate((Component)Get(decoCheat, "list"), "Melvator.UI.Slot.CheatDecoSlot");
                    Wire(Child(prefab, "BtnEarnDeco"), decoCheat, "EarnDeco");
                    Wire(Child(prefab, "BtnOld"), decoCheat, "CheckOld");
                    Wire(Child(prefab, "BtnClose"), decoCheat, "OnClose");
                    break;
                default: return false;
            }
            return true;
        }
    }
}
