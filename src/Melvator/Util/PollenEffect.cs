/*
 * Spawns falling pollen sprites across the screen for a limited time. The static Create loads the
 * prefab, adds it under the given parent and calls the instance Create, which allocates the pollen
 * table and starts the spawn coroutine. Close stops spawning and destroys every tracked pollen and
 * the effect itself. Each pollen is keyed by the name it gets at spawn, so OnFinished can remove
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.Util{
	public class PollenEffect : MonoBehaviour {
		public GameObject Pollen;

		/// <summary>
		/// Live pollens keyed by their spawn index as a string; allocated only in Create(float), so
		/// Close and OnFinished rely on that call having run.
		/// </summary>
		private Dictionary< string,  GameObject> pollens;
		private bool isClosed = false;
		private float durationTime = 4.8f;
		
		public static PollenEffect Create( GameObject gameObj )
		{
			return Create( gameObj, 4.8f );
		}

		public static PollenEffect Create( GameObject gameObj, float duration )
		{
			// Returns null when the prefab cannot be loaded or added, so the caller gets no
			// effect.
			GameObject go = Assets.Load<GameObject>("UI/Prefab/UIEffect/PollenEffect.prefab");
			if( go == null ){
				return null;
			}

			GameObject container = NGUITools.AddChild( gameObj, go );
			if( container == null ){
				return null;
			}

			PollenEffect pollenEffect = container.GetComponent<PollenEffect>();
			pollenEffect.Create( duration );
			return pollenEffect;
		}

		public void Close()
		{
			this.isClosed = true;
			foreach( var p in pollens ){
				if( p.Value != null ){
					Destroy( p.Value );
				}
			}
			pollens.Clear();
			Destroy( gameObject );
		}
		

		public void Create( float duration )
		{
			durationTime = duration;
			this.pollens = new Dictionary<string, GameObject>();
			StartCoroutine( CreateCoroutine() );
		}


		private IEnumerator CreateCoroutine()
		{
            // Bounds are half the screen size around the centre; for example, a 1280-wide screen
            // gives x from -640 to 640.
            int leftX = -(Screen.width/2);
            int rightX = Screen.width/2;
            int upY = Screen.height/2;
            int downY = -(Screen.height/2);
            int idx = 0;
            float waitTime = 0.1f;
			float allTime = 0.0f;
            // Spawning stops once closed or after durationTime of summed waits; with the defaults
            // that is roughly 49 pollens, one every 0.1 s.
            while( isClosed == false && allTime <= durationTime) {
            	if (allTime > 5)
				{
					waitTime = 0.2f;
				}
                GameObject pollen = NGUITools.AddChild( this.gameObject, this.Pollen );
                pollen.SetActive( true );
                pollen.name = idx.ToString();
                UISprite sprite = pollen.GetComponent<UISprite>();
                TweenRotation tweenRotation = pollen.GetComponent<TweenRotation>();
                TweenScale tweenScale = pollen.GetComponent<TweenScale>();
                TweenPosition tweenPosition = pollen.GetComponent<TweenPosition>();
                // A pollen that lacks any needed component is not tracked and does not advance idx
                // or allTime; the loop retries after 0.05 s.
                if (sprite == null || tweenRotation == null || tweenScale == null || tweenPosition == null) {
                    yield return new WaitForSeconds(0.05f);
                    continue;
                }
                pollens.Add(idx.ToString(), pollen);
                Transform transform = pollen.transform;
                // The integer Random.Range excludes its max, so sprite names run from pollen_01 to
                // pollen_04.
                sprite.spriteName = string.Format("pollen_{0:D2}", Random.Range(1, 5));
                // A pollen starts 100 units above the top edge, up to 100 past either side, and
                // ends 100 below the bottom within the screen width.
                float startX = Random.Range(leftX - 100f, rightX + 100f);
                float startY = upY + 100;
                transform.localPosition = new Vector2(startX, startY);
                var endX = Random.Range(leftX, rightX);
                var endY = downY - 100;
                tweenPosition.from = new Vector2(startX, startY);
                tweenPosition.to = new Vector2(endX, endY);
                tweenPosition.duration = Random.Range(2f, 3f);
                // The random scale of 1 to 1.9 is applied at once, and the tween then moves to the
                // same size with one axis negated.
                float scale = Random.Range(1f, 1.9f);
                transform.localScale = new Vector2(scale, scale);
                tweenScale.from = new Vector2(scale, scale);
                if (Random.Range(0, 2) == 0)
                {
                    tweenScale.to = new Vector2(scale, -scale);
                }
                else
                {
                    tweenScale.to = new Vector2(-scale, scale);
                }
                tweenScale.duration = Random.Range(1f, 3f);
                tweenRotation.duration = Random.Range(1f, 5f);
                tweenScale.PlayForward();
                tweenRotation.PlayForward();
                tweenPosition.PlayForward();
				yield return new WaitForSeconds(waitTime);
				++idx;
				allTime += waitTime;
            }

		}

		/// <summary>
		/// Destroys a finished pollen and drops its table entry by the name set at spawn.
		/// </summary>
		public void OnFinished( GameObject obj ){
			Destroy( obj );
			this.pollens.Remove( obj.name );
		}
	}
}
