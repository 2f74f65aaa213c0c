/*
 * Animates an on/off switch by reversing four tweens together, so each Toggle call flips the look
 * and a second call restores it.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.Action;
using Melvator.GameAction.User;
using Melvator.Response;

namespace Melvator.UI.Slot {
    public class OptionToggleSlot : MonoBehaviour {
        /// <summary>
        /// The tweens' current direction is the only record of on or off here; no bool is stored.
        /// </summary>
        public GameObject OnBg;
        public GameObject Btn;
        public GameObject Off;
        public GameObject On;

        /// <summary>
        /// 토글 온오프
        /// </summary>
        public void Toggle() {
            // 버튼의 객체의 배경이 파랗게 채워진다
            OnBg.GetComponent<TweenAlpha>().Toggle();

            // 버튼 UIButton 객체가 좌우로 오고간다.
            Btn.GetComponent<TweenPosition>().Toggle();

            // On, Off 모양이 작아지면서 크게 커진다.
            Off.GetComponent<TweenScale>().Toggle();
            On.GetComponent<TweenScale>().Toggle();
        }
    }
}
