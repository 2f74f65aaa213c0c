/*
 * Popup that shows one reward. It picks an icon helper and scale from the reward's object type and
 * writes the count as "x" followed by the number. On close it hands its own GameObject to the
 * callback given to Show.
 */
using System.Runtime.Remoting.Contexts;
using Newtonsoft.Json;
using System;
using Melvator.Action;
using Melvator.Response;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Network;
using Melvator.Util;
using UnityEngine;
using Melvator.Sound;
using WebSocketSharp;
using Newtonsoft.Json.Linq;
using Melvator.GameAction;
using Melvator.Helper;
using Melvator.UI.Medium;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
    public class TreasureBoxResultUI : UIBase
    {
        public UISprite Icon;
        public UILabel CountLabel;

        /// <summary>
        /// Set by Show and may be null, in which case closing only closes the popup.
        /// </summary>
        private Action<GameObject> callback;

        public void OnClose()
        {
            // The popup is closed before the callback runs.
            UIManager.Instance.Close(this);

            if (callback != null)
            {
                callback(gameObject);
            }
        }

        public void Show(DataInfo reward, Action<GameObject> callback)
        {
            this.callback = callback;

            // Object types without a case leave the icon as it was.
            switch (reward.ObjectType)
            {
                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(Icon, reward.DataId, 1.5f);
                    break;
                case ObjectType.Item:
                    UIHelper.SetItemIcon(Icon, reward.DataId, 1.4f);
                    break;
                case ObjectType.Cash:
                    // Cash always uses one fixed item id for its icon, not reward.DataId.
                    UIHelper.SetItemIcon(Icon, "10200000", 2.3f);
                    break;
                case ObjectType.Currency:
                    // A scale of 1 applies to any currency id not matched below.
                    float height = 1f;
                    if (reward.DataId == "10100000")
                    {
                        height = 2.5f;
                    }
                    else if (reward.DataId == "10400000")
                    {
                        height = 2.5f;
                    }
                    else if (reward.DataId == "10700000")
                    {
                        height = 1.5f;
                    }
                    UIHelper.SetItemIcon(Icon, reward.DataId, height);
                    break;
                case ObjectType.Exp:
                    UIHelper.SetSprite(StaticObjects.Instance.UIAtlas, Icon, "clover", 2f);
                    break;
                case ObjectType.Various:
                    // Various rewards hide the icon and show only the count.
                    Icon.gameObject.SetActive(false);
                    break;
            }

            if (CountLabel != null)
            {
                // A count of 5 reads "x5".
                CountLabel.text = string.Format("x{0}", reward.Count.ToString());
            }
        }
    }
}
