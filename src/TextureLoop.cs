using UnityEngine;
using System.Collections;

// レンダラーのマテリアルのUVをアニメーションにするコンポーネント
public class TextureLoop : MonoBehaviour {
	// UVアニメーションの分割数
	public float uvAnimationTileX = 24;
	public float uvAnimationTileY = 1;
	// 一回だけ再生する
	public bool IsTemporary;
	public float framesPerSecond = 10.0f;

	void Start() {
		// アニメーション開始
		StartCoroutine(PlayLoop());
	}

	IEnumerator PlayLoop() {
		Renderer renderer = GetComponent<Renderer>();
		if (null == renderer) {
			yield break;
		}

		// UV y counts up from the bottom, so the first cell of the top row sits at 1 - size.y.
		var size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
		renderer.material.mainTextureScale = size;

		while (true) {
			for (var vIndex = 0; vIndex < uvAnimationTileY; vIndex++) {
				for (var uIndex = 0; uIndex < uvAnimationTileX; uIndex++) {
					renderer.material.mainTextureOffset = new Vector2(uIndex * size.x, 1.0f - (vIndex + 1) * size.y);
					yield return new WaitForSeconds(1.0f / framesPerSecond);
				}
			}

			if (IsTemporary) {
				yield break;
			}
		}
	}
}
