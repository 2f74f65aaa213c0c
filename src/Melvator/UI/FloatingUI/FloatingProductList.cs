using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 시설 위에 떠서 다 만들어진 생산물을 보여 준다. 없으면 비운다.
    /// </summary>
    public class FloatingProductList : FloatingUIBase
    {
        public List<UISprite> icons;

        public void Refresh(List<string> products)
        {
            int count = products == null ? 0 : products.Count;
            for (int i = 0; i < icons.Count; i++) {
                icons[i].gameObject.SetActive(i < count);
                if (i < count)
                    UIHelper.SetItemIcon(icons[i], products[i]);
            }
        }
    }
}
