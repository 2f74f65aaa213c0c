/*
 * Shows a gift indicator above a decoration that lists the friends whose happy seconds are waiting
 * there, one profile picture per pending entry, and hands the entries out one at a time. Create
 * instantiates the prefab under the UI root and raises it by half the decoration's height. When
 * not visiting, Create also wires the receive button to the decoration's ReceiveGiftCoin. Start
 * registers the instance in the shared StaticObjects list and draws it. Receive pops the oldest
 * entry, can play a fade and scale effect, and destroys the indicator once its list is empty,
 * while Clear tears down every registered indicator.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.Screen {
	/// <summary>
	/// ハッピー秒のギフトインジケータのクラス
	/// </summary>
	public class HappySecondsIndicator : FacilityIndicator {

        #region 定数

        /// <summary>
        /// プレハブのパス
        /// </summary>
        private const string PrefabFilePath = "UI/Prefab/UI/HappySecondsIndicator.prefab";

        /// <summary>
        /// 最大表示数
        /// </summary>
        private const int MaxPresentationCount = 9;

        /// <summary>
        /// 最大表示テキスト
        /// </summary>
        private const string MaxNumShowText = "9+";

        #endregion

        #region public変数（InspectorView）

        /// <summary>
        /// ユーザー名
        /// </summary>
        public UILabel farmLabel;

        /// <summary>
        /// 数量ラベル
        /// </summary>
        public UILabel label;

        /// <summary>
        /// 受け取るボタン
        /// </summary>
        public UIButton btn;

        /// <summary>
        /// プロフィール画像群
        /// </summary>
        public List<UISprite> pictures;

        /// <summary>
        /// 受け取り情報リスト
        /// </summary>
        public List<Melvator.Struct.HappySecondsInfo> infoList;

        /// <summary>
        /// 受取エフェクトのアルファ調整コンポーネント
        /// </summary>
        public TweenAlpha receiveEffectAlpha;

        /// <summary>
        /// 受取エフェクトのスケール調整コンポーネント
        /// </summary>
        public TweenScale receiveEffectScale;

        /// <summary>
        /// 受取エフェクトのオブジェクト
        /// </summary>
        public GameObject receiveEffectObject;

        #endregion

        #region private変数

        /// <summary>
        /// 数量
        /// </summary>
        private int _count;

        #endregion

        #region public静的メソッド（インスタンス作成用）

        /// <summary>
        /// インスタンスを作成
        /// </summary>
        /// <param name="deco">家具データ</param>
        /// <param name="infoList">受け取り情報リスト</param>
        /// <returns>インスタンス</returns>
		public static HappySecondsIndicator Create(Deco deco, List<Struct.HappySecondsInfo> infoList) {
            // マウスドラッグ用イベントキャッチオブジェクト
            UIRoot root = StaticObjects.UIRoot;
            // Returns null when the UI root or the prefab is missing, so callers must check the
            // result.
            if (null == root) {
                return null;
            }

            // インディケーターの生成
            GameObject prefab = Assets.Load<GameObject>(PrefabFilePath);
            if (null == prefab) {
                return null;
            }
            GameObject go = NGUITools.AddChild(root.gameObject, prefab);
            
            HappySecondsIndicator indicator = go.GetComponent<HappySecondsIndicator>();
            indicator.Target = deco.gameObject;
            // Example: a decoration with data height 3 puts the indicator 1.5 above its target
            // position.
            indicator.PositionOffset.y = deco.Data.Height / 2f;

            // 訪問中なら
            if (User.Instance.IsVisiting) {
                // タップできないようにする
                BoxCollider collider = indicator.GetComponent<BoxCollider>();
                // On a visited farm the collider is turned off so taps don't reach the indicator,
                // and the receive button is left unwired.
                if (null != collider) {
                    collider.enabled = false;
                }
            } else {
                // 受け取るボタンにイベント追加
                indicator.btn.onClick.Add(new EventDelegate(deco.ReceiveGiftCoin));
            }

            // 引数を保存
            indicator.infoList = infoList;

            // フォント変換
            UIHelper.ChangeFont(go);

            // The caller's list is stored as the same object, not copied, so Receive and Clear
            // change the caller's list too.
            return indicator;
		}

        /// <summary>
        /// インスタンスをクリア
        /// </summary>
        public static void Clear() {
            // A missing list is only created here, because Start adds every new indicator to it.
            if (null == StaticObjects.Instance.HappySecondsIndicatorList) {
                StaticObjects.Instance.HappySecondsIndicatorList = new List<HappySecondsIndicator>();
                return;
            }
            foreach (HappySecondsIndicator indicator in StaticObjects.Instance.HappySecondsIndicatorList) {
                if(null != indicator) {
                    if(null != indicator.infoList) {
                        // Empties each indicator's info list, which is the caller's list, before
                        // destroying the indicator's GameObject.
                        indicator.infoList.Clear();
                    }
                    Object.Destroy(indicator.gameObject);
                }
            }
            // Emptied after the loop because removing items inside foreach would throw.
            StaticObjects.Instance.HappySecondsIndicatorList.Clear();
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// 数量（セット機能付き）
        /// </summary>
        public int Count {
            get {
                return _count;
            }
            set {
                _count = value;
                // Counts above MaxPresentationCount read "9+": 12 shows "9+" and 7 shows "7". The
                // label is visible only for counts above 1.
                if (_count > MaxPresentationCount) {
                    label.text = MaxNumShowText;
                } else {
                    label.text = _count.ToString();
                }
                label.gameObject.SetActive(_count > 1);
            }
        }

        /// <summary>
        /// 受取中ロックのフィールド
        /// </summary>
        public bool Lock { get; set; }

        #endregion

        #region monoビヘイビア

        /// <summary>
        /// 初期化
        /// </summary>
        public void Start() {
            if(receiveEffectObject != null) {
                // The effect stays hidden until Receive plays it.
                receiveEffectObject.SetActive(false);
            }
            // Registration is what lets Clear and Receive's last-indicator check find this
            // instance.
            StaticObjects.Instance.HappySecondsIndicatorList.Add(this);
            Lock = false;
            Show();
        }

        #endregion

        #region public

        /// <summary>
        /// 受け取るメソッド
        /// </summary>
        /// <param name="showEffect">エフェクト表示フラグ</param>
        /// <returns></returns>
		public Melvator.Struct.HappySecondsInfo Receive(bool showEffect = false) {
            // 正面の画像アタッチを削除
            if(null != pictures && pictures.Count > 0 && null != pictures[0]) {
                // Runs before the empty-list check, so the first picture's UITexture is removed
                // even when nothing is received. DestroyImmediate removes it within this call
                // rather than at the end of the frame.
                UITexture tex = pictures[0].GetComponentInChildren<UITexture>();
                if(null != tex) {
                    Object.DestroyImmediate(tex);
                }
            }

            // 受け取るリストがなければ
            if (infoList.Count == 0) {
                // With nothing pending, returns null and plays no effect.
                return null;
            }

            // エフェクトがあれば処理実行
            float destroyDuration = ReceiveEffect(showEffect);

            // リストから取得
            Melvator.Struct.HappySecondsInfo info = infoList[0];

            // リストから値を削除
            infoList.RemoveAt(0);

            // もしリスト内の値がなくなったら自分自身も削除
            if (infoList.Count == 0) {
                // The destroy is delayed by the effect's duration so the effect can finish on
                // screen; e.g. a 0.5 second alpha tween keeps the object for 0.5 seconds.
                Object.Destroy(gameObject, destroyDuration);
                StaticObjects.Instance.HappySecondsIndicatorList.Remove(this);
                if (StaticObjects.Instance.HappySecondsIndicatorList.Count == 0) {
                    // When the last registered indicator goes, the receive-all button is removed
                    // as well.
                    HappySecondsReceiveAllButton.Remove();
                }
            }

            // 表示を更新
            Show();

            // 返却
            return info;
		}
        #endregion
        #region 内部

        /// <summary>
        /// 受け取りエフェクトの再生
        /// </summary>
        /// <param name="showEffect">エフェクト表示フラグ</param>
        /// <returns>再生秒数</returns>
        private float ReceiveEffect(bool showEffect) {
            // 各コンポーネントが登録されてなかったり、エフェクト表示フラグがfalseなら処理しない
            if(null == receiveEffectObject || null == receiveEffectAlpha || null == receiveEffectScale || showEffect == false) {
                // Any missing effect component, or a false flag, skips the effect and reports zero
                // duration.
                return 0.0f;
            }

            // 表示
            receiveEffectObject.SetActive(true);
            // Each tween is reset before PlayForward so a repeat receive starts from the first
            // frame; the alpha tween's duration is what gets returned.
            receiveEffectAlpha.ResetToBeginning();
            receiveEffectAlpha.PlayForward();
            receiveEffectScale.ResetToBeginning();
            receiveEffectScale.PlayForward();

            // 再生時間を返却
            return receiveEffectAlpha.duration;
        }

        /// <summary>
        /// 表示を更新する関数
        /// </summary>
        public void Show() {
            // Pictures map to infoList entries by index, and surplus pictures are hidden. Example:
            // 3 pictures and 2 entries hide the third picture.
            for (int i = 0; i < pictures.Count; i++) {
                UISprite picture = pictures[i];
                // 受け取り情報がなければ非表示にする
                if(infoList.Count <= i) {
                    picture.gameObject.SetActive(false);
                    continue;
                }

                Melvator.Struct.HappySecondsInfo info = infoList[i];

                picture.gameObject.SetActive(true);
                string id = info.FriendUserId;

                // フレンドのユーザー情報
                Melvator.Struct.UserPartInfo userInfo;
                string profileUrl = string.Empty;
                string name = string.Empty;
                bool isProvideUserInfo = false;
                // 誰からのハッピー秒か
                if (Melvator.Farm.User.Instance.UserInfo.TryGetValue(id, out userInfo)) {
                    profileUrl = userInfo.ProfileUrl;
                    name = userInfo.Name;
                    isProvideUserInfo = userInfo.IsProvideUserInfo;
                } else if(null != Melvator.Farm.User.Instance.VisitingUserInfo && Melvator.Farm.User.Instance.VisitingUserInfo.TryGetValue(id, out userInfo)) {
                    // 訪問は名前管理が違うので分けて対応
                    profileUrl = userInfo.ProfileUrl;
                    name = userInfo.Name;
                    isProvideUserInfo = userInfo.IsProvideUserInfo;
                } else if (id.Equals(Melvator.Farm.User.Instance.UserId)) {
                    profileUrl = Melvator.Farm.User.Instance.Info.ProfileUrl;
                    name = Melvator.Farm.User.Instance.Info.Name;
                    isProvideUserInfo = true;
                } 

                // 最初の送り主の名前を農場ラベルに入れる
                if(i == 0 && farmLabel != null) {
                    // The farm label shows the first sender's name only.
                    farmLabel.text = name;
                }

                // Count is then set to 1 for each shown picture, which keeps the count label
                // hidden.
                Melvator.Util.Profile.SetProfile(this, picture.gameObject, profileUrl, id, isProvideUserInfo);
                
                // 数量を設定する
                Count = 1;
            }
        }
        #endregion
    }
}
