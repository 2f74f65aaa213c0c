/*
 * Steps a UITexture's uvRect through a grid sprite sheet at FramesPerSecond, row by row from the
 * top left. When the pass ends it either destroys the object, or first fades it out and scales it
 * to AfterSize over alphaduration. Start launches PlayLoop. IsTemporary limits it to one pass;
 * otherwise passes repeat until StopAnimation clears playing.
 */
using UnityEngine;
using System.Collections;

// テクスチャのUVをアニメーションにするコンポーネント
public class UITextureLoop : MonoBehaviour {
	// UVアニメーションの分割数
	public Vector2 HighLightStop=new Vector2(0,0);
	public float UvAnimationTileX = 24;
	public float UvAnimationTileY = 1;
	public float DeleteTime;
	public float alphaduration;
	public float AfterSize;
	public bool IsTemporary;
	public float FramesPerSecond = 10.0f;
	void Start() {
		// アニメーション開始
		RestartAnimation();
	}
	IEnumerator PlayLoop() {
		if (playing) {
			yield break;
		}

		playing = true;

		UITexture texture = GetComponent<UITexture>() as UITexture;
		if (null == texture) {
			yield break;
		}

		// FramesPerSecond must be above zero; 10 gives a 0.1 s wait per frame.
		var waitTime = 1.0f / FramesPerSecond;

		// For 3×3, each cell is 1/3 wide and high, and the first cell sits at (0, 0.667) because
		// UV y counts up from the bottom.
		var size = new Vector2(1.0f / UvAnimationTileX, 1.0f / UvAnimationTileY);

		while (playing) {
			var prevU = 0.0f;
			var prevV = 1.0f - size.y;

			for (var vIndex = 0; vIndex < UvAnimationTileY; vIndex++) {
				for (var uIndex = 0; uIndex < UvAnimationTileX; ++uIndex) {
					texture.uvRect =new Rect(new Vector2(prevU, prevV), size);
									prevU += size.x;

					// A cell whose corner is at or below HighLightStop ends its row at once,
					// without a wait. For 3×3 with (0.6, 0.3), that is the bottom row's first
					// cell.
					if ((texture.uvRect.x <= HighLightStop.x) && (texture.uvRect.y <= HighLightStop.y)) {
						break;
					}
					yield return new WaitForSeconds(waitTime);
				}

				prevU = 0.0f;
				prevV -= size.y;
			}

			if (IsTemporary) {
				break;
			}
			yield return null;

		}
		if (alphaduration <= 0) {
			Destroy (gameObject);
		} else {
			gameObject.AddComponent<TweenAlpha>();
			gameObject.AddComponent<TweenScale>();
			TweenScale tweensize = gameObject.GetComponent<TweenScale>()as TweenScale;
			TweenAlpha tweenalpha = gameObject.GetComponent<TweenAlpha>()as TweenAlpha;
			tweenalpha.from = 1;
			tweenalpha.to = 0;
			tweenalpha.duration = alphaduration;
			tweensize.from = new Vector3(1,1,1);
			tweensize.to = new Vector3(AfterSize,AfterSize,AfterSize);
			tweensize.duration =alphaduration;
			yield return new WaitForSeconds (alphaduration);
			Destroy (gameObject);

		}
	}

	/// <summary>
	/// テクスチャのUVアニメーションを再スタート.
	/// </summary>
	public void RestartAnimation() {
		if (!playing) {
			loop = StartCoroutine(PlayLoop());
		}
	}

	/// <summary>
	/// テクスチャのUVアニメーションを停止.
	/// </summary>
	public void StopAnimation() {
		playing = false;
		if (loop != null) {
			StopCoroutine(loop);
			loop = null;
		}

	}

    bool playing;
    Coroutine loop;
}
