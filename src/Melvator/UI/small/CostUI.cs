/*
 * Asks the player to confirm spending a currency. Show writes the texts, the time when there is
 * one, and the price with its currency's icon; OnBuy runs the caller's Callback and closes,
 * OnClose closes without running it.
 */
using Melvator.Types;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.small
{
    public class CostUI : UIBase
    {
        public UILabel labelTitle;
        public UILabel labelSubTitle;
        public UILabel labelDesc;
        public UILabel labelButton;
        public UILabel labelTime;
        public UISprite spriteCurrency;
        public UILabel labelCost;

        public EventDelegate Callback;

        public void Show(string title, string subTitle, string desc, string buttonText, int time, CurrencyType currencyType, int cost)
        {
            labelTitle.text = title;
            labelSubTitle.text = subTitle;
            labelDesc.text = desc;
            labelButton.text = buttonText;
            labelTime.gameObject.SetActive(time > 0);
            labelTime.text = Timer.ToString(time);
            UIHelper.SetCurrencyIcon(spriteCurrency, currencyType);
            labelCost.text = cost.ToString();
        }

        public void OnBuy()
        {
            if (Callback != null)
            {
                Callback.Execute();
            }
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
    }
}
