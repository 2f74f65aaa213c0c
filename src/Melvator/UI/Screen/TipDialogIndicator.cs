/*
 * Shows a speech bubble that follows a target object on screen, with its background sized to fit
 * the text. Create loads the prefab and calls Init, which places the bubble and sets the text.
 * Update then tracks the target each frame and destroys the bubble once the target is gone or
 * inactive. An intro bubble takes two clicks: the first fires the callback and swaps to the main
 * text, the second closes it.
 */
using System;
using Melvator.Data;
using Melvator.UnityUtils;
using UnityEngine;
using Melvator.Farm;

namespace Melvator.UI.Screen
{
    public class TipDialogIndicator : MonoBehaviour
    {
        /// <summary>
        /// 背景
        /// </summary>
        public UISprite Bg;
        
        /// <summary>
        /// テキスト
        /// </summary>
        public UILabel Label;

        /// <summary>
        /// 閉じるときのアニメーション
        /// </summary>
        public TweenAlpha TweenClose;
        
        /// <summary>
        /// ポジション補正
        /// </summary>
        public Vector3 PositionOffset;

        /// <summary>
        /// 対象
        /// </summary>
        private GameObject target;
        
        /// <summary>
        /// テキストキー
        /// </summary>
        private string textKey;
        
        /// <summary>
        /// イントロ
        /// </summary>
        private bool isIntro;

        /// <summary>
        /// 終了コールバック
        /// </summary>
        private System.Action animCallback;

        /// <summary>
        /// Returns null when the prefab cannot be loaded or instantiated; callers store the result,
        /// so null means no tip is open.
        /// </summary>
        public static TipDialogIndicator Create(GameObject target, string textKey, bool isIntro = false, System.Action animCallback = null)
        {
            var prefab = Assets.Load<GameObject>("UI/Prefab/UI/TipDialogIndicator.prefab");
            if (prefab == null)
            {
                return null;
            }

            var instance = GameObject.Instantiate(prefab);
            if (instance == null)
            {
                return null;
            }

            var result = instance.GetComponent<TipDialogIndicator>();
            result.Init(target, textKey, isIntro, animCallback);
            UIHelper.ChangeFont(instance);

            return result;
        }

        private void Update()
        {
            // Checks activeSelf, not activeInHierarchy, so only deactivating the target object
            // itself ends the bubble.
            if (this.target == null || !this.target.activeSelf)
            {
                GameObject.Destroy(this.gameObject);
                return;
            }

            if (MainCamera.Instance == null)
            {
                return;
            }
            
            // PositionOffset is added in world space before the conversion to UI coordinates.
            var pos = this.target.transform.position + this.PositionOffset;
            pos = MainCamera.Instance.WorldToUIPoint(pos);

            this.transform.position = pos;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="target">対象</param>
        /// <param name="textKey">テキストのキー</param>
        /// <param name="isIntro">イントロか</param>
        /// <param name="animCallback">アニメコールバック</param>
        public void Init(GameObject target, string textKey, bool isIntro, System.Action animCallback)
        {
            // Without a label or background the bubble closes at once. Destroy takes effect at the
            // end of the frame, so the caller still gets the instance.
            if (this.Label == null || this.Bg == null)
            {
                this.Close();
                return;
            }

            var pos = target.transform.position + this.PositionOffset;
            pos = MainCamera.Instance.WorldToUIPoint(pos);

            this.transform.position = pos;
            this.target = target;
            this.textKey = textKey;
            this.isIntro = isIntro;
            this.animCallback = animCallback;
            this.SetText();
        }

        /// <summary>
        /// テキストを設定します
        /// </summary>
        private void SetText()
        {
            // Intro bubbles show the shared intro text and keep textKey for the second stage; a
            // missing intro key closes the bubble.
            var text = string.Empty;
            if (this.isIntro)
            {
                var introKey = AimitTipData.GetIntroTextKey();
                if (string.IsNullOrEmpty(introKey))
                {
                    this.Close();
                    return;
                }

                text = L.Get(introKey, true);
            }
            else
            {
                text = L.Get(this.textKey, true);
            }

            // Both capitalisations of the player placeholder are replaced with the user's name.
            this.Label.text = text.Replace("(Player)", User.Instance.Info.Name).Replace("(player)", User.Instance.Info.Name);
            // Width is label width plus 40, clamped to 150–350: a 200-wide label gives 240, a
            // 400-wide one 350, a 50-wide one 150. Height is label height plus 30, at least 70,
            // and the label is raised by half of it.
            this.Bg.width = Mathf.Clamp(this.Label.width + 40, 150, 350);
            this.Bg.height = Mathf.Max(70, this.Label.height + 30);
            this.Label.transform.localPosition = new Vector3(0.0f, this.Bg.height / 2, 0.0f);
        }

        /// <summary>
        /// クリック
        /// </summary>
        public void OnClick()
        {
            // Clicks are ignored in edit mode, while visiting, or when the tutorial does not allow
            // this object.
            if (Farm.Farm.Instance.EditModeMgr.IsOnEditMode() || !Tutorial.Tutorial.Instance.IsEnable(this) 
				|| User.Instance.IsVisiting)
            {
                return;
            }

            if (this.isIntro)
            {
                // Clearing isIntro before SetText makes it load textKey instead of the intro text.
                this.isIntro = false;

                if (this.animCallback != null)
                {
                    this.animCallback();
                }

                this.SetText();
                return;
            }

            // Closing fades with TweenClose when one is assigned; otherwise the bubble is
            // destroyed at once.
            if (TweenClose != null)
            {
                TweenClose.PlayForward();
            }
            else
            {
                GameObject.Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            // Destroys the bubble immediately, intro or not, with no fade.
            GameObject.Destroy(this.gameObject);
        }
    }
}
