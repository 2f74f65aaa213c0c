using UnityEngine;

namespace Melvator.Effect
{
    /// <summary>
    /// 공사 상자 이펙트의 부품 목록. 공사가 끝나면 effectList 는 지워지고 othereffectList 는 TweenAlpha 로 흐려진다.
    /// </summary>
    public class EffectController : MonoBehaviour
    {
        public GameObject[] effectList = new GameObject[0];
        public GameObject[] othereffectList = new GameObject[0];
    }
}
