/*
 * Drives a farm character that flies a two-leg tour along Bezier paths when a delivery is made,
 * and flies in from off-screen on arrival. Init runs for the object's lifetime. It first swaps in
 * the Christmas animator and effect anchors when today's date falls in a configured range, then
 * ticks once a second to offer a TipDialogIndicator. The isMoving flag is shared state:
 * Delivering, Arriving and PlayAnim set it while they run, and OnClick, the tip loop and
 * ReceiveReward refuse to act while it is true. A particle effect marks a pending board-quest
 * reward. It is hidden when the reward is claimed or a delivery begins, and shown again after each
 * landing.
 */
using Holoville.HOTween;
using Melvator;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.BoardQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Tutorial;
using Melvator.UI.Screen;
using Melvator.Util;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Melvator.Farm
{
    public class Aimit : MonoBehaviour
    {
        /// <summary>
        /// 飛行途中でのアニメーション速度
        /// </summary>
		public float speedFactor = 1.0f;
		
		/// <summary>
        /// 移動用オブジェクト
        /// </summary>
        public Transform[] transforms;

        /// <summary>
        /// アニメーター
        /// </summary>
        public Animator animator;
        
        /// <summary>
        /// クリスマスアニメーター
        /// </summary>
        public Animator xmasAnimator;

        /// <summary>
        /// 影のオブジェクト
        /// </summary>
        public GameObject shadow;

        /// <summary>
        /// 移動中光らせない
        /// </summary>
        public bool isMoving;

        /// <summary>
        /// 飛来完了時に実行するイベンド
        /// </summary>
        public EventDelegate onLand;

        /// <summary>
        /// 退場時の軌道
        /// </summary>
        public BezierPath outPath;

        /// <summary>
        /// 飛来時の軌道
        /// </summary>
        public BezierPath inPath;

        /// <summary>
        /// クリスマスのエフェクトコンテナ
        /// </summary>
        public GameObject XmasEffectContainer;

        /// <summary>
        /// クリスマスのエフェクトトランスフォーム
        /// </summary>
        public Transform XmasEffectTransform;

        /// <summary>
        /// エフェクトのコンテナ
        /// </summary>
        public GameObject EffectContainer;
        
        /// <summary>
        /// エフェクトのトランスフォーム
        /// </summary>
        public Transform EffectTransform;

		/// <summary>
		/// Reward effect instance, created on the first ShowRewardEffect call and after that only
		/// toggled active while it exists.
		/// </summary>
		private GameObject effect;
		
		/// <summary>
		/// The tip currently shown above this object. Unity's overloaded null check makes it
		/// compare as null once the dialog has destroyed itself, which is how this class notices a
		/// closed tip.
		/// </summary>
		private TipDialogIndicator TipDialog;
        
        /// <summary>
        /// Number of one-second ticks between tip attempts in Init, read from settings with a
        /// default of 600, about ten minutes.
        /// </summary>
        private int tipTimeInterval;

        /// <summary>
        /// True only when the animator exists and its base layer (index 0) is in the named state.
        /// </summary>
        private bool isAniName(string name)
        {
            return animator != null && animator.GetCurrentAnimatorStateInfo(0).IsName(name);
        }

        public IEnumerator Init()
        {
            // SetAimit runs first so the Fly1 play and every later animation go to the Christmas
            // animator when it has been swapped in.
            this.SetAimit();
			
			if (Farm.Instance.user.BoardQuestAuxiliary.Reward != null)
            {
				this.animator.Play("Fly1");
                this.ShowRewardEffect();
            }
			
            tipTimeInterval = SettingData.GetSettingValueAsInteger("AimitTipTimer", 600);

            int currentTimeInterval = 0;

            // Ticks once per second and currentTimeInterval counts the ticks, so with the default
            // of 600 a tip is attempted every 600 ticks.
            while (true)
            {
                yield return new WaitForSeconds(1.0f);
                currentTimeInterval++;

                if (TipDialog != null)
                {
                    // The tip is hidden, not destroyed, while the player visits another farm, and
                    // shown again on the first tick after returning.
                    TipDialog.gameObject.SetActive(!User.Instance.IsVisiting);
                }

                if (currentTimeInterval >= tipTimeInterval)
                {
                    // The counter resets before the checks. A skipped attempt (tip already open,
                    // moving, or tutorial disallowing) therefore waits a full interval again.
                    currentTimeInterval = 0;

					if (TipDialog != null
						|| this.isMoving
						|| !Tutorial.Tutorial.Instance.IsEnable(this))
                    {
                        continue;
                    }

                    // A completed board quest takes priority; otherwise the visit tip is used.
                    AimitTipType type = HasCompleteBoardQuest() ? AimitTipType.Quest : AimitTipType.Visit;

                    var animKey = string.Empty;
                    var textKey = AimitTipData.GetTextKeyAndAnimKey(type, out animKey);
                    if (string.IsNullOrEmpty(textKey))
                    {
                        continue;
                    }

                    // A non-empty animation key makes the dialog an intro. It first shows the
                    // intro text, and the click that advances it fires this trigger on the
                    // animator.
                    bool isIntro = !string.IsNullOrEmpty(animKey);

                    TipDialog = TipDialogIndicator.Create(this.gameObject, textKey, isIntro, () =>
                    {
                        this.animator.SetTrigger(animKey);
                    });
                }
            }
        }

        /// <summary>
        /// Swaps in the Christmas animator and effect anchors when the local date is within the
        /// configured range. It does nothing if any Christmas reference is unassigned or the
        /// setting does not split into exactly four parts. Each part must parse as an integer,
        /// since int.Parse throws otherwise.
        /// </summary>
        private void SetAimit()
        {
            if (xmasAnimator == null || XmasEffectContainer == null || XmasEffectTransform == null)
            {
                return;
            }

            var xmasDayRange = SettingData.GetSettingValue("XmasAimit", "12,20,12,25").Split(',');
            if (xmasDayRange.Length != 4)
            {
                return;
            }

            int xmasStartM = int.Parse(xmasDayRange[0]);
            int xmasStartD = int.Parse(xmasDayRange[1]);
            int xmasEndM = int.Parse(xmasDayRange[2]);
            int xmasEndD = int.Parse(xmasDayRange[3]);

            var now = Timer.LocalNow();
            var m = now.Month;
            var d = now.Day;
            
            // Dates are packed as month*100+day for comparison: with the default setting, December
            // 22 gives 1222, which lies between 1220 and 1225.
            var today = m * 100 + d;
            if (xmasStartM * 100 + xmasStartD <= today && today <= xmasEndM * 100 + xmasEndD)
            {
                animator.gameObject.SetActive(false);
                xmasAnimator.gameObject.SetActive(true);

                // Reassigning the fields, not only toggling objects, sends every later animator
                // call and ShowRewardEffect's placement to the Christmas versions.
                animator = xmasAnimator;
                EffectContainer = XmasEffectContainer;
                EffectTransform = XmasEffectTransform;
            }
        }

        /// <summary>
        /// 達成クエストがあるか
        /// </summary>
        private bool HasCompleteBoardQuest()
        {
            // Stops at the first completed quest; null entries are skipped.
            foreach (var model in User.Instance.BoardQuest)
            {
                if (model.Value != null && model.Value.IsCompleted(User.Instance))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// クリックしたときに発火するイベント
        /// </summary>
        public void OnClick()
        {
            // Clicks are ignored while moving, visiting or editing the farm. An open tip takes the
            // click before any reward handling.
            if (isMoving || User.Instance.IsVisiting 
				|| Farm.Instance.EditModeMgr.IsOnEditMode())
            {
                return;
            }

            if (TipDialog != null)
            {
                TipDialog.OnClick();
                return;
            }

            // ReceiveReward must run before PlayAnim is started. StartCoroutine runs PlayAnim up
            // to its first yield at once, setting isMoving, and ReceiveReward returns early while
            // isMoving is true.
            if (User.Instance.BoardQuestAuxiliary.Reward != null)
            {
                this.ReceiveReward();
                this.StartCoroutine(this.PlayAnim(AimitTipType.Cheer, "Land"));
            }
            else
            {
                this.StartCoroutine(this.PlayAnim(AimitTipType.Normal, string.Empty));
            }
        }

        /// <summary>
        /// アニメーションを発火する
        /// </summary>
        private IEnumerator PlayAnim(AimitTipType type, string animKeyPrefix)
        {
            // Without the Land prefix nothing here yields, so the whole method runs inside the
            // StartCoroutine call and isMoving is true only during it.
            this.isMoving = true;
            
            var animKey = string.Empty;
            var textKey = AimitTipData.GetTextKeyAndAnimKey(type, out animKey);
            // The prefix is joined to the tip data's key: a data key X with the Land prefix gives
            // trigger LandX. An empty data key gives plain "Land", and with both empty no trigger
            // is set.
            animKey = string.Format("{0}{1}", animKeyPrefix, animKey);

            if (!string.IsNullOrEmpty(animKey))
            {
                this.animator.SetTrigger(animKey);

                if (animKeyPrefix == "Land")
                {
                    // During the 4.5-second wait isMoving is cleared so a delivery or arrival can
                    // start. If one has set it again by the end, that flight owns the object and
                    // the tip is dropped.
                    this.isMoving = false;

					yield return new WaitForSeconds(4.5f);
					
                    if (this.isMoving)
                    {
                        yield break;
                    }
                }
            }

            // A tip is shown only if none is already open, so a tip created during the wait is
            // kept.
            if (!string.IsNullOrEmpty(textKey) && Tutorial.Tutorial.Instance.IsEnable(this) 
				&& TipDialog == null)
            {
                TipDialog = TipDialogIndicator.Create(this.gameObject, textKey);
            }

            this.isMoving = false;
        }

        /// <summary>
        /// Hides the reward effect and sends the board-quest reward request. It is ignored while
        /// moving or when no reward is pending.
        /// </summary>
        private void ReceiveReward()
        {
            if (this.isMoving || User.Instance.BoardQuestAuxiliary.Reward == null)
            {
                return;
            }
			
			HideRewardEffect();

            var action = new BoardQuestRewardAction(User.Instance.Context)
            {
                GameObject = this.gameObject,
            };
            
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(action, false, 
                !Tutorial.Tutorial.Instance.IsEnable(null));
            
            helper.StartCoroutine(
                response => { return true; },
                response =>
                {
                    Farm.Instance.Reconnect();
                    return true;
                },
                false
            );
        }
        
        /// <summary>
        /// Public entry for a delivery; the coroutine runs on this component, so deactivating the
        /// object stops it.
        /// </summary>
        public void Delivery()
        {
            this.StartCoroutine(this.Delivering());
        }

        /// <summary>
        /// ノルマを届けた際に遊覧するまでの一連の処理
        /// </summary>
        private IEnumerator Delivering()
        {
            this.isMoving = true;
			this.HideRewardEffect();
			
			if (TipDialog != null)
            {
                TipDialog.Close();
            }
			
            this.animator.Play("Fly1");

            // Turns to face left over 0.8 seconds while the outbound leg begins.
            HOTween.To(this.transform, 0.8f, "rotation", Quaternion.LookRotation(Vector3.left), false,
                EaseType.Linear, 0.0f);

            var time = 0.0f;

            while (true)
            {
                time += Time.deltaTime;
                // The path parameter grows linearly, and speedFactor scales both the rate and the
                // leg length, so t reaches 0.4 × 8 = 3.2 at the end of the leg. With speedFactor 2
                // the leg takes 4 seconds. speedFactor must be positive, since leg durations
                // divide by it.
                var speed = 0.4f * time * this.speedFactor;

                var to = this.outPath.GetPositionByT(speed);
                this.transform.position = to;

                var shadowPos = this.shadow.transform.position;
                // The shadow's world height mirrors the object below the ground plane. At y = 3
                // the shadow sits at -3, and when the object is at or below 0 the shadow stays at
                // 0.
                shadowPos.y = Mathf.Min(0.0f, -this.transform.position.y);
                this.shadow.transform.position = shadowPos;

                if (time >= 8.0f / this.speedFactor)
                {
                    break;
                }

                yield return null;
            }

            // The timer restarts for the inbound leg. The three rotation tweens below are
            // scheduled now with delays, chaining back (6–8), right (8–9) and forward (9–10) in
            // units of 1/speedFactor seconds, so the last turn ends as the leg ends.
            time = 0.0f;
            HOTween.To(this.transform, 2.0f / this.speedFactor, "rotation", Quaternion.LookRotation(Vector3.back), false,
                EaseType.Linear, 6.0f / this.speedFactor);

            HOTween.To(this.transform, 1.0f / this.speedFactor, "rotation", Quaternion.LookRotation(Vector3.right),
                false, EaseType.Linear, 8.0f / this.speedFactor);

            HOTween.To(this.transform, 1.0f / this.speedFactor, "rotation", Quaternion.LookRotation(Vector3.forward),
                false,
                EaseType.Linear, 9.0f / this.speedFactor);

            while (true)
            {
                time += Time.deltaTime;
                float speed = 0.4f * time * this.speedFactor;

                var to = this.inPath.GetPositionByT(speed);
                this.transform.position = to;

                var shadowPos = this.shadow.transform.position;
                shadowPos.y = Mathf.Min(0.0f, -this.transform.position.y);
                this.shadow.transform.position = shadowPos;

                // The inbound leg ends after 10/speedFactor seconds, when t has reached 0.4 × 10 =
                // 4.
                if (time > 10.0f / this.speedFactor)
                {
                    break;
                }

                yield return null;
            }
            
            // The effect is shown on every landing, whether or not a reward is pending.
            this.ShowRewardEffect();
            this.isMoving = false;
            
            if (this.onLand != null)
            {
                this.onLand.Execute();
            }
        }
		
		/// <summary>
		/// On first use, loads the effect and places it under EffectContainer with
		/// EffectTransform's pose. It returns without showing anything if the prefab or instance is
		/// missing.
		/// </summary>
		private void ShowRewardEffect()
        {
            if (this.effect == null)
            {
                var prefab = Assets.Load<GameObject>("Effect/ID11.prefab");
                if (prefab == null)
                {
                    return;
                }

                this.effect = Instantiate(prefab);
                if (this.effect == null)
                {
                    return;
                }

                this.effect.transform.parent = this.EffectContainer.transform;
                this.effect.transform.position = this.EffectTransform.position;
                this.effect.transform.rotation = this.EffectTransform.rotation;
                this.effect.transform.localScale = this.EffectTransform.localScale;
            }

            this.effect.SetActive(true);
        }

        private void HideRewardEffect()
        {
            if (this.effect == null)
            {
                return;
            }

            this.effect.SetActive(false);
        }


        /// <summary>
        /// 画面外に非表示し、来訪時に非表示
        /// </summary>
        public void Hide()
        {
            // isMoving stays true while hidden, so clicks and tips are ignored until Arriving
            // lands. Deactivating the object also stops its running coroutines and makes any open
            // tip destroy itself on its next Update.
            this.isMoving = true;
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 来訪するまでを実行
        /// </summary>
        public void Arrive()
        {
            this.gameObject.SetActive(true);
            this.StartCoroutine(this.Arriving());
        }

        /// <summary>
        /// 来訪するまでを実行
        /// </summary>
        private IEnumerator Arriving()
        {
            this.isMoving = true;
            // Starts at transforms[3] facing left, eases to transforms[1] over 8 seconds, then
            // settles onto transforms[0] in one second, so transforms needs at least four entries.
            this.transform.rotation = Quaternion.LookRotation(Vector3.left);

            var duration = 8.0f;
            this.animator.Play("Fly0");
            this.transform.position = this.transforms[3].position;

            HOTween.To(this.transform, duration, "position", this.transforms[1].position, false, EaseType.EaseOutSine,
                0.0f);

            yield return new WaitForSeconds(duration);

            duration = 1.0f;
            this.animator.SetTrigger("Land");

            HOTween.To(this.transform, duration, "position", this.transforms[0].position);

            HOTween.To(this.transform, duration, "rotation", Quaternion.Euler(Vector3.right), false, EaseType.Linear,
                0.0f);
            HOTween.To(this.shadow.transform, duration, "localScale", new Vector3(0.7f, 0.7f, 1.0f));

            yield return new WaitForSeconds(duration);
            
            this.ShowRewardEffect();

            // onLand runs only after isMoving is cleared, so its handler can start another
            // animation or flight.
            this.isMoving = false;

            if (this.onLand != null)
            {
                this.onLand.Execute();
            }
        }
    }
}
