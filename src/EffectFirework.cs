using UnityEngine;

/// <summary>
/// 축하 화면의 불꽃놀이. 꺼 둔 자식 불꽃(FireworkColorTint)을 본떠 하나씩 터뜨린다.
/// 터진 불꽃은 스스로 사라지므로 Start 를 부를 때마다 다시 터진다.
/// </summary>
public class EffectFirework : MonoBehaviour {

	public void Start() {
		FireworkColorTint[] fireworks = GetComponentsInChildren<FireworkColorTint>(true);
		for (int i = 0; i < fireworks.Length; i++) {
			if (fireworks[i].gameObject.activeSelf) {
				continue;
			}
			GameObject firework = NGUITools.AddChild(gameObject, fireworks[i].gameObject);
			firework.SetActive(true);
		}
	}
}
