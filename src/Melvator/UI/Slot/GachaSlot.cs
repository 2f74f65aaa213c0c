/*
 * Shows one prize-draw banner in one of three states: without a theme, closed, or open with its
 * price. Init picks the state from the isDisappeared and isClosed flags. The two tap handlers pass
 * the stored index to the owning GachaUI, except on a slot without a theme, where they do nothing.
 */
using System;
using Melvator.Data;
using Melvator.GameEvent;
using Melvator.Struct;
using Melvator.UI.Screen;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class GachaSlot : MonoBehaviour {
        public UISprite BgBanner;
        public UISprite BgPreview;
        public GameObject LabelNoTheme;
        public GameObject BannerImage;
        public UILabel LabelThemeName1;
        public UILabel LabelThemeName2;
        public UILabel LabelPriceCash;
        public UILabel LabelClose;
        public GameObject DeadLine;

        public int Index { get { return this.index; } }

        private int index;
        private Large.GachaUI gachaUI;
        /// <summary>
        /// Kept from Init so that the tap handlers can ignore slots without a theme.
        /// </summary>
        private bool isDisappeared;

        public void Init(Large.GachaUI gachaUI, GachaData data, int index, bool isClosed, bool isDisappeared, bool showDeadLine) {
            this.gachaUI = gachaUI;
            this.index = index;
            this.isDisappeared = isDisappeared;

            this.LabelNoTheme.SetActive(isDisappeared);

            // The price shows only on an open slot; a closed one shows the close label instead.
            this.LabelPriceCash.gameObject.SetActive(!isDisappeared && !isClosed);

            if (this.LabelClose != null) {
                this.LabelClose.gameObject.SetActive(isClosed);
            }

            // 終了間近;
            if (DeadLine != null) {
                DeadLine.SetActive(showDeadLine);
            }

            // 準備中;
            if (isDisappeared) {
                // The placeholder banner gets a fixed position and size before its image is set,
                // and both backgrounds are dimmed to 0.4 alpha.
                UISprite sprite = this.BannerImage.GetComponent<UISprite>();
                if (sprite != null) {
                    sprite.transform.localPosition = new Vector3(0, 23, 0);
                    sprite.width = 186;
                    sprite.height = 230;
                }
                Profile.SetImageByMapping(this, this.BannerImage, "GachaNone");
                this.BgBanner.alpha = 0.4f;
                this.BgPreview.alpha = 0.4f;
                this.BgPreview.gameObject.SetActive(false);
            }
            else {
                Profile.SetImageByMapping(this, this.BannerImage, data.MainImgFilename);
                if (isClosed) {
                    this.BgBanner.alpha = 0.4f;
                }
                else
                {
						this.LabelPriceCash.text = data.Cash.ToString();
				}
				// Global builds show the theme name twice, as two labels with the same localized
				// text but separate outline colors, each parsed from hex after a leading # is
				// added; a value that fails to parse leaves that label's outline color unchanged.
				if (SDKTypeUtil.GetSdkType() == SDKType.GLOBAL && LabelThemeName1 != null && LabelThemeName2 != null)
				{
					LabelThemeName1.gameObject.SetActive(true);
					LabelThemeName2.gameObject.SetActive(true);

					LabelThemeName1.text = L.Get(string.Format("GachaId.Colored.{0}", data.Id));
					LabelThemeName2.text = L.Get(string.Format("GachaId.Colored.{0}", data.Id));
					Color c;
					if(ColorUtility.TryParseHtmlString("#"+data.EffectColor1, out c))
					{
						LabelThemeName1.effectColor = c;
					}
					if(ColorUtility.TryParseHtmlString("#"+data.EffectColor2, out c))
					{
						LabelThemeName2.effectColor = c;
					}
				}
			}
        }

        public void OnShowDetail() {
            if (this.isDisappeared) {
                return;
            }

            this.gachaUI.OnShowDetail(this.index);
        }

        public void OnShowPreview() {
            if (this.isDisappeared) {
                return;
            }

            this.gachaUI.OnShowPreview(this.index);
        }
    }
}
