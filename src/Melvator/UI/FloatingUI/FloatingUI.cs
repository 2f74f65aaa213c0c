using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 농장 오브젝트 위에 뜨는 UI 들을 모아 둔다. 씬에 하나 있다.
    /// </summary>
    public class FloatingUI : MonoBehaviour
    {
        private static FloatingUI _instance;
        /// <summary>
        /// 씬에 있는 것을 쓰고, 없어졌으면(언어 변경 등) 프리팹으로 UI 루트 아래에 다시 만든다.
        /// </summary>
        public static FloatingUI Instance
        {
            get
            {
                if (_instance == null)
                {
                    UIRoot root = StaticObjects.UIRoot;
                    if (null != root)
                    {
                        GameObject ui = NGUITools.AddChild(root.gameObject, Assets.Load<GameObject>("UI/Prefab/UI/FloatingUI.prefab"));
                        ui.name = "FloatingUI";
                        _instance = ui.GetComponent<FloatingUI>();
                        UIHelper.ChangeFont(ui);
                    }
                }
                return _instance;
            }
            private set { _instance = value; }
        }

        public FloatingProgress progress;
        public FloatingMenu menu;
        public FloatingSlot slot;
        public FloatingTooltip tooltip;
        /// <summary>
        /// 창고 아이템의 판매 툴팁. 툴팁 안에 있어 판매하면 툴팁과 함께 닫힌다.
        /// </summary>
        public FloatingTooltipShop tooltipShop;
        public FloatingBuilding building;
        public FloatingEditMode EditMode;
        public FloatingArrow arrow;
        public FloatingDecoInfo DecoInfo;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// 떠 있는 UI 를 모두 닫는다. 편집 모드의 버튼은 건물을 내려놓으므로 건드리지 않는다.
        /// </summary>
        public void HideAll()
        {
            menu.Hide();
            progress.Hide();
            slot.Hide();
            tooltip.Hide();
            building.Hide();
            arrow.Hide();
            DecoInfo.Hide();
        }
    }
}
