using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Effect;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Sound;
using Melvator.Social;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 実績一覧UI.
    /// </summary>
    public class AchievementUI : ReusableUI
    {
        /// <summary>
        /// タイトル.
        /// </summary>
        public UILabel LabelTitle;

        /// <summary>
        /// 完了数.
        /// </summary>
        public UILabel LabelCompleted;

        /// <summary>
        /// 実績数.
        /// </summary>
        public UILabel LabelCount;

        /// <summary>
        /// 分類タブリスト.
        /// </summary>
        public List<GameObject> tabs;

        /// <summary>
        /// List.
        /// </summary>
        public ScrollList ScrollList;

        /// <summary>
        /// 条件を満たした未受取の実績リストがあるかどうかを明確にするための条件とするオブジェクト.
        /// </summary>
        public GameObject IconCompleteDaily;

        /// <summary>
        /// 条件を満たした未受取の実績リストがあるかどうかを明確にするための条件とするオブジェクト.
        /// </summary>
        public GameObject IconCompleteAchievement;


        public GameObject BtnGoogleAchivement;

        /// <summary>
        /// マイハウスレベルの次の値へのプログレスバー.
        /// </summary>
        public UIProgressBar HouseProgressBar;

        /// <summary>
        /// 選択しているタブ.
        /// </summary>
        public AchievementType SelectedTab
        {
            get;
            set;
        }
		
            /// <summary>
            /// Gets the identifier bag.
            /// </summary>
            /// <value>The identifier bag.</value>
            public Dictionary<AchievementType, List<string>> IdBag
            {
                get;
                private set;
            }

        /// <summary>
        /// マイハウスレベル.
        /// </summary>
        private int housePrevLevel;

        /// <summary>
        /// Show the specified selectedTab and isSelected.
        /// </summary>
        /// <param name="selectedTab">Selected tab.</param>
        /// <param name="isSelected">Is selected.</param>
        public void Show(AchievementType selectedTab, bool isSelected = true)
        {
            if (null == IdBag)
            {
                IdBag = new Dictionary<AchievementType, List<string>>();
                IdBag.Add(AchievementType.Daily, new List<string>());
                IdBag.Add(AchievementType.Main, new List<string>());
            }
            else
            {
                IdBag[AchievementType.Daily].Clear();
                IdBag[AchievementType.Main].Clear();
            }

            foreach (KeyValuePair<string, AchievementDailyData> kv in ConstData.Instance.AchievementDaily)
            {
                if (kv.Value.BeginLevel > User.Instance.AchievementDailyLevel
                     || kv.Value.EndLevel < User.Instance.AchievementDailyLevel)
                {
                    continue;
                }

                IdBag[AchievementType.Daily].Add(kv.Key);
            }

            foreach (KeyValuePair<string, AchievementData> kv in ConstData.Instance.Achievement)
            {
                IdBag[AchievementType.Main].Add(kv.Key);
            }

            // アイコン.
            this.housePrevLevel = User.Instance.GetHouseLevel();
            this.CheckReward();
            this.UpdateHouseProgressBar();
            
            // 表示する一覧の指定.
            if (!isSelected)
            {
                if (null != this.IconCompleteDaily && IconCompleteDaily.activeSelf
                    && null != this.IconCompleteAchievement && !IconCompleteAchievement.activeSelf)
                {
                    SelectedTab = AchievementType.Daily;
                }
                else if (null != this.IconCompleteDaily && !IconCompleteDaily.activeSelf
                    && null != this.IconCompleteAchievement && !IconCompleteAchievement.activeSelf)
                {
                    SelectedTab = selectedTab;
                }
                else
                {
                    SelectedTab = AchievementType.Main;
                }
            }
            else
            {
                SelectedTab = selectedTab;
            }

            if (null != tabs && (int)SelectedTab < tabs.Count)
            {
                this.OnClickTab(tabs[(int)SelectedTab]);
            }

            // GooglePlayGameサービスボタンはAndroidのグローバル版のみ表示.
            if (null != this.BtnGoogleAchivement)
            {
                this.BtnGoogleAchivement.SetActive(
                    Application.platform == RuntimePlatform.Android
                        && Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL);
            }
        }

        /// <summary>
        /// Raises the click tab event.
        /// </summary>
        /// <param name="go">Go.</param>
        public void OnClickTab(GameObject go)
        {
            UIToggle t = go.GetComponent<UIToggle>();
            if (null != t)
            {
                t.value = true;
            }

            int index = tabs.IndexOf(go);
            if (index < 0)
            {
                return;
            }

            this.SelectedTab = (AchievementType)index;
            this.UpdateTitle();

            Dictionary<string, AchievementModel> achievement = null;
            if (AchievementType.Daily == SelectedTab)
            {
                achievement = User.Instance.AchievementDaily;
            }
            else if (AchievementType.Main == SelectedTab)
            {
                achievement = User.Instance.Achievement;
            }
            
            foreach (KeyValuePair<string, AchievementModel> kv in achievement)
            {
                foreach (bool collected in kv.Value.Collected)
                {
                    if (!collected)
                    {
                        IdBag[this.SelectedTab].Remove(kv.Key);
                        IdBag[this.SelectedTab].Insert(0, kv.Key);
                    }
                    else if (AchievementType.Daily == SelectedTab)
                    {
                        IdBag[this.SelectedTab].Remove(kv.Key);
                        IdBag[this.SelectedTab].Add(kv.Key);
                    }
                }
            }
            // 効果音再生.
            SoundManager.Instance.PlaySound("tab_change.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
            StartCoroutine(this.UpdateList());
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            this.OnClickTab(tabs[(int)SelectedTab]);
            this.CheckReward();
            this.UpdateHouseProgressBar();
        }

        /// <summary>
        /// 報酬を受け取ったかによって満たされたかフラグを表示する.
        /// </summary>
        private void CheckReward()
        {
            if (null != this.IconCompleteDaily)
            {
                this.IconCompleteDaily.SetActive(CheckComplete(User.Instance.AchievementDaily));
            }

            if (null != this.IconCompleteAchievement)
            {
                this.IconCompleteAchievement.SetActive(CheckComplete(User.Instance.Achievement));
            }
        }

        /// <summary>
        /// マイハウスレベルの次の値へのプログレスバーを更新。.
        /// </summary>
        private void UpdateHouseProgressBar()
        {
            if (null != this.HouseProgressBar)
            {
                this.HouseProgressBar.value = this.GetHouseProgress() / SettingData.GetSettingValueAsFloat("MyHouseExp", 40f);
            }
        }

        /// <summary>
        /// Checks the complete.
        /// </summary>
        /// <returns><c>true</c>, if complete was checked, <c>false</c> otherwise.</returns>
        /// <param name="achievement">Achievement.</param>
        private bool CheckComplete(Dictionary<string, AchievementModel> achievement)
        {
            foreach (KeyValuePair<string, AchievementModel> kv in achievement)
            {
                if (0 <= kv.Value.Collected.IndexOf(false))
                {
                    // 未受取あり.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Updates the title.
        /// </summary>
        public void UpdateTitle()
        {
            this.LabelTitle.text = L.Get("MyHouse");
            this.LabelCount.text = string.Empty;
        }

        /// <summary>
        /// Updates the list.
        /// </summary>
        /// <returns>The list.</returns>
        public IEnumerator UpdateList()
        {
            yield return null;	// 一つのフレームを空けなければ、アイテムが真ん中に置かれないバグが発生する.
            this.ScrollList.Init(IdBag[SelectedTab].Count, this.SetSlot);
            yield return null;
        }

        /// <summary>
        /// Raises the back button event.
        /// </summary>
        public override void OnBackBtn()
        {
            this.Close();
        }

        /// <summary>
        /// Raises the close event.
        /// </summary>
        public void Close()
        {
            UIManager.Instance.Close(this);

            Facility myHouse = null;
            foreach (KeyValuePair<string, Facility> kv in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (kv.Value.DataId != Define.HouseId)
                {
                    continue;
                }

                myHouse = kv.Value;
                break;
            }

            if (null == myHouse)
            {
                return;
            }

            bool isExist = User.Instance.HasCollectibleAchievement();
            if (!isExist && null != myHouse.Indicator)
            {
                UnityEngine.Object.Destroy(myHouse.Indicator.gameObject);
            }

            int level = User.Instance.GetHouseLevel();
            if (this.housePrevLevel < level)
            {
                Farm.Farm.Instance.UpgradeFacility(myHouse.ObjectId);
                Effect.Effect.Create("FacilityDust.prefab", Coordinate.CalcStructPosition(myHouse.Col, myHouse.Row, 3, 3));

                if (isExist)
                {
                    myHouse.ShowAchievementIndicator();
                }
            }
        }

        /// <summary>
        /// GooglePlay実績一覧UIを開く.
        /// </summary>
        public void OpenGoogleAchievementUI()
        {
            #if UNITY_ANDROID
            if (SocialPlugin.GetInstance(SocialType.GOOGLE).IsLoggedIn())
            {
                UnityEngine.Social.ShowAchievementsUI();
            }
            else
            {
                SocialPlugin.GetInstance(SocialType.GOOGLE).ConnectSocial(this, () =>
                    {
                        UnityEngine.Social.ShowAchievementsUI();
                    });
            }
            #endif
        }

        /// <summary>
        /// Sets the slot.
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="index">Index.</param>
        private void SetSlot(ScrollListItem item, int index)
        {
            StartCoroutine(this.SetSlotCoroutine(item, index));
        }

        /// <summary>
        /// Sets the slot coroutine.
        /// </summary>
        /// <returns>The slot coroutine.</returns>
        /// <param name="item">Item.</param>
        /// <param name="index">Index.</param>
        private IEnumerator SetSlotCoroutine(ScrollListItem item, int index)
        {
            yield return null;  // ワンフレーム開けないと、Slotの初期化が途中で終わらないため.

            AchievementSlot slot = item as AchievementSlot;
            if (null == slot)
            {
                yield break;
            }

            slot.ParentUI = this;
            slot.UpdateData();
        }

        /// <summary>
        /// ハウス進捗.
        /// </summary>
        /// <returns>The house progress.</returns>
        private int GetHouseProgress()
        {
            // マイハウスLvexpを取得.
            int MyHouseExp = SettingData.GetSettingValueAsInteger("MyHouseExp", 40);

            // 受取済みの実績数を数える.
            int CollectedNum = 0;
            foreach (KeyValuePair<string, AchievementModel> kv in User.Instance.Achievement)
            {
                int Length = kv.Value.Collected.Count;
                for (int Count = 0; Count < Length; ++Count)
                {
                    if (kv.Value.Collected[Count] == true)
                    {
                        ++CollectedNum;
                    }
                }
            }

            int RemainderNum = CollectedNum % MyHouseExp;

            return RemainderNum;
        }
    }
}
