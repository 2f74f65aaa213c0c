/*
 * Plays the landmark exp-up animation and then hands off to the next popup. Init checks that a
 * landmark row exists for the given data id and level, stores the result values, draws the
 * decoration icon twice with a pulsing glow on the front copy, and starts a burst of star sprites.
 * When the FadeIn tween finishes, or back is pressed, Close shuts this UI. It then opens either
 * the level-up popup or the exp result popup, passing the stored values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;

using Melvator.UI.small;

namespace Melvator.UI.Large
{
	public class LandmarkExpUpAnimUI : UIBase
	{
		public UISprite TextureBack;
		public UISprite TextureForward;
		public TweenAlpha FadeIn;
		public GameObject SlotTween;
		public List<Transform> EffectStarPos;

		float unitIncreaseAlpha;
		UITexture texture;
		/// <summary>
		/// Created in Init for this instance's glow texture; OnDestroy destroys it so it does not
		/// outlive the UI.
		/// </summary>
		Material textureMaterial;

		string objectId;
		int exp;
		int level;
		bool isLevelUp;

		public override void OnBackBtn()
		{
			Close();
		}

		void OnDestroy()
		{
			if ( textureMaterial != null ) {
				Destroy(textureMaterial);
			}
		}

		void Close()
		{
			UIManager.Instance.Close(this);
			// These fields are set by Init; if Init bails out before storing them, isLevelUp is
			// still false, so the result popup branch is taken.
			if ( isLevelUp == true ) {
				LandmarkLevelUpUI ui = UIManager.Instance.Open<LandmarkLevelUpUI>();
				if ( ui != null ) {
					ui.Init(objectId, level);
				}

				Farm.Farm.Instance.UpgradeFacility(objectId);
			} else {
				LandmarkExpUpResultUI ui = UIManager.Instance.Open<LandmarkExpUpResultUI>();
				if ( ui != null ) {
					ui.Init(objectId, exp);
				}
			}
		}
	
		public void Init(string objectId, string dataId, int exp, int level, bool isLevelUp)
		{
			if ( string.IsNullOrEmpty(dataId) == true ) {
				Close();
				return;
			}

			LandmarkData data = ConstData.Instance.Landmark.Find(
				(x) => x.DataId == dataId && x.Level == level
			);
			if ( data == null ) {
				Close();
				return;
			}

			this.objectId = objectId;
			this.exp = exp;
			this.level = level;
			this.isLevelUp = isLevelUp;

			if ( FadeIn != null ) {
				FadeIn.AddOnFinished(Close);
			}

			if ( TextureBack != null ) {
				UIHelper.SetDecoIcon(TextureBack, dataId, data.PrefabIdx, 4.15f);
			}

			if ( TextureForward != null ) {
				UIHelper.SetDecoIcon(TextureForward, dataId, data.PrefabIdx, 4.15f);

				texture = TextureForward.GetComponentInChildren<UITexture>();
				if ( texture != null ) {
					// Alpha ping-pongs between 0 and 1 over 0.3 seconds each way, so the front
					// icon appears to pulse.
					textureMaterial = new Material(Shader.Find("Melvator/Particles/Additive Back Cull"));
					texture.material = textureMaterial;
					texture.alpha = 0f;
					TweenAlpha tween  = texture.gameObject.AddComponent<TweenAlpha>();
					tween.from = 0f;
					tween.to = 1f;
					tween.duration = 0.3f;
					tween.style = UITweener.Style.PingPong;
					tween.PlayForward();
				}
			}

			StartCoroutine(EffectStarCoroutine());
		}

		IEnumerator EffectStarCoroutine()
		{
			if ( EffectStarPos == null ) {
				yield break;
			}

			int posCount = EffectStarPos.Count;
			// Spawns 50 stars, one every 0.04 seconds, so the burst lasts about two seconds. Each
			// star copies SlotTween at a random anchor, uses scale 1 or 1.5 with even odds, flies
			// to this UI's local origin and is destroyed when its tween ends.
			for ( int cnt = 0 ; cnt < 50 ; ++cnt ) {
				int idx = Random.Range(0, posCount);
				Vector3 pos = EffectStarPos[idx].localPosition;
				GameObject obj = Instantiate(SlotTween) as GameObject;
				obj.transform.parent = transform;
				obj.transform.localPosition = new Vector3(pos.x, pos.y);

				float scale = (Random.Range(0, 2) == 0) ? 1.0f : 1.5f;
				obj.transform.localScale = new Vector3(scale, scale, 1f);
				obj.SetActive(true);

				TweenPosition tween = obj.GetComponent<TweenPosition>();
				if ( tween != null ) {
					tween.from = obj.transform.localPosition;
					tween.to = Vector3.zero;
					tween.PlayForward();
					tween.AddOnFinished(() => {
						DestroyImmediate(obj);
					});
				}

				yield return new WaitForSeconds(0.04f);
			}
		}
	}
}
