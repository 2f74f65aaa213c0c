/*
 * Picks which decorations on a visited friend's farm to flag for a happy-seconds touch, and keeps
 * at most three NGUI indicators over them. InitHappySecondsDecos filters the visited farm's
 * facilities into happySecondsDecos, which maps object id to reduce time. It then shuffles and
 * sorts them into recommendDecos and calls UpdateRecommendIndicators. That method checks the
 * remaining touch and visit counts and the follow state, removes indicators that have left the top
 * slots and creates the missing ones. The live indicators sit in a dictionary held by
 * StaticObjects, so Clear and the create and destroy helpers all edit shared state, and
 * OnSuccessHappySeconds drops a touched decoration and refills the slots from the rest of the
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvator;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UI.Screen {
    /// <summary>
    /// ハッピー秒レコメンドインジケータ機能クラス
    /// </summary>
    public class HappySecondsRecommendIndicator {

        #region 定数

        /// <summary>
        /// インジケータのプレハブパス
        /// </summary>
        private const string PrefabFilePath = "UI/Prefab/UI/HappySecondsRecommendIndicator.prefab";

        /// <summary>
        /// インジケータ数
        /// </summary>
        private const int NumRecommendIndicators = 3;

        #endregion

        #region シングルトン

        /// <summary>
        /// インスタンス
        /// </summary>
        private static HappySecondsRecommendIndicator _instance;

        /// <summary>
        /// インスタンスのプロパティ
        /// </summary>
        public static HappySecondsRecommendIndicator Instance {
            get {
                // Created on first access; later reads return the same object, so
                // happySecondsDecos and recommendDecos persist between calls until
                // InitHappySecondsDecos rebuilds them.
                if (null == _instance) {
                    _instance = new HappySecondsRecommendIndicator();
                }
                return _instance;
            }
        }

        #endregion

        #region private変数

        /// <summary>
        /// ハッピー秒のインジケータが設置された装飾品を保持
        /// キー：objectId, 値：短縮時間
        /// </summary>
        private Dictionary<string, int> happySecondsDecos;

        /// <summary>
        /// おすすめ装飾品のリスト
        /// </summary>
        private List<string> recommendDecos;

        #endregion

        #region private変数 (インスタンス用)

        /// <summary>
        /// 農場マップで表示されているハッピー秒推奨インジケータのリスト
        /// </summary>
        private Dictionary<string, GameObject> HappySecondsRecommendIndicators {
            get {
                // The dictionary belongs to StaticObjects, not to this instance, so every add and
                // remove here edits that shared map, keyed by decoration object id.
                return StaticObjects.Instance.RecommendationIndicators;
            }
        }

        /// <summary>
        /// ハッピー秒オブジェクト
        /// </summary>
        Helper.HappySecondsObject happySecondsObject {
            get {
                return HappySecondsObject.Instance;
            }
        }

        /// <summary>
        /// ハッピー秒のイベントデータを返す
        /// </summary>
        Data.HappySecondsData happySecondsData {
            get {
                // Evaluated afresh on every access; a null result means the event isn't running,
                // which the init and update methods check before anything else.
                return HappySecondsHelper.SelectData();
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// ハッピー秒できる装飾品の数を数え、短縮値が大きい順に装飾品IDをリストアップする
        /// </summary>
        public void InitHappySecondsDecos() {
            //　ハッピー秒が開かれてない時はスキップが必要
            if (happySecondsData == null) {
                return;
            }

            User user = User.Instance;

            // タッチできる回数が0回の場合はすべてのインジケータ削除
            if(happySecondsObject.TouchRemains <= 0) {
                Clear();
                return;
            }

            // 初期化
            happySecondsDecos = new Dictionary<string, int>();

            // 農場マップのオブジェクトのディックセットを取得
            foreach (var pair in user.VisitingUser.Facility) {
                FacilityData fData;
                // Both lookups must succeed because the touch-limit read below and ShowIndicator
                // index these same dictionaries directly.
                if(!Melvator.Farm.Farm.Instance.Terrain.Facilities.ContainsKey(pair.Key) || !ConstData.Instance.Facility.TryGetValue(pair.Value.DataId, out fData)) {
                    continue;
                }

                // 家具じゃなかったらスキップ
                if(fData.Type != FacilityType.Deco) {
                    continue;
                }

                // 保管中ならスキップ
                if (pair.Value.IsStored) {
                    continue;
                }

                // 引継ぎ情報がnullだったらスキップ
                if (null == user.VisitingUserReceivedHappySeconds) {
                    // With no received-history list, every decoration is skipped, which leaves
                    // happySecondsDecos empty and shows no indicators.
                    continue;
                }

                // この家具にはだれがタッチして、何回離れ何回まで受け取れるか
                var receivedHappySeconds = user.VisitingUserReceivedHappySeconds.FindAll(x => x.ObjectId == pair.Key);
                var touchLimit = ConstData.Instance.Facility[pair.Value.DataId].HappySecondTouchLimitCnt;

                // 受け取った回数が受け取れる回数を越えた場合はスキップ
                if(receivedHappySeconds.Count >= touchLimit) {
                    continue;
                }

                // 自分がこの家具からハッピー秒もらってないか判定
                var receivedInfo = user.VisitingUserReceivedHappySeconds.Find((x) => {
                    return x.ObjectId == pair.Key && x.FriendUserId == user.UserId;
                });

                // 自分がこの家具からハッピー秒もらってたらスキップ
                if(receivedInfo != null) {
                    continue;
                }

                // この装飾品はタッチ出来る。装飾品リストに入れます
                happySecondsDecos.Add(pair.Key, HappySecondsHelper.CalcReduceTime(pair.Value.DataId));
            }

            //短縮時間が同じ値でも毎回並び方が変わるように、すべての要素を乱数に基づき順序付け、
            //短縮時間値でOrderByDescending()で並び変えた後、objectIDを取得したリストを作る
            System.Random rand = new System.Random();
            var randSorted = from item in happySecondsDecos.OrderBy(x => rand.Next())
                             select new { item.Key, item.Value };

            var ranking = randSorted.OrderByDescending(entry => entry.Value)
                              .Select(entry => entry.Key);

            //recommendedDecosに入れる
            recommendDecos = ranking.ToList();

            UpdateRecommendIndicators();
        }

        /// <summary>
        /// インジケータを更新する
        /// </summary>
        public void UpdateRecommendIndicators() {
            // ハッピー秒が開かれてない時はスキップが必要
            if (happySecondsData == null) {
                return;
            }

            User user = Melvator.Farm.User.Instance;

            // もしタッチできる数がなしの場合はすべてのインジケータ削除
            var nowVisitRemains = 0;
            // Today's stored count for the visited user id, or 0 when there is no entry.
            if(user.HappySecondsTouchCountOnToday != null && user.HappySecondsTouchCountOnToday.ContainsKey(user.VisitingUserId)) {
                nowVisitRemains = user.HappySecondsTouchCountOnToday[user.VisitingUserId];
            }
            // Clears when both this visit's stored count and VisitRemains are 0, or when no
            // touches remain at all.
            if ((nowVisitRemains == 0 && happySecondsObject.VisitRemains == 0) || happySecondsObject.TouchRemains <= 0) {
                Clear();
                return;
            }

            // フォローしていなかったらスキップ
            if(!Melvator.Farm.User.Instance.Follows.Contains(Melvator.Farm.User.Instance.VisitingUserId)) {
                Clear();
                return;
            }

            // もしレコメンド装飾品のリストが空の場合は処理スキップ
            if(recommendDecos == null || recommendDecos.Count == 0) {
                return;
            }

            // 画面に表示されているレコメンドリスト
            var showList = recommendDecos.Take(Mathf.Min(NumRecommendIndicators, happySecondsObject.TouchRemains));
            // 表示対象から外れたインジケータを除去
            foreach (var indicatorPair in HappySecondsRecommendIndicators.ToList()) {
                if (!showList.Contains(indicatorPair.Key)) {
                    RemoveIndicator(indicatorPair.Key);
                }
            }
            // インジケータを表示
            foreach (string objectId in showList) {
                // すでにある時はスキップ
                if (HappySecondsRecommendIndicators.ContainsKey(objectId)) {
                    continue;
                }

                // インジケータを表示
                ShowIndicator(objectId);
            }

        }

        #endregion

        #region インジケーターの表示

        /// <summary>
        /// インジケータを表示する
        /// </summary>
        /// <param name="objectId"></param>
        private void ShowIndicator(string objectId) {
            // インジケータを生成
            Create(Melvator.Farm.Farm.Instance.Terrain.Facilities[objectId] as Melvator.Farm.Deco);
        }
        #endregion

        #region publicメソッド

        // rmv: objectIdでレコメンド装飾品が消える
        /// <summary>
        /// objectId指定でレコメンド装飾品が消える
        /// </summary>
        /// <param name="objectId"></param>
        private void RemoveIndicator(string objectId) {
            // インジケータを破棄
            Destroy(objectId);
            // リストからデリート
            if(recommendDecos != null) {
                // Dropping the id from the ranking lets the next-ranked decoration move into the
                // visible slots on the following update.
                recommendDecos.Remove(objectId);
            }
        }
        // cal: ハッピー秒　成功する
        /// <summary>
        /// ハッピー秒　成功　インジケータがその objectId が消滅する、インジケーターの更新
        /// </summary>
        /// <param name="objectId"></param>
        public void OnSuccessHappySeconds(string objectId) {
            // インジケータを消す
            RemoveIndicator(objectId);

            // レコメンドリストを更新
            UpdateRecommendIndicators();
        }
        // crt_s：　create　インジケータ作る
        /// <summary>
        /// インジケータの作成
        /// </summary>
        /// <param name="deco"></param>
        private void Create(Melvator.Farm.Deco deco) {
            // ShowIndicator casts with as, so a terrain object that isn't a Deco arrives here as
            // null and is ignored.
            if(null == deco) {
                return;
            }

            // マウスドラッグ用イベントキャッチオブジェクト
            UIRoot root = Melvator.Util.StaticObjects.UIRoot;
            if(null == root) {
                return;
            }

            // インディケーターの生成
            GameObject prefab = Assets.Load<GameObject>(PrefabFilePath);
            if (null == prefab) {
                Debug.LogErrorFormat("failed to load prefab. - {0}", PrefabFilePath);
                return;
            }
            // Parents the indicator under the UI root, points it at the decoration's GameObject
            // and hands it the decoration's OnClick as its click callback.
            GameObject go = NGUITools.AddChild(root.gameObject, prefab);

            FacilityIndicator indicator = go.GetComponent<FacilityIndicator>();
            indicator.Target = deco.gameObject;
            indicator.ClickCallback = deco.OnClick;

            // 辞書に追加
            HappySecondsRecommendIndicators.Add(deco.ObjectId, go);
        }
        // des: インジケータを破棄
        /// <summary>
        /// インジケータを破棄（objectId指定）
        /// </summary>
        /// <param name="objectId"></param>
        private void Destroy(string objectId) {
            if(!HappySecondsRecommendIndicators.ContainsKey(objectId)) {
                return;
            }

            // Object.Destroy takes effect at the end of the frame, but the entry is removed at
            // once, so a Create for the same id in this frame won't collide.
            Object.Destroy(HappySecondsRecommendIndicators[objectId]);
            HappySecondsRecommendIndicators.Remove(objectId);
        }
        // clr: インジケータをすべて破棄
        /// <summary>
        /// インジケータをすべて破棄（全体）
        /// </summary>
        public void Clear() {
            if(null == HappySecondsRecommendIndicators) {
                return;
            }

            // Entries whose objects are already destroyed compare equal to null and are skipped;
            // the dictionary is emptied after the loop because changing it inside foreach would
            // throw.
            foreach (KeyValuePair<string, GameObject> indicatorPair in HappySecondsRecommendIndicators) {
                if(indicatorPair.Value != null) {
                    Object.Destroy(indicatorPair.Value);
                }
            }
            HappySecondsRecommendIndicators.Clear();
        }

        // g_rd: 家具の短縮秒数刻み取得
        public int GetReduceTime(string decoDataId) {
            // Defaults to the event's NormalTime. A key found among the touchable decorations,
            // which are keyed by object id, returns that decoration's computed reduce time
            // instead.
            int reduceTime = happySecondsData.NormalTime;
            if(happySecondsDecos != null && happySecondsDecos.ContainsKey(decoDataId)) {
                reduceTime = happySecondsDecos[decoDataId];
            }
            return reduceTime;
        }

        #endregion
    }
}
