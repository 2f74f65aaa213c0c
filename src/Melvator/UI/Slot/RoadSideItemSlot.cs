/*
 * Fills one scroll list row with an item's icon at the given scale and its count, and records the
 * row index used when the row is clicked.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Data;
using Melvator.Util;

namespace Melvator.UI.Slot {
public class RoadSideItemSlot : ScrollListItem
{
    public UISprite Icon;
    public UILabel Label;

    public void SetItemSlot(int index, DataInfo data, float scale)
    {
        Index = index;
        UIHelper.SetItemIcon(Icon, data.DataId, scale);
        Label.text = data.Count.ToString();
    }

    
}
}
