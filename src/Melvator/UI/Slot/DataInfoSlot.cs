/*
 * A scroll-list row showing one giftable item or decoration: setting DataId draws its icon,
 * setting Selected toggles a highlight sprite, and DecoRank lights rank stars. Rows are reused, so
 * every property is reassigned whenever a row shows new data.
 */
using System.Collections.Generic;
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction;
using Melvator.Types;
using Melvator.Util;
using Melvator.Action;
using Melvator.Struct;

namespace Melvator.UI.Slot
{
    public class DataInfoSlot: ScrollListItem
    {
        #region MEMBER
		
        public UISprite selected;

        public UISprite icon;
        public UIButton btn;
        public UILabel labelCount;
        public UIGrid GridStar;
        // [0] == 1star ~[3] == 4star
        public List<GameObject> Star;

        /// <summary>
        /// Written only by the DataId setter, for the Item and Facility types.
        /// </summary>
        private string dataId;

        /// <summary>
        /// Index into the list currently shown; the gift screen range-checks it on click.
        /// </summary>
        public int SlotIdx;
		
		#endregion
		
		#region METHOD
		
		
		#endregion
		
		#region PROPERTY

        /// <summary>
        /// Selection is stored only as the highlight sprite's active state; reading returns whether
        /// that sprite is active.
        /// </summary>
        public bool Selected
        {
            get
            {
                return this.selected.gameObject.activeSelf;
            }
            set
            {
                this.selected.gameObject.SetActive(value);
            }
        }

        public ItemGiftType ItemGiftType { get; set; }
        public ObjectType ObjectType { get; set; }
        /// <summary>
        /// Set ObjectType first: the setter uses it to draw the item icon at 0.5 scale or the
        /// decoration icon at 0.75 scale, and for other types it neither stores the id nor draws an
        /// icon. The button's normal sprite is copied from the icon.
        /// </summary>
        public string DataId
        {
            get
            {
                return this.dataId;
            }
            set
            {
                switch(ObjectType)
                {
                
                    case ObjectType.Item:
                    {
                        this.dataId = value;
                        UIHelper.SetItemIcon(icon, this.dataId, 0.5f);
                        btn.normalSprite = icon.spriteName;
                    }
                    break;
                    case ObjectType.Facility:
                    {
                        this.dataId = value;
                        UIHelper.SetDecoIcon(icon, this.dataId, 0.75f);
                        btn.normalSprite = icon.spriteName;
                    }
                    break;
                }
            }
        }

        public int Count
        {
            set
            {
                this.labelCount.text = value.ToString();
            }
        }

        /// <summary>
        /// Ranks 1-3 show no stars, 4 shows one, 5 two, 6 three, and anything else none. Star[i] is
        /// active when starCount &gt; i, so rank 5 lights Star[0] and Star[1]; the grid is then
        /// repositioned to close the gaps.
        /// </summary>
        public int DecoRank
        {
            set
            {
                if( null == GridStar )
                {
                    return ;
                }
                int starCount = 0;
                switch(value)
                {
                    case 1:
                    case 2:
                    case 3:
                        starCount = 0;
                        break;
                    case 4:
                        starCount = 1;
                        break;
                    case 5:
                        starCount = 2;
                        break;
                    case 6:
                        starCount = 3;
                        break;
                    default:
                        starCount = 0;
                        break;
                }
                for( int i=0; i<Star.Count; i++ )
                {
                    if( null == Star[i] )
                    {
                        continue;
                    }
                    Star[i].SetActive( starCount > i );
                }
                GridStar.Reposition();
            }
        }
		#endregion
    }
}
