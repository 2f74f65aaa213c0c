/*
 * Shows a tooltip with an item icon and a time text that sits 0.4 units plus offsetY above a world
 * object every frame. SetTarget with null hides it. Otherwise SetTarget resets offsetY, fills the
 * label and icon and starts the follow loop, so SetOffsetY must come after SetTarget.
 */
using UnityEngine;
using System.Collections;
using Melvator.Data;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI {
    public class FarmShopFacilitySpecialTooltip : MonoBehaviour
    {
        public UILabel	LabelTime;
        public UISprite Icon;
        private GameObject target;
        private float offsetY;
        public void SetTarget(GameObject go, string dataId, string time="", bool isVertical = true)
        {
            this.gameObject.SetActive(go != null);

            this.target = go;

            if (target == null) return;

            this.offsetY = 0f;
            UIHelper.ChangeFont(LabelTime.gameObject);
            LabelTime.text = time;
            UIHelper.SetItemIcon(Icon, dataId, 0.5f);

            StartCoroutine(UpdatePosition(isVertical));
        }

        public void SetOffsetY(float offsetY)
        {
            this.offsetY = offsetY;
        }

        private IEnumerator UpdatePosition(bool isVertical)
        {
            // The loop ends once the target is cleared or destroyed.
            while (null != target)
            {
                Vector3 pos = target.transform.position;
                pos.y = target.transform.position.y + 0.4f + offsetY;

                transform.position = pos;

                yield return null;
            }
        }
    }
}
