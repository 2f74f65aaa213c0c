/*
 * One place for a ranking sticker in StickerBookUI. A blank slot takes the new sticker that the
 * player holds (dragged or tapped from StickerDrag) when it is dropped or tapped on the slot.
 */
using Melvator.Struct;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class StickerSlot : MonoBehaviour
    {
        public UISprite Sticker;
        public UILabel LabelRank;
        public UILabel LabelDate;
        public UISprite BlankBg;
        public TweenAlpha BlankBgTween;
        public Collider Collider;

        public bool IsBlank { get; private set; }

        public void SetData(SeveralRankResultInfo info, bool isNew)
        {
            IsBlank = false;
            Sticker.gameObject.SetActive(true);
            Sticker.spriteName = string.Format("sticker_{0}", info.RankType);
            LabelRank.text = info.Rank.ToString();
            LabelDate.text = Timer.WeeklyIdToString(info.WeekId);
            if (isNew)
            {
                foreach (var tween in Sticker.GetComponents<TweenScale>())
                {
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }
        }

        public void SetBlank()
        {
            IsBlank = true;
            Sticker.gameObject.SetActive(false);
            LabelRank.text = string.Empty;
            LabelDate.text = string.Empty;
        }

        void OnClick()
        {
            StickerDrag.PlaceHeld(this);
        }

        void OnDrop(GameObject go)
        {
            StickerDrag.PlaceHeld(this);
        }
    }
}
