/*
 * Level-up celebration popup for a landmark. Init looks up the landmark rows for the old level and
 * for the model's current level and fills the before-and-after time reduction and point labels. It
 * then starts the fireworks, a looping tween sequence and a pollen effect. OnClose stops the
 * effects and reopens LandmarkInfoUI in exp mode for the same object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.Large;
using Melvator.Util;
using Types=Melvator.Types;

namespace Melvator.UI.small
{
	public class LandmarkLevelUpUI : UIBase 
	{
		public UISprite IconDeco;
		public UILabel LabelLeftLevel;
		public UILabel LabelLeftReduce;
		public UILabel LabelLeftDP1;
		public UILabel LabelRightLevel;
		public UILabel LabelRightReduce;
		public UILabel LabelRightDP1;
		public UILabel LabelRightReduceAdvance;
		public UILabel LabelRightDP1Advance;

		LandmarkData curData;
		LandmarkData nextData;
		FacilityModel model;
		FacilityData data;
		
		public List<TweenPosition> Tweens;
		public GameObject[] FireWork;
		PollenEffect pollenEffect;
		
		/// <summary>
		/// The coroutine is started and stopped by this name, since StopCoroutine with a string
		/// only stops coroutines started with the same string.
		/// </summary>
		readonly string CoroutineFunction = "TweensCoroutine";

		string objectId;
		
		// 랜드마크 레벨업 UI
		public void Init( string objId, int oldLevel )
		{
			objectId = objId;
			if ( !User.Instance.Facility.TryGetValue(objId, out model)
			  || !ConstData.Instance.Facility.TryGetValue(model.DataId, out data) ) {
				OnClose();
				return;
			}

			List<LandmarkData> list = ConstData.Instance.Landmark.FindAll(t => t.DataId == model.DataId);
			curData = list.Find(t => t.Level == oldLevel);
			nextData = list.Find(t => t.Level == model.Level);
			if ( curData == null || nextData == null ) {
				OnClose();
				return;
			}

			LabelLeftLevel.text = string.Format("{0}", curData.Level);
			LabelRightLevel.text = string.Format("{0}", nextData.Level);

			// Both columns add the facility's base reduction from IntParams[0], or 0 if it is
			// absent, to each level's Reduce; e.g. base 5 with Reduce 3 and 6 shows "8%" and
			// "11%".
			int reduce = (data.IntParams != null && data.IntParams.Count >= 1) ? data.IntParams[0] : 0;
			LabelLeftReduce.text = string.Format("{0}%", curData.Reduce+reduce);
			LabelRightReduce.text = string.Format("{0}%", nextData.Reduce+reduce);
			LabelRightReduceAdvance.text = string.Format("{0}%", nextData.Reduce+reduce);

			int aGreen = data.GreenPoint;
			int cGreen = curData.GreenPoint;
			int nGreen = nextData.GreenPoint;
			LabelLeftDP1.text = string.Format("+{0}", cGreen + aGreen); 
			LabelRightDP1.text = string.Format("+{0}", nGreen + aGreen); 
			LabelRightDP1Advance.text = string.Format("+{0}", nGreen + aGreen); 

			// Each right-hand value has two labels and only one is shown: the Advance label when
			// the value rises, the plain one when it stays or falls. For example, Reduce 3 to 6
			// shows the Advance label.
			LabelRightReduceAdvance.gameObject.SetActive(curData.Reduce < nextData.Reduce);
			LabelRightReduce.gameObject.SetActive(curData.Reduce >= nextData.Reduce);
			LabelRightDP1Advance.gameObject.SetActive(cGreen < nGreen);
			LabelRightDP1.gameObject.SetActive(cGreen >= nGreen);
			
			UIHelper.SetDecoIcon(IconDeco, nextData.DataId, nextData.PrefabIdx, 2.5f);
			
			if (FireWork != null) {
				for (int i = 0; i < FireWork.Length; ++i) {
					if (FireWork[i] == null) {
						continue;
					}
					
					EffectFirework firework = FireWork[i].GetComponent<EffectFirework>();
					if (firework != null) {
						firework.Start();
					}
				}
			}
			
			StartCoroutine(CoroutineFunction);	
			
			pollenEffect = PollenEffect.Create(gameObject);
		}
		
		IEnumerator TweensCoroutine()
		{
			if (Tweens == null || Tweens.Count <= 0) {
				yield break;
			}
			
			// Loops until OnClose stops it; each tween restarts 0.083 seconds after the previous
			// one, and the sequence waits 1.5 seconds before repeating.
			while (true) {
				for (int i = 0; i < Tweens.Count; ++i) {
					Tweens[i].ResetToBeginning();
					Tweens[i].PlayForward();
					
					yield return new WaitForSeconds(0.083f);
				}
				yield return new WaitForSeconds(1.5f); // 대기시간
			}
		}
		
		public override void OnBackBtn()
		{
			OnClose();
		}
		
		public void OnClose()
		{
			if (pollenEffect != null) {
				pollenEffect.Close();
			}
			
			StopCoroutine(CoroutineFunction); // 트윈 정지
			
			UIManager.Instance.Close(this);
			LandmarkInfoUI ui = UIManager.Instance.Open<LandmarkInfoUI>();
			if ( ui != null ) {
				ui.InitExp(objectId);
			}
		}
	}
}
