/*
 * Shows the results of a multi-item draw. Init fills the slots from the drawn ids and restarts a
 * fade-in; when the fade ends (the handler is hooked in Start), the Tween coroutine reveals the
 * slots one by one, then the ticket count and the buttons, then pollen and fireworks. The cash
 * button checks currency and opens a confirmation dialog, whose callback sends a buy request. On
 * success a GachaAnimation plays and hands the new ids back to Init, so the same screen replays.
 * isDestroying blocks further input once closing begins.
 */
using Melvator.Animation;
using Melvator.Data;
using Melvator.Sound;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Util;
using System.Collections.Generic;
using Melvator.GameAction.Gacha;
using Melvator.Action;
using Melvator.Response;
using Melvator.GameEvent;
using Melvator.UI.Screen;
using Melvator.Farm;
using Melvator.UI.small;
using System.Collections;
using UnityEngine;

namespace Melvator.UI.Large{
	public class GachaResultManyUI : UIBase {
		public GameObject[] FireWork;
		
		/// <summary>
		/// Pause after each slot appears; WaitSecondLast replaces it for the last two slots and is
		/// waited once more before the buttons fade in.
		/// </summary>
		public float WaitSecond;
		public float WaitSecondLast;
		/// <summary>
		/// Filled by Init: the last entry holds the first drawn id at a larger icon scale, and the
		/// others hold the remaining ids in order.
		/// </summary>
		public List<GachaResultManySlot> Slot;

		public GameObject SlotTicket;
		public TweenAlpha SlotTicketTweenAlpha;
		public UILabel LabelSlotTicketCount;

		public UIWidget ContainerBtn;
		public GameObject BtnGachaByCash;
		public UILabel LabelBtnPriceCash;

		public TweenAlpha FadeIn;
		
		/// <summary>
		/// Attached to this object for each purchase and destroyed when it hands the new results
		/// back.
		/// </summary>
		private GachaAnimation gachaAnimation;
		private GachaBuyType buyType;
		private string gachaId;
		private GachaData gachaData;
		/// <summary>
		/// Set once OnFarm starts closing; after that, OnGacha and OnFarm return at once.
		/// </summary>
		private bool isDestroying = false;

		private PollenEffect pollenEffect;



		private void Start()
		{
			// The reveal only starts when the fade-in finishes, so Init must have reset and
			// enabled FadeIn first.
			FadeIn.AddOnFinished( FinishedFadeIn );
		}

		private void FinishedFadeIn()
		{
			// Init hides the shared background during the fade, and it is restored here before the
			// slots appear.
			UIManager.Instance.background.gameObject.SetActive( true );
			FadeIn.gameObject.SetActive( false );
			StartCoroutine( Tween() );
		}

		private IEnumerator Tween()
		{
			for( int i=0; i<Slot.Count; ++i ){
				Slot[i].TwScale.ResetToBeginning();
				Slot[i].TwAlpha.ResetToBeginning();
				Slot[i].TwScale.PlayForward();
				Slot[i].TwAlpha.PlayForward();
				if( Slot[i].HasEffect == true ){
					Slot[i].EffectPointTwScale.ResetToBeginning();
					Slot[i].EffectPointTwAlpha.ResetToBeginning();
					Slot[i].EffectPointTwScale.PlayForward();
					Slot[i].EffectPointTwAlpha.PlayForward();
				}
				// With ten slots, indices 8 and 9 wait WaitSecondLast and indices 0 to 7 wait
				// WaitSecond.
				float waitSecond = (i >= (Slot.Count-2)) ? WaitSecondLast : WaitSecond; 
				yield return new WaitForSeconds( waitSecond );
			}

			SlotTicketTweenAlpha.ResetToBeginning();
			SlotTicketTweenAlpha.PlayForward();

			yield return new WaitForSeconds( WaitSecondLast );

			TweenAlpha twAlphaBtn = ContainerBtn.GetComponent<TweenAlpha>();
			if( twAlphaBtn != null ){
				twAlphaBtn.ResetToBeginning();
				twAlphaBtn.PlayForward();
			}

			ShowEffect();
		}


		private void ShowGachaResultMany(List<string> facilityIds, GachaBuyType type, List<int> earnedCounts)
		{
			// Completion callback of GachaAnimation: the animation component is removed before the
			// screen is refilled, reusing the stored gachaId.
			Destroy(this.gachaAnimation);
			this.gachaAnimation = null;

			Init(facilityIds, type, gachaId, earnedCounts);
		}


		public void Init(List<string> decoId, GachaBuyType gachaType, string gachaId, List<int> earnedCounts)
		{
			// An unknown gacha id, or one with no items, leaves the screen untouched.
			if( (ConstData.Instance.Gacha.TryGetValue(gachaId, out this.gachaData)) == false ){
				return;
			}

			List<GachaItemData> gachaItemData = ConstData.Instance.GachaItem.FindAll( (x)=>{return x.GachaId == gachaId; } );
			if( gachaItemData == null || gachaItemData.Count <= 0 ){
				return;
			}

			// buyType is set to CashMany, so the next line shows the cash button and retries are
			// priced at CashMany.
			buyType = Types.GachaBuyType.CashMany;
			this.gachaId = gachaId;

			BtnGachaByCash.SetActive( buyType == Types.GachaBuyType.CashMany );
			LabelBtnPriceCash.text = gachaData.CashMany.ToString();

			// decoId[0] goes to the final slot at a larger scale, and decoId[1..] fill the slots
			// from index 0, so ten ids fill slot 9 and then slots 0 to 8.
			this.Slot[this.Slot.Count-1].SetInfo( gachaItemData.Find( (x)=>{ return x.DataId == decoId[0]; } ), 1.3425926f );


			for(int i=1; i<decoId.Count; ++i){
				this.Slot[i-1].SetInfo( gachaItemData.Find( (x)=>{ return x.DataId == decoId[i]; } ), 0.9259259f );
			}

			// Shows the number of drawn ids, for example "x 10".
			LabelSlotTicketCount.text = string.Format( "x {0}", decoId.Count );
			UIWidget uiWidget = SlotTicket.GetComponent<UIWidget>();
			if( uiWidget != null ){
				// The ticket and the buttons start at their transparent starting values so that
				// Tween can fade them in.
				uiWidget.alpha = SlotTicketTweenAlpha.from;
			}
			ContainerBtn.alpha = 0.0f;

			// Restarting the fade fires FinishedFadeIn again, which replays the whole reveal.
			FadeIn.ResetToBeginning();
			FadeIn.enabled = true;
			FadeIn.gameObject.SetActive( true );

			UIManager.Instance.background.gameObject.SetActive( false );

			SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow( "se034_gacha_discover.ogg" );
		}

		public void ShowEffect()
		{
			// Any earlier pollen effect is closed first so repeated draws do not stack effects.
			if ( this.pollenEffect != null ) {
				this.pollenEffect.Close();
				this.pollenEffect = null;
			}
			this.pollenEffect = PollenEffect.Create( this.gameObject );

			for ( int i = 0; i < this.FireWork.Length; i++ ) {
				EffectFirework firework = this.FireWork[i].GetComponent<EffectFirework>();
				firework.Start();
			}
		}

		public void OnGacha ()
		{
			if( isDestroying == true ){
				return;
			}

			if (buyType == GachaBuyType.CashMany)
			{
				// If the player lacks that currency for the CashMany price, the cash shop opens
				// instead of the dialog.
				if (!User.Instance.CheckCurrency("10200000", gachaData.CashMany))
				{
					CashShopUI.OpenCashShop(null, "gacha_retry");
					return;
				}

				GachaCheckBuyManyUI gachaCheckUI = UIManager.Instance.Open<GachaCheckBuyManyUI>();
				if( gachaCheckUI != null ){
					// ProcessGacha runs only if the player confirms in the dialog.
					gachaCheckUI.Show(gachaData.CashMany, new EventDelegate(ProcessGacha));
				}
			}
		}

		public void ProcessGacha()
		{
			StartCoroutine( ProcessGachaCoroutine() );
		}
		
		private IEnumerator ProcessGachaCoroutine()
		{
			// The indicator is hidden again in both the success and the failure callback.
			UIManager.Instance.ShowIndicator();

			ActionHelper<ResponseGachaBuyMany> helper = new ActionHelper<ResponseGachaBuyMany>(new GachaBuyManyAction(User.Instance.Context, this.buyType, this.gachaId)
				{ GameObject = gameObject }, false, false);
			
			yield return helper.StartCoroutine((response) => {
				UIManager.Instance.HideIndicator ();
				
				// 演出
				if( gachaAnimation != null ){
					Destroy(gachaAnimation);
					gachaAnimation = null;
				}
				// ShowGachaResultMany is the completion callback; it removes this component and
				// refills the slots from response.FacilityIds.
				this.gachaAnimation = gameObject.AddComponent<GachaAnimation>();
				gachaAnimation.Init(ShowGachaResultMany, response.FacilityIds, this.buyType, response.Counts);
				gachaAnimation.StartAnimation();
				
				// 消費
				GachaData data = ConstData.Instance.Gacha[this.gachaId];
				User.Instance.EventSpendCurrency(gameObject, "10200000", data.CashMany);
				
				// 獲得
				bool isSR = false;
				for (int i = 0; i < response.FacilityIds.Count; i++) {
					GameEvent.GameEvent.OnDecoEarn(gameObject, new CommonEventArgs(response.FacilityIds[i]));
					
					FacilityData facilityData = null;
					// isSR becomes true at the first SRare facility and later lookups are skipped,
					// but OnDecoEarn still fires for every id.
					if (isSR == false && ConstData.Instance.Facility.TryGetValue(response.FacilityIds[i], out facilityData)) {
						if (facilityData.Rank == Deco_Rank.SRare) {
							isSR = true;
						}
					}
				}

				if( isSR == true ){
					Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
				}
				
				// Earns one unit per drawn facility, for example 10 for a ten-item draw.
				User.Instance.EventEarnCurrency(gameObject, "10600000", response.FacilityIds.Count, true);
				
				return true;
			},(response) => {
				UIManager.Instance.HideIndicator();
				return false;
				
			}, false);	
		}


		public void OnFarm()
		{
			if( isDestroying == true ){
				return;
			}
			// The flag is set before closing so that a second tap is ignored.
			isDestroying = true;
			
			UIManager.Instance.background.gameObject.SetActive( false );
			UIManager.Instance.backgroundClicker.gameObject.SetActive( false );

			DestoryGachaResultUI();
		}



		/// <summary>
		/// Hides the gacha UI on the user state bar and in the farm's gacha manager, closes any
		/// pollen effect, then closes this screen.
		/// </summary>
		public void DestoryGachaResultUI ()
		{
			FarmUI.Instance.userState.HideGachaUI();
			Melvator.Farm.Farm.Instance.GachaManager.HideGachaUI();
			if( pollenEffect != null){
				pollenEffect.Close();
			}
			UIManager.Instance.Close(this, string.Empty);
		}
	}
}
