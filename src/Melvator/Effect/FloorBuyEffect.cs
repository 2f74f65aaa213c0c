/*
 * Init must be called right after the object is made. It moves the object under the UI manager,
 * resets its scale, and places it at the screen point of the world position. It then fills in the
 * price and icon and tweens the object 60 units upward over one second.
 */
using Melvator.Data;
using Melvator.UI;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.Effect
{
    /// <summary>
    /// 바닥을 이어 깔며 살 때 그 자리 위로 떠오르는 쓴 값("-가격"과 재화 아이콘).
    /// </summary>
    public class FloorBuyEffect : MonoBehaviour
    {
        public UILabel LabelPrice;
        public UISprite IconCurrency;

        public void Init(Vector3 worldPosition, SalesPrice price)
        {
            base.transform.parent = UIManager.Instance.transform;
            base.transform.localScale = Vector3.one;
            // The converted point is set as a world position, since the object now lives in UI
            // space.
            base.transform.position = MainCamera.Instance.WorldToUIPoint(worldPosition);
            if (LabelPrice != null)
            {
                LabelPrice.text = string.Format("-{0}", StringHelper.Numbering(price.Price));
            }
            if (IconCurrency != null)
            {
                UIHelper.SetCurrencyIcon(IconCurrency, price.Currency);
            }
            TweenPosition.Begin(base.gameObject, 1f, base.transform.localPosition + new Vector3(0f, 60f, 0f));
        }
    }
}
