/*
 * Plays one firework. It hides the effect, picks a random bright tint, waits a delay, plays one of
 * three firework sounds and then starts a 3×3 sprite-sheet animation with that tint. With Type
 * Effect_3d it tints the AddEffect renderer's material and adds a TextureLoop. Otherwise it tints
 * the UITexture on this object and adds a one-shot UITextureLoop, which fades, shrinks and then
 * destroys the object. Start runs as a coroutine, so everything after the delay happens on a later
 * frame.
 */
using UnityEngine;
using System.Collections;

public class FireworkColorTint : MonoBehaviour {

	public UnityEngine.Renderer AddEffect;
	/// <summary>
	/// 発生までの時間
	/// </summary>
	public float delaySec;
	/// <summary>
	/// 消滅までの時間
	/// </summary>
	public float deletSec;
	/// <summary>
	/// アルファ変化にかける時間
	/// </summary>
	public float alphaduration;
	/// <summary>
	/// 消滅時までの大きさ
	/// </summary>
	public float AfterSize;
	/// <summary>
	/// エフェクトの再生が完了するまで速度
	/// </summary>
	public float playSpeed;
	/// <summary>
	/// エフェクト3dは色が薄いのでこの２択
	/// </summary>
	public EffectType Type;

	IEnumerator Start() {
		// 色を指定して再生
		if (AddEffect != null) {
			// 再生前に非表示
			AddEffect.enabled = false;
		}
		else {
			// 再生前に非表示
			gameObject.GetComponent<UITexture>().enabled = false;
		}
		// In every case one channel ends at or above about 0.5: it is either pinned at 254/255 or
		// drawn from the upper range. This keeps the tint bright.
		float r = 0f;
		float g = 0f;
		float b = 0f;
		float n = 255f;
		// The int overloads of Random.Range exclude the maximum. Top is 128–253, Bottom is 1–127
		// and All is 1–253, and standard below is 1–4, so each of the four cases can be chosen.
		float RandomCaseTop=Random.Range(128, 254);
		float RandomCaseBottom=Random.Range(1,128);
		float RandomCaseAll=Random.Range(1,254);
		int standard = Random.Range(1, 5);
		switch (standard) {
		case 1:
			r = 254f / n;
			g = RandomCaseTop / n;
			b = RandomCaseBottom / n;
			break;
		case 2:
			r = RandomCaseTop / n;
			g = 254 / n;
			b = RandomCaseAll / n;
			break;
		case 3:
			r = RandomCaseBottom / n;
			g = RandomCaseTop / n;
			b =  254 / n;
			break;
		case 4:
			g = 20 / n;
			r = RandomCaseAll / n;
			b =  RandomCaseAll / n;
			// r and b come from the same RandomCaseAll, so they are equal here and this test holds
			// exactly when that value is below 128. For example, 100 gives r = b ≈ 0.39, and then
			// r is raised to RandomCaseTop/255, such as 200/255 ≈ 0.78.
			if (r < 0.5f && b < 0.5f) {
				r=RandomCaseTop/n;
			}
			break;
		}
		Color color = new Color (r, g, b);
		// A zero or negative delay is replaced by a random 0–1.5 seconds and stored back in
		// delaySec.
		if (delaySec <= 0) {
			delaySec = Random.Range (0f, 1.5f);
		}
		yield return new WaitForSeconds(delaySec);
		string soundName = string.Empty;
		// Random.Range(0, 3) returns 0, 1 or 2, so one of the three sounds is always chosen.
		switch (Random.Range(0, 3)) {
			case 0:
				soundName = "firework01.ogg";
				break;
			case 1:
				soundName = "firework02.ogg";
				break;
			case 2:
				soundName = "firework03.ogg";
				break;
		}
		Melvator.Sound.SoundManager.Instance.PlaySound( soundName, Melvator.Sound.SoundType.E_EFFECT_TYPE);
		if(Type==EffectType.Effect_3d){
			Start3dEffect(color);
		}else{
			Start2dEffect(color);
		}


	}
	/// <summary>
	/// Needs AddEffect set. Renderer.material gives this object its own material instance, so the
	/// tint does not change other fireworks sharing the asset.
	/// </summary>
	private void Start3dEffect(Color color){
		AddEffect.enabled = true;
		// TintColorはUnlit/Fireworksシェーダーで追加したプロパティです
		AddEffect.material.SetColor ("_TintColor", color);
		TextureLoop textureLoop = gameObject.AddComponent<TextureLoop> ();
		if (null == textureLoop) {
			return;
		}
		// 切り取るテクスチャのXサイズ
		textureLoop.uvAnimationTileX = 3;
		// 切り取るテクスチャのYサイズ
		textureLoop.uvAnimationTileY = 3;
		textureLoop.IsTemporary = false;
		textureLoop.framesPerSecond = 25.0f;

	}
	/// <summary>
	/// The UITextureLoop plays the 3×3 sheet once at playSpeed frames per second. It then fades and
	/// scales to AfterSize over alphaduration and destroys the object. Its Start runs on a later
	/// frame, after the colour and enabled state set below.
	/// </summary>
	public void Start2dEffect(Color color){
		UITexture texture = gameObject.GetComponent<UITexture>();
		// 切り取るテクスチャのXサイズ
		UITextureLoop textureLoop = gameObject.AddComponent<UITextureLoop> ();
		if (null == textureLoop) {
			return;
		}
		textureLoop.UvAnimationTileX = 3;
		// 切り取るテクスチャのYサイズ
		textureLoop.UvAnimationTileY = 3;
		textureLoop.IsTemporary = true;
		textureLoop.FramesPerSecond= playSpeed;
		textureLoop.DeleteTime = deletSec;
		textureLoop.HighLightStop = new Vector3 ((float)0.6, (float)0.3);
		textureLoop.AfterSize = AfterSize;
		textureLoop.alphaduration = alphaduration;
		// TintColorはUnlit/Fireworksシェーダーで追加したプロパティです
		texture.color =color;
		texture.enabled = true;
		// 手前に表示させておく
		texture.depth = 100;

	}
}
