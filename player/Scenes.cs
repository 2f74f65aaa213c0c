// The start: the game's scenes, built as the Unity player loads them from their scene files. Only the
// objects that the code expects (found by name or type, singletons, a script's references and the
// buttons wired to its handlers) are made; every other reference is a blank placeholder of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Build order: scene 0 (PreTitle) is where the game starts and restarts; it opens "Farm".</summary>
        public static readonly string[] Names = { "PreTitle", "Farm" };

        /// <summary>The locale names the game knows, as its language flags and title logos are named.</summary>
        static readonly string[] Locales = { "Korean", "Japanese", "English" };

        /// <summary>Completes the prefabs the game loads that are not named after their script, or whose widgets the code finds by type.</summary>
        public static void BuildPrefab(GameObject prefab)
        {
            switch (prefab.name)
            {
                case "RoadsideShopIndicator":
                case "MyHouseIndicator": Add(prefab, "Melvator.UI.Screen.FacilityIndicator"); break;
                case "FarmUIPreload": BuildFarmUI(prefab); break;
                case "UIManager": BuildUIManager(prefab); break;
                // The question whether push notices are wanted, answered by its two buttons.
                case "PushConfirmUI":
                    Wire(Child(prefab, "BtnOk"), prefab.GetComponent("PushConfirmUI"), "OnOk");
                    Wire(Child(prefab, "BtnReject"), prefab.GetComponent("PushConfirmUI"), "OnReject");
                    break;
                // The warning that a guest's farm is linked to no account; in its quit form (the back button on the farm) one button quits.
                case "WarningPlatformLinkUI":
                    var warning = prefab.GetComponent("WarningPlatformLinkUI");
                    Wire((GameObject)Get(warning, "BtnGoogleQuit"), warning, "OnGooglePlayConnect");
                    Wire(Child((GameObject)Get(warning, "ContainerQuit"), "BtnQuit"), warning, "OnQuit");
                    break;
                // The storage's marker turns its icon, a sprite, to face the storage.
                case "ExpandStorageIndicator": ((GameObject)Get(prefab.GetComponent("ExpandStorageIndicator"), "Icon")).AddComponent<UISprite>(); break;
                // The other windows and objects, each area's in its own file (Prefabs*.cs).
                default:
                    foreach (var build in new Func<GameObject, bool>[] { BuildHudPrefab, BuildFarmPrefab, BuildShopPrefab, BuildQuestPrefab, BuildFriendPrefab, BuildWorkerPrefab, BuildEventPrefab, BuildOptionPrefab, BuildAdvPrefab, BuildMonthlyQuestPrefab, BuildStickerPrefab })
                        if (build(prefab)) break;
                    break;
            }
        }

        // The windows' manager: its panel, the dim background that fades in, and the click on it that closes the top window.
        static void BuildUIManager(GameObject prefab)
        {
            prefab.AddComponent<UIPanel>();
            var manager = prefab.GetComponent("UIManager");
            if (manager == null) return;
            ((Component)Get(manager, "background")).gameObject.AddComponent<TweenAlpha>();
            ((UIButton)Get(manager, "backgroundClicker")).onClick.Add(Call(manager, "OnClose"));
        }

        // The farm screen: a panel that fades in, its menu toggle and world button drawn as sprites.
        static void BuildFarmUI(GameObject prefab)
        {
            prefab.AddComponent<UIPanel>();
            prefab.AddComponent<TweenAlpha>();
            var farmUI = Add(prefab, "Melvator.UI.Screen.FarmUI");
            if (farmUI == null) return;
            ((Component)Get(farmUI, "menu")).gameObject.AddComponent<UISprite>();
            var world = (GameObject)Get(farmUI, "WorldBtn");
            world.AddComponent<UISprite>();
            world.AddComponent<UIButton>();
            BuildHud(farmUI);
            BuildQuestList((Component)Get(farmUI, "questList"));
            BuildFriendFarmUI(farmUI);
        }

        public static void Build(string scene)
        {
            if (scene == "PreTitle") Add(new GameObject("PreTitle"), "Melvator.UI.PreTitle");
            else if (scene == "Farm") BuildFarm();
            else Debug.LogError("player: no scene named " + scene);
        }

        static void BuildFarm()
        {
            // The static objects come first: a loaded scene's objects all exist before any wakes, and the camera's Awake asks for them.
            var statics = new GameObject("StaticObjects");
            var staticObjects = Add(statics, "Melvator.Util.StaticObjects", false);
            if (staticObjects != null)
                foreach (var atlas in new[] { "ItemAtlas", "FacilityAtlas", "UIAtlas" })
                    Set(staticObjects, atlas, Child(statics, atlas).AddComponent<UIAtlas>());

            var uiRoot = new GameObject("UI Root");
            uiRoot.AddComponent<UIRoot>();
            var uiCamera = Child(uiRoot, "Camera");
            uiCamera.AddComponent<Camera>().orthographic = true;
            uiCamera.AddComponent<UICamera>();

            var mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
            mainCamera.transform.position = new Vector3(0f, 20f, -230f);
            mainCamera.transform.rotation = Quaternion.Euler(45f, 45f, 0f);
            var camera = mainCamera.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 3.7f;
            var cameraScript = Add(mainCamera, "Melvator.UnityUtils.MainCamera", false);
            if (cameraScript != null) Set(cameraScript, "zoomMaxOrthographicSize", 6f);

            // The farm's script is there from the start (actions ask it whether the farm is up); its world
            // waits inactive until the title has logged in and turns it on.
            var farm = new GameObject("Farm");
            var farmScript = Add(farm, "Melvator.Farm.Farm");
            // The roadside shop on the farm is a facility: its marker shows what has sold.
            if (farmScript != null)
            {
                BuildFarmWorld(farmScript);
                SetFacility((GameObject)Get(farmScript, "RoadsideShop"), "RoadsideShop");
                // The quest board shows its slots, and a tap on it opens the board quests.
                var board = (GameObject)Get(farmScript, "Board");
                Add(board, "Melvator.Farm.BoardQuestObject");
                // The mailbox: a tap opens the post, or takes in the box the pelican brought.
                Add((GameObject)Get(farmScript, "PostMail"), "Melvator.Farm.UIPost");
                SetFacility(board, "BoardQuest");
                // The ad board: a tap asks for a rewarded video.
                SetFacility(Child(farm, "Ads"), "Ads");
                // The pamphlet box: a tap opens the other players' ads.
                SetFacility(Child(farm, "Pamphlet"), "Pamphlet");
                // The NPC orders' place: a tap opens the orders.
                SetFacility(((Component)Get(farmScript, "NpcQuestManager")).gameObject, "NpcQuest");
                BuildAdvPlace(farmScript);
                // The grid is drawn as a mesh with its own material.
                ((GameObject)Get(farmScript, "Grid")).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
            }
            var world = Child(farm, "World");
            world.SetActive(false);

            if (staticObjects != null) Set(staticObjects, "FarmObj", world);

            BuildFloatingUI(Add(Child(uiRoot, "FloatingUI"), "Melvator.UI.FloatingUI.FloatingUI"));
            // The title is built inactive and woken once whole, as a loaded scene is.
            var title = Child(uiRoot, "Title");
            title.SetActive(false);
            BuildTitle(title);
            title.SetActive(true);
        }

        static void BuildTitle(GameObject go)
        {
            var title = Add(go, "Melvator.UI.Title");
            if (title == null) return;
            // The popups, the progress bar and the tester panel are closed until the title opens them.
            foreach (var name in new[] { "OptionUI", "PrefabPopup", "PolicyPopup", "LanguagePopup" })
                ((GameObject)Get(title, name)).SetActive(false);
            ((Component)Get(title, "progress")).gameObject.SetActive(false);
            Wire((GameObject)Get(title, "BtnGuestLoginByApple"), title, "LoginByGuest");
            Wire((GameObject)Get(title, "settingBtn"), title, "OnLoginSetting");

            var logo = Add((GameObject)Get(title, "title"), "Melvator.UI.TitleLogo", false);
            if (logo != null) Set(logo, "LogoTextures", Locales.Select(l => Child(logo.gameObject, l).AddComponent<UITexture>()).ToList());

            Add((GameObject)Get(title, "PrefabPopup"), "Melvator.UI.small.MainPopupUI");

            var policyGo = (GameObject)Get(title, "PolicyPopup");
            policyGo.AddComponent<TweenScale>();
            policyGo.AddComponent<TweenAlpha>();
            var policy = Add(policyGo, "Melvator.UI.small.PolicyPopupUI");
            if (policy != null)
            {
                Wire(((Component)Get(policy, "LabelBtnOk")).gameObject, policy, "OnAgree");
                Wire(Child(policyGo, "BtnUsePolicy"), policy, "OnClickUsePolicy");
                Wire(Child(policyGo, "BtnPrivacyPolicy"), policy, "OnClickPrivacyPolicy");
            }

            var languageGo = (GameObject)Get(title, "LanguagePopup");
            languageGo.AddComponent<TweenScale>();
            var language = Add(languageGo, "Melvator.UI.Large.LanguagePopupUI", false);
            if (language != null)
            {
                var grid = Child(languageGo, "Grid");
                Set(language, "Grid", grid.AddComponent<UIGrid>());
                var flags = Locales.Select(l => Child(grid, l)).ToList();
                Set(language, "Flags", flags);
                foreach (var flag in flags) Wire(flag, language, "OnSelect", flag);
            }

            BuildLoginSetting((GameObject)Get(title, "OptionUI"), title);
        }

        // The tester panel: server toggles, the guest id field and its buttons.
        static void BuildLoginSetting(GameObject go, Component title)
        {
            var setting = Add(go, "Melvator.UI.Large.LoginSettingUI");
            if (setting == null) return;
            Object.DestroyImmediate(((Component)Get(setting, "TitleUI")).gameObject);
            Set(setting, "TitleUI", title);
            foreach (var server in new[] { "QA", "Dev", "Local", "Auto" })
            {
                var toggle = (UIToggle)Get(setting, "Server" + server + "Btn");
                toggle.onChange.Add(Call(setting, "OnServer" + server, toggle.gameObject));
            }
            var uidLabel = (UILabel)Get(setting, "uidLabel");
            var uidInput = uidLabel.gameObject.AddComponent<UIInput>();
            uidInput.label = uidLabel;
            uidInput.onSubmit.Add(Call(setting, "OnChangeUid"));
            Wire(((Component)Get(setting, "UidNewBtn")).gameObject, setting, "OnNewUid");
            Wire(Child(go, "BtnCleanPlayerPrefs"), setting, "CleanPlayerPrefs");
            Wire(Child(go, "BtnCleanCache"), setting, "CleanCache");
            Wire(Child(go, "BtnClose"), setting, "OnClose", go);
        }

        /// <summary>Adds the project's component by its type name, with its references filled as a scene's are.</summary>
        static Component Add(GameObject go, string typeName, bool filled = true)
        {
            var type = Type.GetType(typeName + ", Assembly-CSharp");
            if (type == null)
            {
                Console.Error.WriteLine("player: {0} is not in the build; {1} goes without it", typeName, go.name);
                return null;
            }
            return filled ? StandIn.AddFilled(go, type) : go.AddComponent(type);
        }

        /// <summary>Gives a farm object the facility script of the given kind, as the farm's scene does.</summary>
        static void SetFacility(GameObject go, string kind)
        {
            var facility = Add(go, "Melvator.Farm.UIFacility", false);
            if (facility != null) Set(facility, "prefabType", Enum.Parse(Field(facility, "prefabType").FieldType, kind));
        }

        static GameObject Child(GameObject parent, string name)
        {
            var found = parent.transform.Find(name);
            if (found != null) return found.gameObject;
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        static FieldInfo Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        static object Get(Component target, string field) { return Field(target, field).GetValue(target); }
        static void Set(Component target, string field, object value) { Field(target, field).SetValue(target, value); }

        /// <summary>A click on the object runs the handler, as a button wired in the scene does.</summary>
        static void Wire(GameObject button, Component target, string method, params object[] args)
        {
            var uiButton = button.GetComponent<UIButton>() ?? button.AddComponent<UIButton>();
            uiButton.onClick.Add(Call(target, method, args));
        }

        /// <summary>A call of the handler; one whose arguments are objects is named on its target, as a scene or prefab keeps it, so a clone calls its own copy with its own objects.</summary>
        static EventDelegate Call(Component target, string method, params object[] args)
        {
            if (args.All(a => a is Object)) return new EventDelegate((MonoBehaviour)target, method, args.Cast<Object>().ToArray());
            var info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return new EventDelegate(() =>
            {
                try { info.Invoke(target, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            });
        }
    }
}
