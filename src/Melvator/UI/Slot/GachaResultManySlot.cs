/*
 * Displays one drawn item in the multi-draw results. SetInfo sets the icon, shows stars by rarity
 * and resets the slot to its tweens' start values, so the results screen can animate it in.
 * HasEffect tells that screen whether to also play the effect-point tweens.
 */
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Types;
using UnityEngine;


namespace Melvator.UI.Slot{
	public class GachaResultManySlot : MonoBehaviour {
		public TweenScale TwScale;
		public TweenAlpha TwAlpha;
		public GameObject BgEffect;
		public TweenScale BgEffectTwScale;
		public TweenAlpha BgEffectTwAlpha;
		public UISprite DecoIcon;
		public List<GameObject> Star;
		public GameObject Effect;
		public GameObject EffectPoint;
		public TweenScale EffectPointTwScale;
		public TweenAlpha EffectPointTwAlpha;

		private bool hasEffect = false;


		public bool HasEffect{
			get{ return this.hasEffect; }
		}


		public void SetInfo(GachaItemData gachaItemData, float scale){
			int starNum = 0;
			// Normal, Rare and Srare give 1, 2 and 3 stars; any other rarity gives 0 stars.
			switch( gachaItemData.Rarity ){
				case RarityType.Normal:
					starNum = 1;
					break;
				case RarityType.Rare:
					starNum = 2;
					break;
				case RarityType.Srare:
					starNum = 3;
					break;
			}


			UIHelper.SetDecoIcon( DecoIcon, gachaItemData.DataId, scale, false, false );

			
			for( int i=0; i<Star.Count; ++i ){
				Star[i].SetActive( i < starNum );
			}
			// Only Rare and Srare items, with two or more stars, turn the highlight effect on.
			hasEffect = starNum >= 2;
			this.Effect.SetActive( hasEffect );

			
			gameObject.transform.localScale = TwScale.from;
			UIWidget uiWidget = GetComponent<UIWidget>();
			if( uiWidget != null ){
				uiWidget.alpha = TwAlpha.from;
			}

			BgEffect.SetActive( false );
			EffectPoint.SetActive( false );
		}

		/// <summary>
		/// Turns on the background and point effects and replays their tweens from the start.
		/// </summary>
		public void ShowBgEffect()
		{
			BgEffect.SetActive( true );
			BgEffectTwScale.ResetToBeginning();
			BgEffectTwAlpha.ResetToBeginning();
			BgEffectTwScale.PlayForward();
			BgEffectTwAlpha.PlayForward();

			EffectPoint.SetActive( true );
			EffectPointTwScale.ResetToBeginning();
			EffectPointTwAlpha.ResetToBeginning();
			EffectPointTwScale.PlayForward();
			EffectPointTwAlpha.PlayForward();
		}
	}
}
