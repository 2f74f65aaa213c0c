/*
 * Keeps the farm's helper creatures in the Qltons list and applies group actions to them. These
 * actions spawn the base set, clear the others, set moods near an upgraded facility or for all
 * idle ones, and find the nearest free creature. A once-a-second reward coroutine, paused while
 * visiting, recomputes each creature's remaining seconds from User.Instance.Qltons into
 * RewardRemainTimes. From those times it flags ready rewards on ShopMelvator components and
 * toggles the indicator on the home facility. UpdateTimeLock keeps that loop and on-demand
 * refreshes from running the update at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Melvator.Data;
using Melvator.Farm.Unit;
using Melvator.Model;
using Melvator.Struct;
using System;

namespace Melvator.Farm.Gacha
{
    /// <summary>
    /// ガチャクラス
    /// </summary>
    public class MelvatorManager : MonoBehaviour
    {
        /// <summary>
        /// 所持の子
        /// </summary>
        public List<Melvator.Farm.Unit.FarmMelvator> Qltons;
        /// <summary>
        /// 子の残報酬取得時間
        /// </summary>
        public Dictionary<string, int> RewardRemainTimes;
        /// <summary>
        /// 残報酬取得時間の更新ロック
        /// </summary>
        public bool UpdateTimeLock;

        private BasicObj melvatorHome;

        private void Awake()
        {
            // Both collections are created in Awake, so the other members rely on Awake having run
            // first.
            Qltons = new List<Melvator.Farm.Unit.FarmMelvator>();
            RewardRemainTimes = new Dictionary<string, int>();
        }

        /// <summary>
        /// ベースのQltonを生成
        /// </summary>
        public void InitBaseMelvator()
        {
            // Spawns nothing until tutorial step 15 is recorded.
            if (!User.Instance.TutorialStep.ContainsKey(15)) return;
            // The count comes from the FarmMelvatorCount setting, or 5 when it isn't set.
            var melvatorMaxCount = SettingData.GetSettingValueAsInteger("FarmMelvatorCount", 5);
            for (var i = 0; i < melvatorMaxCount; i++)
            {
                var melvator = FarmMelvator.CreateBase(Farm.Instance);
                // Null or inactive creatures aren't added, so the list can end up shorter than the
                // configured count.
                if (melvator == null || !melvator.gameObject.activeSelf) continue;
                AddMelvator(melvator);
            }
        }

        /// <summary>
        /// ベース以外のQltonを一掃
        /// </summary>
        public void ClearExceptBase()
        {
            // Walks backwards so RemoveAt doesn't shift entries that are still to be visited; null
            // entries are removed too.
            for (var melvatorIndex = Qltons.Count - 1; melvatorIndex >= 0; melvatorIndex--)
            {
                var melvator = Qltons[melvatorIndex];
                if (melvator != null && melvator.Type == Melvator.Types.MelvatorType.Base) continue;
                if (melvator != null && melvator.gameObject != null) Destroy(melvator.gameObject);
                Qltons.RemoveAt(melvatorIndex);
            }
        }

        /// <summary>
        /// ベース情報のQltonの設定
        /// </summary>
        public void SetInfoBase()
        {
            for (var melvatorIndex = 0; melvatorIndex < Qltons.Count; melvatorIndex++)
            {
                var melvator = Qltons[melvatorIndex];
                if (melvator == null || !melvator.gameObject.activeSelf || melvator.Type != Melvator.Types.MelvatorType.Base) continue;
                melvator.SetInfo();
            }
        }

        /// <summary>
        /// Qlton追加
        /// </summary>
        public void AddMelvator(FarmMelvator melvator)
        {
            // Reparents the creature under this manager's transform before tracking it.
            melvator.transform.parent = transform;
            Qltons.Add(melvator);
        }

        /// <summary>
        /// Qltonが含まれているか
        /// </summary>
        public bool Contains(FarmMelvator melvator)
        {
            return Qltons.Contains(melvator);
        }

        /// <summary>
        /// Qlton削除
        /// </summary>
        public void Remove(FarmMelvator melvator)
        {
            Qltons.Remove(melvator);
        }


        /// <summary>
        /// アップグレードした設備の近くのQltonを喜ばせる
        /// </summary>
        public void InteractMelvatorWithUpgradeFacility(string objectId)
        {
            FacilityModel facilityModel = null;
            // A null or empty id, or one not in the user's facilities, does nothing.
            if (String.IsNullOrEmpty(objectId) || !Farm.Instance.user.Facility.TryGetValue(objectId, out facilityModel))
            {
                return;
            }

            for (var melvatorIndex = 0; melvatorIndex < Qltons.Count; melvatorIndex++)
            {
                var melvator = Qltons[melvatorIndex];
                if (melvator == null || !melvator.gameObject.activeSelf) continue;
                // Only creatures within index distance 4 react: distance 4 is included and 5 is
                // not.
                if (Coordinate.IndexDistance(facilityModel.Col, facilityModel.Row, melvator.col, melvator.row) > 4) continue;
                melvator.SetState(FarmMelvator.State.BigHappy);
            }
        }

        /// <summary>
        /// 指定位置に最も近いQlton取得
        /// </summary>
        public FarmMelvator GetNearestMelvator(int col, int row)
        {
            FarmMelvator nextMelvator = null;
            // Starts from int.MaxValue so any available creature wins the first comparison. The
            // strict less-than keeps the earliest creature on ties, and the method returns null
            // when every creature is null, inactive or busy.
            var minDist = int.MaxValue;
            for (var i = 0; i < Qltons.Count; i++)
            {
                var melvator = Qltons[i];
                if (null == melvator || melvator.gameObject.activeSelf == false || melvator.IsBusy) continue;

                int thisDist = Coordinate.IndexDistance(col, row, melvator.col, melvator.row);
                if (thisDist < minDist)
                {
                    minDist = thisDist;
                    nextMelvator = melvator;
                }
            }

            return nextMelvator;
        }

        /// <summary>
        /// Qltonをランダムに喜ばせる
        /// </summary>
        public void SetMelvatorParty()
        {
            for (var melvatorIndex = 0; melvatorIndex < Qltons.Count; melvatorIndex++)
            {
                var melvator = Qltons[melvatorIndex];
                if (melvator == null || !melvator.gameObject.activeSelf || melvator.IsBusy) continue;
                melvator.SetState(FarmMelvator.State.RandomHappy);
            }
        }

        /// <summary>
        /// Qltonの設定インジケータに表示を切り替える
        /// </summary>
        public void CheckMelvatorIndicator(string melvatorObjectId)
        {
            // Ids not on the current terrain are ignored.
            if (!Farm.Instance.Terrain.Facilities.ContainsKey(melvatorObjectId)) return;
            var facility = Farm.Instance.Terrain.Facilities[melvatorObjectId];
            var shopMelvator = facility.GetComponent<ShopMelvator>();
            if (shopMelvator != null) shopMelvator.SetIndicator();
        }

        /// <summary>
        /// 報酬タイマーを即時更新する
        /// </summary>
        public void RewardTimerRefreshNow()
        {
            // Passes null because UpdateTime replaces the list with a fresh key snapshot anyway.
            StartCoroutine(UpdateCoroutine(null));
        }

        /// <summary>
        /// 報酬タイマーを開始する
        /// </summary>
        public void RewardTimer()
        {
            // Each call starts another independent timer loop.
            StartCoroutine(RewardTimerCoroutine());
        }

        private IEnumerator RewardTimerCoroutine()
        {
            List<string> objectIds = new List<string>();
            while (true)
            {
                // While visiting, the update is skipped but the one-second wait still runs.
                if (!User.Instance.IsVisiting)
                {
                    // Yielding an IEnumerator makes Unity run it as a nested coroutine and wait
                    // for it to finish.
                    yield return UpdateCoroutine(objectIds);
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        private IEnumerator UpdateCoroutine(List<string> objectIds)
        {
            // Checks once per frame until any other update releases the lock.
            while (UpdateTimeLock)
            {
                yield return null;
            }

            // UpdateTime doesn't yield, so the lock is held and released within this frame.
            UpdateTimeLock = true;
            UpdateTime(ref objectIds);
            UpdateTimeLock = false;
        }

        private void UpdateTime(ref List<string> objectIds)
        {
            var timestamp = Melvator.Util.Timer.GetTimestamp();
            // Snapshots the keys into the parameter, replacing whatever list was passed in.
            objectIds = User.Instance.Qltons.Keys.ToList();
            var finishQltoncounter = 0;
            for (var i = 0; i < objectIds.Count; i++)
            {
                var objectId = objectIds[i];
                MelvatorModel melvatorModel;
                if (!User.Instance.Qltons.TryGetValue(objectId, out melvatorModel)) continue;
                // Remaining seconds are FinishAt minus now: 1000 - 940 = 60 is pending, and 1000 -
                // 1005 = -5 counts as finished. Entries for ids no longer owned keep their last
                // value.
                if ((RewardRemainTimes[objectId] = (int)(melvatorModel.FinishAt - timestamp)) <= 0)
                {
                    finishQltoncounter++;
                }
            }

            objectIds.Clear();

            for (var i = 0; i < Qltons.Count; i++)
            {
                if (Qltons[i] == null) continue;

                ShopMelvator shopMelvator = Qltons[i].gameObject.GetComponent<ShopMelvator>();
                if (shopMelvator == null) continue;
                if (!RewardRemainTimes.ContainsKey(shopMelvator.ObjectId)) continue;
                // A reward is ready when not visiting and the remaining time is 0 or less;
                // creatures without a timer entry are left unchanged.
                shopMelvator.IsNormalRewardReady = !User.Instance.IsVisiting &&
                                                !(RewardRemainTimes[shopMelvator.ObjectId] > 0);
            }

            // The home indicator is shown when at least one creature has finished.
            SetMelvatorHomeIndicator(!User.Instance.IsVisiting && finishQltoncounter > 0);
        }

        /// <summary>
        /// Qltonホームのインジケータを切り替える
        /// </summary>
        private void SetMelvatorHomeIndicator(bool isCreate)
        {
            // The home object is found once by matching DataId against MelvatorFactoryId and then
            // cached; if no such facility or component exists, nothing happens.
            if (melvatorHome == null)
            {
                var melvatorFacility = Farm.Instance.Terrain.Facilities.Values
                    .Where(x => x.DataId == Define.MelvatorFactoryId)
                    .FirstOrDefault();

                if (melvatorFacility == null)
                {
                    return;
                }

                melvatorHome = melvatorFacility.GetComponent<BasicObj>();

                if (melvatorHome == null)
                {
                    return;
                }
            }

            if (isCreate)
            {
                melvatorHome.CreateIndicator();
            }
            else
            {
                melvatorHome.DestroyIndicator();
            }
        }
    }
}
