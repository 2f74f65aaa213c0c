/*
 * One row of the gift box list: it holds the widgets that GiftBoxUI.InitSlot fills and the gift
 * passed to Init, which the player-info click reads.
 */
namespace Melvator.UI.Slot
{
    using Melvator.Struct;
    using Melvator.UI.small;
    using UnityEngine;

    public class GiftBoxSlot : ScrollListItem
    {
        public UISprite Icon;
        public UILabel LabelName;
        public UILabel LabelDesc;
        public UILabel LabelTime;
        public UILabel LabelGet;
        public UISprite Dotted;
        public GameObject BtnContainer;
        public UILabel LabelReceived;
        private GiftInfo giftInfo;

        /// <summary>
        /// The received label and the button container are kept mutually exclusive; the getter
        /// reads only the label's own active flag.
        /// </summary>
        public bool IsReceived
        {
            get
            {
                return this.LabelReceived.gameObject.activeSelf;
            }
            set
            {
                this.LabelReceived.gameObject.SetActive(value);
                this.BtnContainer.SetActive(!value);
            }
        }

        public void Init(GiftInfo giftInfo)
        {
            this.giftInfo = giftInfo;
        }

        /// <summary>
        /// Opens player info only for user gifts that carry sender info; it relies on Init having
        /// stored the gift first.
        /// </summary>
        public void OnClickPlayerInfo()
        {
            if (this.giftInfo.GiftType != GiftType.User)
            {
                return;
            }
            if (this.giftInfo.UserInfo != null)
            {
                PlayerInfoUI.Show(this.giftInfo.UserInfo);
            }
        }
    }
}
