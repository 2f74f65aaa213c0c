/*
 * Shows the decoration just won from a draw and offers another draw with the same theme. Init sets
 * the result texts, the effects and the buy button, and chooses ticket payment whenever the player
 * holds any ticket. OnGacha checks the price and opens a confirmation whose callback is
 * ProcessGacha; its coroutine sends the buy request. On success a GachaAnimation component plays
 * and then calls ShowGachaResult, which removes it and runs Init again for the new prize. OnFarm,
 * OnInstall and the back button all end in DestoryGachaResultUI, and isDestroying blocks further
 * taps once leaving has started.
 */
using System.Collections;
using System.Linq;
using Melvator.Action;
using Melvator.Animation;
using Melvator.Data;
using Melvator.Effect;
using Melvator.Farm;
using Melvator.GameAction.Gacha;
using Melvator.GameEvent;
using Melvator.Helper;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Screen;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Melvator.GameAction;
using Melvator.UI.small;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class GachaResultUI : UIBase {
        public UILabel LabelResult;
        public UISprite IconDeco;
        public GameObject MiniImage;
        public GameObject[] FireWork;

        public UILabel LabelThemeName;
        public UILabel LabelDecoNameCount;

        public GameObject BtnGachaByCash;
        public GameObject BtnGachaByTicket;
        public UILabel LabelBtnPriceCash;
        public UILabel LabelBtnPriceTicket;
		public TweenAlpha FadeIn;
        private GachaAnimation gachaAnimation;

        private GachaBuyType buyType;
        private string gachaId;
        private GachaData gachaData;
        /// <summary>
        /// Set once the screen starts closing; after that, OnGacha, OnFarm and OnInstall return at
        /// once.
        /// </summary>
        private bool isDestroying = false;

        private PollenEffect pollenEffect;

        void Start()
        {
            // Init hides the shared background while the fade plays; this handler shows it again
            // and hides the fade object when the fade ends.
            FadeIn.AddOnFinished (FinishedFadeIn);
        }

        private void FinishedFadeIn()
        {
            UIManager.Instance.background.gameObject.SetActive (true);
            FadeIn.gameObject.SetActive (false);
        }

        /// <summary>
        /// Called by GachaAnimation when it finishes. It reuses the stored gachaId, so a repeated
        /// draw keeps the same theme.
        /// </summary>
        void ShowGachaResult(string facilityId, GachaBuyType type, int earnedCount) {
            Destroy(this.gachaAnimation);
            this.gachaAnimation = null;

            this.Init(facilityId, type, this.gachaId, earnedCount);
        }

        public void Init(string decoId, GachaBuyType gachaType, string gachaId, int earnedCount) {
            // Any earlier pollen effect is closed before a new one is made, so repeated Init calls
            // keep only one.
            if (this.pollenEffect != null) {
                this.pollenEffect.Close();
                this.pollenEffect = null;
            }
            this.pollenEffect = PollenEffect.Create(this.gameObject);

            for (int i = 0; i < this.FireWork.Length; ++i)
            {
                var firework = this.FireWork[i].GetComponent<EffectFirework>();
                firework.Start();
            }
            FadeIn.ResetToBeginning ();
            FadeIn.enabled = true;
            FadeIn.gameObject.SetActive(true);
			UIManager.Instance.background.gameObject.SetActive (false);

			// Holding any ticket makes the next draw a ticket draw; cash is offered only with zero
			// tickets. With 2 tickets, for example, only the ticket button shows.
			this.buyType = User.Instance.Info.GachaTicket > 0 ? GachaBuyType.Ticket : GachaBuyType.Cash;
            this.gachaId = gachaId;

            ConstData.Instance.Gacha.TryGetValue(gachaId, out this.gachaData);

            this.LabelResult.text = L.Format("GachaResult.Result", L.Facility(decoId), earnedCount);
            UIHelper.SetDecoIcon(this.IconDeco, decoId, 1.6666666f, false, false);

            Profile.SetImageByMapping(this, this.MiniImage, this.gachaData.MiniImgFilename);

            this.LabelThemeName.text = L.Get(string.Format("GachaId.{0}", gachaId));
            this.LabelDecoNameCount.text = string.Format("{0} x {1}", L.Facility(decoId), L.Format("GiftBoxCount", earnedCount));

            SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("se034_gacha_discover.ogg");

            this.BtnGachaByCash.SetActive(buyType == GachaBuyType.Cash);
            this.BtnGachaByTicket.SetActive(buyType == GachaBuyType.Ticket);
            this.LabelBtnPriceCash.text = this.gachaData.Cash.ToString();
            this.LabelBtnPriceTicket.text = this.gachaData.TicketPrice.ToString();
        }

        public void OnGacha() {
            if (this.isDestroying) {
                return;
            }

            if (this.buyType == GachaBuyType.Cash) {
                // A positive sale price wins: SaleCash 250 with Cash 300 needs 250, while SaleCash
                // 0 falls back to 300.
                int needCash = this.gachaData.SaleCash > 0 ? this.gachaData.SaleCash : this.gachaData.Cash;

                // Without enough of that currency, the cash shop opens instead of the confirmation
                // and no request is sent.
                if (!User.Instance.CheckCurrency("10200000", needCash)) {
                    CashShopUI.OpenCashShop(null, "gacha_retry");
                    return;
                }

                GachaCheckBuyUI checkBuyUI = UIManager.Instance.Open<GachaCheckBuyUI>();
                if (checkBuyUI != null) {
                    // The draw runs only if the player confirms, since the confirmation is what
                    // invokes ProcessGacha.
                    checkBuyUI.Show(GachaBuyType.Cash, needCash, new EventDelegate(this.ProcessGacha));
                }
            }
            else if (this.buyType == GachaBuyType.Ticket) {
                GachaCheckBuyUI checkBuyUI = UIManager.Instance.Open<GachaCheckBuyUI>();
                if (checkBuyUI != null) {
                    checkBuyUI.Show(GachaBuyType.Ticket, this.gachaData.TicketPrice, new EventDelegate(this.ProcessGacha));
                }
            }
        }

        public void ProcessGacha() {
            StartCoroutine(this.ProcessGachaCoroutine());
        }

        private IEnumerator ProcessGachaCoroutine() {
            GachaData gachadata = null;
            // A theme missing from ConstData, or one without an open date, stops the draw before
            // the indicator shows or any request is sent.
            if (!ConstData.Instance.Gacha.TryGetValue(gachaId, out gachadata) || string.IsNullOrEmpty(gachadata.OpenDate)) {
                yield break;
            }

            // The indicator is hidden again in both the success delegate and the failure delegate
            // below.
            UIManager.Instance.ShowIndicator();

            GachaBuyAction action = new GachaBuyAction(User.Instance.Context, this.buyType, this.gachaId);
            action.GameObject = this.gameObject;

            ActionHelper<global::Melvator.Response.ResponseGachaBuy> helper = new ActionHelper<global::Melvator.Response.ResponseGachaBuy>(action, false);
            yield return helper.StartCoroutine(
                delegate (global::Melvator.Response.ResponseGachaBuy response) {
                    UIManager.Instance.HideIndicator();
                    if (this.gachaAnimation != null) {
                        Destroy(this.gachaAnimation);
                        this.gachaAnimation = null;
                    }

                    // An earlier animation component is destroyed first so that only one drives
                    // the result; this one later calls ShowGachaResult with the won facility id
                    // and count.
                    this.gachaAnimation = this.gameObject.AddComponent<GachaAnimation>();
                    this.gachaAnimation.Init(new GachaAnimation.DelegateFunc(this.ShowGachaResult), helper.Response.FacilityId, this.buyType, helper.Response.Count);
                    this.gachaAnimation.StartAnimation();
				
					GachaData data = ConstData.Instance.Gacha[this.gachaId];
					// A cash draw reports a spend event with the theme's Cash price;
					// every draw then reports a decoration-earned event and a currency-earned event of 1.
					if (this.buyType == GachaBuyType.Cash) {
						User.Instance.EventSpendCurrency(this.gameObject, "10200000", data.Cash);
					}

                    GameEvent.GameEvent.OnDecoEarn(this.gameObject, new CommonEventArgs(helper.Response.FacilityId));
                    User.Instance.EventEarnCurrency(this.gameObject, "10600000", 1, true);
                    
                    FacilityData facility;
                    if (ConstData.Instance.Facility.TryGetValue(helper.Response.FacilityId, out facility)) {
                        // Only a super-rare prize tries to show the app review dialog.
                        if (facility.Rank == Deco_Rank.SRare) {
                            Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
                        }
                    }
                    return true;
                }, delegate (global::Melvator.Response.ResponseGachaBuy response) {
                    UIManager.Instance.HideIndicator();
                    return false;
                }, false);
        }

        public void OnFarm() {
            if (this.isDestroying) {
                return;
            }

            this.isDestroying = true;

            UIManager.Instance.background.gameObject.SetActive(false);
			
            {
                Transform btn = FarmUI.Instance.homeContainer.transform.Find("BtnDeco");
                float finish_scale = 0.0f;
                Vector3 scale = new Vector3(finish_scale, finish_scale, finish_scale);
                // The won icon shrinks to zero over 0.4 seconds, and the screen closes when that
                // tween completes, while a DecoStore effect runs from the icon toward the BtnDeco
                // button in the home container.
                HOTween.To(this.IconDeco.transform, 0.4f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseInCirc).
                           OnComplete(this.DestoryGachaResultUI));
                UIEffect.Create("DecoStore", this.IconDeco.gameObject, btn.gameObject);
                UIManager.Instance.background.gameObject.SetActive(false);
                UIManager.Instance.backgroundClicker.gameObject.SetActive(false);
            }
        }

        public void OnInstall() {
            if (this.isDestroying) {
                return;
            }

            this.isDestroying = true;
            // Closes at once, without the shrink tween, and then opens the decoration list in the
            // bottom bar.
            this.DestoryGachaResultUI();
			FarmUI.Instance.bottom.ShowDeco ();
        }

        public override void OnBackBtn() {
            // Back acts like the farm button, shrink animation included.
            this.OnFarm();
        }

        public void DestoryGachaResultUI() {
            // Hides the gacha UI both through FarmUI's userState and through the farm's
            // GachaManager before closing this screen.
            FarmUI.Instance.userState.HideGachaUI();
			Farm.Farm.Instance.GachaManager.HideGachaUI();
            if (this.pollenEffect != null) {
                this.pollenEffect.Close();
            }
            UIManager.Instance.Close(this);
        }
    }
}
