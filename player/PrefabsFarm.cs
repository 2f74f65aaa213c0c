// The start: the farm world: facilities, fields, factories, obstacles, decos, floating menus, completed as their prefabs hold them.
using System;
using Melvator.Data;
using Melvator.Types;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Completes the prefab when it is one of this area's; false when it is not.</summary>
        static bool BuildFarmPrefab(GameObject prefab)
        {
            // A menu item: it shows how many of a seed or feed the user has, in a label that slides out as the menu opens, and pressed, what making it takes.
            if (prefab.name == "FloatingMenuItem")
            {
                var item = prefab.GetComponent("FloatingMenuItem");
                Set(item, "showCount", true);
                Set(item, "useTooltip", true);
                ((Component)Get(item, "labelCount")).gameObject.AddComponent<TweenPosition>();
                return true;
            }
            // The floating menus, made again from their prefab when the scene's are gone (after a language change).
            if (prefab.name == "FloatingUI")
            {
                BuildFloatingUI(prefab.GetComponent("FloatingUI"));
                return true;
            }
            // A broken building's repair question: repair, its guide, close.
            if (prefab.name == "RepairUI")
            {
                var repair = prefab.GetComponent("RepairUI");
                Wire(Child(prefab, "BtnOk"), repair, "OnOk");
                Wire((GameObject)Get(repair, "BtnInfo"), repair, "OnInfo");
                Wire(Child(prefab, "BtnClose"), repair, "OnClose");
                return true;
            }
            // A cage's products ready to gather, floating over it.
            if (prefab.name == "FloatingLivestockProductList")
                return Add(prefab, "Melvator.UI.FloatingUI.FloatingProductList") != null;
            // The markers that stand for buildings (and obstacles) in edit mode: a flat mesh drawn with its own material.
            if (prefab.name == "MarkingObj" || prefab.name == "ObstacleMarkingObj")
            {
                if (prefab.GetComponent("MarkingObj") == null) Add(prefab, "MarkingObj", false);
                prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
                return true;
            }
            // The leaves a tapped tree shakes off, for as long as they live.
            if (prefab.name.StartsWith("tree_touch_effect_"))
            {
                prefab.AddComponent<EllipsoidParticleEmitter>().minEnergy = 1f;
                return true;
            }
            // The window that picks the factory whose production a decoration shortens: a slot a factory, the apply and close buttons.
            if (prefab.name == "FacilityTimeReduceSelectUI")
            {
                var select = prefab.GetComponent("FacilityTimeReduceSelectUI");
                var slot = (GameObject)Get(select, "Slot");
                slot.SetActive(false);
                Add(slot, "Melvator.UI.Slot.FacilityTimeReduceSlot");
                Wire((GameObject)Get(select, "BtnApply"), select, "OnApply");
                Wire(Child(prefab, "BtnClose"), select, "OnClose");
                return true;
            }
            // The notice that a crop the user lacks is planted free (below the free crop level): a window its OK button closes.
            if (prefab.name == "FreeCropsUI")
            {
                BuildPopup(prefab);
                Wire(Child(prefab, "BtnOk"), Add(prefab, "Melvator.UI.UIBase", false), "OnBackBtn");
                return true;
            }
            // A farm object's prefab is named after its facility data id ("03000001", a landmark "05000001_2").
            FacilityData data;
            var facilities = ConstData.Instance == null ? null : ConstData.Instance.Facility;
            if (facilities == null || !facilities.TryGetValue(prefab.name.Split('_')[0], out data)) return false;
            // A removed obstacle's falling apart, which then gives the exp of its removal.
            if (prefab.name.EndsWith("_destroy"))
            {
                Add(prefab, "Melvator.Effect.DelayedDestroy", false);
                return true;
            }
            // The mine: its plate, where the ore shows, and its drill, whose animation plays while it mines.
            if (data.Id == "17000003")
            {
                var mine = Add(Child(prefab, "Plate"), "Melvator.Farm.Mine", false);
                Set(mine, "Anim", new System.Collections.Generic.List<Animator> { Child(prefab, "drill").AddComponent<Animator>() });
                return true;
            }
            switch (data.Type)
            {
                // The basic buildings and the workers: each area's file completes its own.
                case FacilityType.BasicObj:
                case FacilityType.Melvator:
                    return false;
                // A field: the soil and the crop growing on it, each a mesh that the crop's stage and texture change.
                case FacilityType.Field:
                    Child(prefab, "field").AddComponent<MeshRenderer>();
                    var crop = Child(prefab, "Crop");
                    crop.AddComponent<MeshRenderer>();
                    crop.AddComponent<MeshFilter>();
                    break;
                // A cage: the spots its animals stand on and walk between, and the corners of the area a bought animal is dropped in.
                case FacilityType.Cage:
                    foreach (var spot in new[] { new Vector3(-0.8f, 0f, 0.8f), new Vector3(0.8f, 0f, 0.8f), new Vector3(0.8f, 0f, -0.8f), new Vector3(-0.8f, 0f, -0.8f) })
                    {
                        var point = new GameObject("Point");
                        point.transform.SetParent(prefab.transform, false);
                        point.transform.localPosition = spot;
                    }
                    Child(prefab, "DropAcceptSpaceLB").transform.localPosition = new Vector3(-1.5f, 0f, 1.5f);
                    Child(prefab, "DropAcceptSpaceRT").transform.localPosition = new Vector3(1.5f, 0f, -1.5f);
                    break;
                // A fruit tree: the tree while its fruit grows, the ripe fruit (one model a fruit), and the tree felled.
                case FacilityType.FruitTree:
                case FacilityType.FruitBush:
                    Child(prefab, "tree");
                    var slot = Add(Child(prefab, "fruit"), "Melvator.Farm.FruitTreeSlot", false);
                    for (int i = 0; i < 3; i++) ((System.Collections.Generic.List<GameObject>)Get(slot, "Fruits")).Add(Child(slot.gameObject, "fruit" + i));
                    Child(prefab, "destroy");
                    break;
            }
            return true;
        }

        // The farm scene's own objects: its obstacles, named by facility id and shape, each on its cell (x the row, z the column, as Farm.InitObstacles reads them).
        static void BuildFarmWorld(Component farm)
        {
            var obstacles = (GameObject)Get(farm, "ObstacleGroup");
            foreach (var cell in new[] { new Vector2(36, 30), new Vector2(20, 32) })
            {
                var obstacle = Child(obstacles, "19000001_0#" + cell);
                obstacle.name = "19000001_0";
                obstacle.transform.localPosition = new Vector3(cell.y, 0f, cell.x);
                Add(obstacle, "Melvator.Farm.Obstacle", false);
            }
            // The pelican flies off with a bought gift box: its fly animation's events open the post box and end the delivery.
            var pelican = (Component)Get(farm, "pelican");
            var animator = pelican.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController.animationClips = new[] { new AnimationClip { name = "fly", events = new[] {
                new AnimationEvent { functionName = "SetPostBox", time = 1f }, new AnimationEvent { functionName = "EndOfDelivering", time = 2f } } } };
            Set(pelican, "animator", animator);
            // The box it brings stands by the post until a tap takes it in.
            Add((GameObject)Get(farm, "PostBox"), "Melvator.Farm.UIPostBox", false);
        }

        // The menus, progress bars and tooltips that float over farm objects: hidden until a tap shows one.
        static void BuildFloatingUI(Component floating)
        {
            if (floating == null) return;
            // The menu's items come from a prefab.
            var menu = (Component)Get(floating, "menu");
            Object.DestroyImmediate(((Component)Get(menu, "itemPrefab")).gameObject);
            Set(menu, "itemPrefab", Resources.Load("UI/Prefab/FloatingUI/FloatingMenuItem", Type.GetType("Melvator.UI.FloatingUI.FloatingMenuItem, Assembly-CSharp")));
            // The edit mode's buttons over a lifted object, each a sprite that its handler answers.
            var editMode = (Component)Get(floating, "EditMode");
            foreach (var button in new[] { "Lining:OnSelectLine", "Rotate:OnRotate", "Land:OnLand", "Store:OnStore", "Cancel:OnCancel" })
            {
                var go = (GameObject)Get(editMode, "Btn" + button.Split(':')[0]);
                go.AddComponent<UISprite>();
                Wire(go, editMode, button.Split(':')[1]);
            }
            // A landmark's name carries the buttons to its exp up and to the factory its production time cut goes to.
            var decoInfo = (Component)Get(floating, "DecoInfo");
            Wire((GameObject)Get(decoInfo, "BtnLandmark"), decoInfo, "OnClickLandmark");
            Wire((GameObject)Get(decoInfo, "BtnTimeReduce"), decoInfo, "OnClickTimeReduce");
            BuildTooltipShop(floating);
            foreach (var part in new[] { "progress", "menu", "slot", "tooltip", "building", "EditMode", "arrow", "DecoInfo" })
                ((Component)Get(floating, part)).gameObject.SetActive(false);
        }
    }
}
