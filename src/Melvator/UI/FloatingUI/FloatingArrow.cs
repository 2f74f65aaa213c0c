/*
 * Shows an arrow sprite at a screen position and makes it pulse and jitter for a given number of
 * seconds. Show places the arrow and starts the Tremble coroutine by name. Cancel and Hide stop
 * that coroutine and deactivate the object.
 */
using UnityEngine;
using System.Collections;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// 矢印UIの表示を行う.
    /// </summary>
    public class FloatingArrow : FloatingUIBase
    {
        /// <summary>
        /// 揺れ処理別スレッド呼び出し用文字列コンスタント.
        /// </summary>
        private const string CoroutineTremble = "Tremble";

        /// <summary>
        /// 矢印スプライト.
        /// </summary>
        public UISprite Arrow;

        #region Public Method

        /// <summary>
        /// 矢印UIを表示する.
        /// </summary>
        /// <param name="target">Target対象ゲームオブジェクト.</param>
        /// <param name="position">Position表示位置.</param>
        /// <param name="time">time.秒. 表示維持時間.</param>
        public void Show(GameObject target, Vector3 position, float time)
        {
            // Set before UpdateArrowPosition, which reads this offset to lift the arrow above the
            // converted point.
            this._posOffset.y = 0.17f;

            // Switched off here and switched back on in Hide, so the two calls must stay paired.
            this.SetActivateUpdatePosition(false);
            base.Show(target);
            this.UpdateArrowPosition(position);

            this.gameObject.SetActive(true);

            // 揺れ処理.
            base.StopCoroutine(CoroutineTremble);
            // The coroutine is started by name so the name-based StopCoroutine calls can stop it.
            // The stop just above makes a repeated Show restart the tremble instead of running two
            // at once.
            base.StartCoroutine(CoroutineTremble, time);
        }

        /// <summary>
        /// 矢印表示位置変更.
        /// </summary>
        /// <param name="position">Position 座標.</param>
        private void UpdateArrowPosition(Vector3 position)
        {
            // The screen position is converted through the UI camera, not the main camera, so the
            // arrow lands in UI world space.
            Vector3 CalcPosition = UnityUtils.MainCamera.Instance.uiCamera.ScreenToWorldPoint(position);

            CalcPosition.y += this._posOffset.y;

            transform.position = CalcPosition;
        }
        #endregion Public Method

        #region Event Method
        /// <summary>
        /// 揺れ処理(拡大縮小しながら揺らす).
        /// </summary>
        /// <returns>The tremble coroutine.</returns>
        public IEnumerator Tremble(float time)
        {
            float interval = 0.02f;
            Vector3 beginScale = new Vector3(0.8f, 0.1f, 1.0f);
            Vector3 endScale = new Vector3(1.6f, 2.0f, 1.0f);
            float[] rangeX = new float[] { -0.02f, 0.02f, -0.04f, 0.04f };
            float[] rangeY = new float[] { 0.04f, -0.04f, 0.02f, -0.02f };
            int rangeIndex = 0;

            float currTime = 0.0f;

            transform.localScale = beginScale;

            // currTime advances by a fixed 0.02 per step rather than by measured time. For time =
            // 1.0 the loop runs about 50 steps, however long each wait really takes.
            while (time > currTime)
            {
                // 矢印のScale変更.
                Vector3 scale = transform.localScale;
                // Each step moves 10% of the way toward endScale, plus a cycling jitter. For
                // example, the first x is 0.8 + 0.1 * (1.6 - 0.8) - 0.02 = 0.86, and the first y
                // is 0.1 + 0.1 * (2.0 - 0.1) + 0.04 = 0.33.
                scale.x += 0.1f * (endScale.x - scale.x) + rangeX[rangeIndex];
                scale.y += 0.1f * (endScale.y - scale.y) + rangeY[rangeIndex];
                rangeIndex++;
                if(rangeIndex >= rangeX.Length)
                {
                    rangeIndex = 0;
                }

                transform.localScale = scale;

                currTime += interval;

                // 0.02秒単位で処理する.
                yield return new WaitForSeconds(interval);

            }
        }

        /// <summary>
        /// 矢印表示キャンセル用.
        /// </summary>
        public void Cancel()
        {
            StopCoroutine(CoroutineTremble);
            this.Hide();
        }
        /// <summary>
        /// 矢印表示非表示
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            // 矢印表示キャンセル用.
            base.StopCoroutine(CoroutineTremble);

            this.gameObject.SetActive(false);
            this.SetActivateUpdatePosition(true);
        }

        #endregion Event Method
    }
}
