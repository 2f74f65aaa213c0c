/*
 * Drives the overlay shown while visiting another farm: profile, follow state, touch and
 * happy-seconds counters, warnings and help buttons. Init runs the whole setup and hides the
 * overlay when not visiting. CheckHasProgress must run before OnToggleFriend, because
 * OnToggleFriend calls OnHappySecondsAdded, which reads hasProgress to choose between the info and
 * warning labels. The HappySecondsAdded event, subscribed in Start and removed in OnDestroy,
 * reruns the same refresh later. BlinkTouchDeco alternates the seconds label until
 * OnHappySecondsAdded sees a positive total and sets stopBlink. ToggleHappySecondsProfile flips
 * the farm's happy-seconds indicators against the on/off icons.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class FriendFarmUI : MonoBehaviour
    {
        public GameObject ProfileObject;
        public UILabel labelLevel;
        public UILabel labelName;
        /// <summary>
        /// フォロー情報ラベル
        /// </summary>
        public UILabel labelFollowInfo;

        /// <summary>
        /// タッチ情報ラベル
        /// </summary>
        public UILabel labelTouchCount;

        /// <summary>
        /// ハッピー秒情報ゲージゲームオブジェクト
        /// </summary>
        public GameObject happySecondsBar;

        /// <summary>
        /// ハッピー秒情報ラベル
        /// </summary>
        public UILabel labelHappySecondsInfo;

        /// <summary>
        /// ハッピー秒うざいセリフラベル
        /// </summary>
        public UILabel labelHappySecondsWarning;

        /// <summary>
        /// ハッピー秒単位ラベル
        /// </summary>
        public UILabel labelHappySecondsCountUnit;

        /// <summary>
        /// 秒数ラベル
        /// </summary>
        public UILabel labelSeconds;

        /// <summary>
        /// フォローボタン背景
        /// </summary>
        public GameObject FriendMenuBg;

        /// <summary>
        /// Shown while the indicators are hidden; IconHappySecondsOff shows in the opposite state.
        /// </summary>
        public GameObject IconHappySecondsOn;

        public GameObject IconHappySecondsOff;
        public GameObject BtnFollow;
        public GameObject BtnUnfollow;
        public GameObject BtnFollowUnfollow;
        public UILabel LabelFollowUnfollow;

        public GameObject BtnGift;

        /// <summary>
        /// Shown only when SystemOption.IsForAppleReview is set, in place of BtnGift.
        /// </summary>
        public GameObject LabelFake;

        public GameObject EventNewYearModule;

        /// <summary>
        /// ホームボタン演出対象
        /// </summary>
        public GameObject homeBtnEffect;

        /// <summary>
        /// バー演出対象
        /// </summary>
        public GameObject barEffect;

        /// <summary>
        /// These three buttons are shown only when the visiting user has a matching help request
        /// with no UserId; see the Check methods below.
        /// </summary>
        public GameObject BtnHelpAirship;
        public GameObject BtnHelpTree;
        public GameObject BtnHelpNpcQuest;

        /// <summary>
        /// 進行中の施設があるか
        /// </summary>
        private bool hasProgress;

        /// <summary>
        /// 点滅を止めるかどうか
        /// </summary>
        private bool stopBlink;

        /// <summary>
        /// ハッピー秒情報の演出用オブジェクトの表示、非表示切り替えフラグ
        /// </summary>
        private bool isHappySecondsProfileShowOn;

        public void Init()
        {
            // A farm owner looking at their own farm never sees this overlay.
            if (!User.Instance.IsVisiting)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            if (BtnGift != null)
            {
                BtnGift.SetActive(!SystemOption.IsForAppleReview);
            }
            if (LabelFake != null)
            {
                LabelFake.SetActive(SystemOption.IsForAppleReview);
            }

            UserSchema user = User.Instance.VisitingUser;

            Profile.SetProfile(this, ProfileObject, user.Info.ProfileUrl, user.UserId, true);

            labelName.text = L.Format("FarmName", user.Info.Name);
            labelLevel.text = user.Info.Level.ToString();

            if (homeBtnEffect != null)
            {
                homeBtnEffect.SetActive(false);
            }
            if (barEffect != null)
            {
                barEffect.SetActive(false);
            }

            // Must precede OnToggleFriend, because the happy-seconds refresh it triggers reads
            // hasProgress.
            CheckHasProgress();
            OnToggleFriend();

            // The coroutine's first check runs inside StartCoroutine, so a stopBlink already set
            // by the refresh above ends it at once. The flag is cleared afterwards, for later
            // refreshes.
            StartCoroutine(BlinkTouchDeco());
            stopBlink = false;

            if (null != EventNewYearModule)
            {
                EventNewYearModule.SetActive(User.Instance.EventState.IsOpenEvent(Types.EventType.NewYear));
            }

            if (null != labelHappySecondsCountUnit)
            {
                labelHappySecondsCountUnit.text = L.Format("Unit.Times", string.Empty);
            }

            if (FriendMenuBg != null)
            {
                FriendMenuBg.SetActive(!User.Instance.IsVisitingNpc);
            }

            // Setting false and then toggling leaves the indicators shown, IconHappySecondsOff
            // shown and the flag true.
            this.isHappySecondsProfileShowOn = false;
            this.ToggleHappySecondsProfile();

            // 一時的帰郷ヘルプ用施設おてつだいボタンの表示更新
            CheckBtnHelpAdvAvailable();
            // 一時的帰郷ヘルプ用大樹おてつだいボタンの表示更新
            CheckBtnHelpTreeAvailable();
            // 一時的帰郷ヘルプ用店主クエストおてつだいボタンの表示更新
            CheckBtnHelpNpcQuestAvailable();
        }

        void Start()
        {
            GameEvent.GameEvent.HappySecondsAdded += OnHappySecondsAdded;
        }

        void OnDestroy()
        {
            GameEvent.GameEvent.HappySecondsAdded -= OnHappySecondsAdded;
        }

        public void OnToggleFriend()
        {
            // Unfollow is never offered on an NPC farm, and the shared button is also disabled and
            // greyed to half brightness there.
            bool isFollowing = User.Instance.Follows.Contains(User.Instance.VisitingUserId);
            BtnFollow.SetActive(!isFollowing);
            BtnUnfollow.SetActive(isFollowing && !User.Instance.IsVisitingNpc);

            labelFollowInfo.gameObject.SetActive(isFollowing);

            if (User.Instance.Follows.Contains(User.Instance.VisitingUserId))
            {
                LabelFollowUnfollow.text = L.Get("Btn.Unfollow");
                labelFollowInfo.text = L.Format("FriendFarm.Follow", User.Instance.VisitingUser.Info.Name);
                HappySecondsObject.Instance.UpdateTouchCount(User.Instance.VisitingUserId);
                // Null arguments are fine, because the handler ignores sender and args; this
                // reuses its refresh of the counters.
                OnHappySecondsAdded(null, null);
            }
            else
            {
                LabelFollowUnfollow.text = L.Get("Btn.Follow");
                // Not following hides the happy-seconds bar and touch counter entirely.
                happySecondsBar.SetActive(false);
                labelTouchCount.gameObject.SetActive(false);
            }

            BtnFollowUnfollow.GetComponent<UIButton>().enabled = !User.Instance.IsVisitingNpc;
            BtnFollowUnfollow.GetComponent<UISprite>().color = (!User.Instance.IsVisitingNpc) ? new Color(1f, 1f, 1f) : new Color(0.5f, 0.5f, 0.5f);
        }

        public void OnHappySecondsAdded(object sender, CommonEventArgs args)
        {
            HappySecondsObject ho = HappySecondsObject.Instance;
            labelTouchCount.text = ho.TouchRemains.ToString();

            // A positive total also stops the blink and switches on the home button and bar
            // effects.
            int totalSeconds = HappySecondsHelper.GetTotalSeconds(User.Instance.HappySeconds);

            if (totalSeconds > 0)
            {
                stopBlink = true;
            }

            // While the total is 0 the blink coroutine keeps overwriting this text, alternating
            // the touch prompt with a 0-seconds text every 2 s.
            labelSeconds.text = string.Format("{0}{1}", totalSeconds, L.Get("Time.Sec"));

            // The bar and touch counter appear only from HappySecondsHelper.UnlockLevel onwards,
            // judged by the visitor's own level. Below that, both stay hidden.
            bool isUnlocked = ((int)User.Instance.Info.Level >= HappySecondsHelper.UnlockLevel);
            happySecondsBar.SetActive(isUnlocked);
            labelTouchCount.gameObject.SetActive(isUnlocked);

            // Even when unlocked, the bar hides once no touches remain and no seconds have been
            // earned. The touch label stays visible with 0.
            if (ho.TouchRemains == 0 && totalSeconds == 0)
            {
                happySecondsBar.SetActive(false);
            }

            if (totalSeconds > 0)
            {
                if (homeBtnEffect != null)
                {
                    homeBtnEffect.SetActive(true);
                }
                if (barEffect != null)
                {
                    barEffect.SetActive(true);
                }

                // 雲の演出で使用するため、フラグを立てておく.
                VisitClouds.HasHappySeconds = true;
            }

            // During the tutorial, the warning replaces the info label when no facility is in
            // progress. Outside it, the info label is always shown.
            if (Tutorial.Tutorial.Instance.IsEnable())
            {
                if (null != labelHappySecondsInfo)
                {
                    labelHappySecondsInfo.gameObject.SetActive(hasProgress);
                }
                if (null != labelHappySecondsWarning)
                {
                    labelHappySecondsWarning.gameObject.SetActive(!hasProgress);
                }
            }
            else
            {
                if (null != labelHappySecondsInfo)
                {
                    labelHappySecondsInfo.gameObject.SetActive(true);
                }
                if (null != labelHappySecondsWarning)
                {
                    labelHappySecondsWarning.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Checks stopBlink before each 2-second phase, so it stops within 2 s of the flag being
        /// set and the last text stays until OnHappySecondsAdded writes again.
        /// </summary>
        private IEnumerator BlinkTouchDeco()
        {
            while (true)
            {
                if (stopBlink)
                {
                    break;
                }

                labelSeconds.text = L.Get("Label.TouchDeco");
                yield return new WaitForSeconds(2.0f);

                if (stopBlink)
                {
                    break;
                }

                labelSeconds.text = string.Format("0{0}", L.Get("Time.Sec"));
                yield return new WaitForSeconds(2.0f);
            }
        }

        public void OnNextFriend()
        {
            FriendVisitHelper.Visit(FriendVisitHelper.NextUid);
        }

        public void CheckHasProgress()
        {
            hasProgress = false;

            // The first pass looks at build state for every facility.
            foreach (KeyValuePair<string, FacilityModel> f in User.Instance.Facility)
            {
                if (f.Value.GetBuildState() == FacilityState.InProgress)
                {
                    hasProgress = true;
                    break;
                }
            }

            FacilityData data;
            // The second pass checks the production state that fits each facility's type.
            // Facilities missing from ConstData, or of any other type, are skipped. Both passes
            // stop at the first in-progress facility found.
            foreach (KeyValuePair<string, FacilityModel> f in User.Instance.Facility)
            {
                if (!ConstData.Instance.Facility.TryGetValue(f.Value.DataId, out data))
                {
                    continue;
                }

                if (data.Type == FacilityType.Field)
                {
                    if (f.Value.GetFieldState() == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
                else if (data.Type == FacilityType.Factory)
                {
                    if (f.Value.GetFactoryState(User.Instance) == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
                else if (data.Type == FacilityType.Livestock)
                {
                    if (f.Value.GetLivestockState() == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
                else if (data.Type == FacilityType.FruitTree || data.Type == FacilityType.FruitBush)
                {
                    if (f.Value.GetFruitTreeState() == FacilityState.InProgress)
                    {
                        hasProgress = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the storage warehouse exists and holds fewer items than level
        /// capacity plus expansion. For example, capacity 100 with expansion 20 gives true at 119
        /// items and false at 120.
        /// </summary>
        public bool CheckHasStorage()
        {
            if (User.Instance.Warehouse.ContainsKey(Define.StorageId))
            {
                WarehouseModel w = User.Instance.Warehouse[Define.StorageId];

                WarehouseSettingData wsd = ConstData.Instance.WarehouseSetting.Find(
                    (x) => x.FacilityId == Define.StorageId && x.Level == w.Level);

                int expand = 0;

                // With no expansion entry, expand stays 0 because TryGetValue writes the default.
                if (User.Instance.WarehouseExpand != null)
                {
                    User.Instance.WarehouseExpand.TryGetValue(Define.StorageId, out expand);
                }

                return (w.GetTotalCount() < wsd.Capacity + expand);
            }

            return false;
        }

        /// <summary>
        /// Relies on hasProgress from the last CheckHasProgress call, while storage is checked
        /// fresh.
        /// </summary>
        public void OnHappySecondsWarning()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            bool hasStorage = CheckHasStorage();

            if (!hasProgress)
            {
                sb.AppendLine(L.Get("Msg.HappySecondsNoEffect"));
            }

            // A blank line separates the two messages only when both apply. With progress and free
            // storage, the dialog body is empty.
            if (!hasProgress && !hasStorage)
            {
                sb.AppendLine(string.Empty);
            }

            if (!hasStorage)
            {
                sb.AppendLine(L.Get("Msg.HappySecondsNoStorage"));
            }

            CommonUI.Show(L.Get("Title.Warning"), sb.ToString());
        }

        /// <summary>
        /// 訪問者情報画面表示
        /// </summary>
        public void OnShowPlayerInfo()
        {
            User user = User.Instance;

            if (!user.IsVisiting || user.IsVisitingNpc)
            {
                return;
            }

            UserPartInfo userInfo = null;

            // Uses cached info for this user when present; otherwise the info is built from
            // CurrentFarmUser.
            if (user.VisitingUserInfo.ContainsKey(user.VisitingUserId))
            {
                userInfo = user.VisitingUserInfo[user.VisitingUserId];
            }
            else
            {
                userInfo = new UserPartInfo(user.CurrentFarmUser, true);
            }

            PlayerInfoUI.Show(userInfo);
        }

        public void ToggleHappySecondsProfile()
        {
            List<HappySecondsIndicator> objList = StaticObjects.Instance.HappySecondsIndicatorList;

            for (int i = 0; i < objList.Count; i++)
            {
                // Indicators are shown when the flag is false, and the flag is flipped only after
                // the icons are set. Each call therefore swaps the two states.
                objList[i].gameObject.SetActive(!this.isHappySecondsProfileShowOn);
            }

            if (IconHappySecondsOn != null)
            {
                IconHappySecondsOn.SetActive(this.isHappySecondsProfileShowOn);
            }
            if (IconHappySecondsOff != null)
            {
                IconHappySecondsOff.SetActive(!this.isHappySecondsProfileShowOn);
            }

            this.isHappySecondsProfileShowOn = !this.isHappySecondsProfileShowOn;
        }

        /// <summary>
        /// 一時的帰郷ヘルプ用のタップ時処理.
        /// </summary>
        public void OnClickBtnHelpAirship()
        {
            if (!User.Instance.IsVisiting)
            {
                return;
            }

            // Only a request of this type with no UserId counts. The adventure screen opens only
            // if the visiting user has an AdvQuest.
            UserHelpRequestInfo uhri =
                User.Instance.VisitingUserReceivedHelpRequest.
                    Find(x => x.HelpRequestType == HelpRequestType.Adventure && x.UserId == null);

            if (uhri == null)
            {
                return;
            }

            if (User.Instance.VisitingUser.AdvQuest != null)
            {
                UIManager.Instance.Open<AdvMainUI>();
            }
        }

        /// <summary>
        /// 一時的帰郷ヘルプ用の大樹向け挙動.
        /// </summary>
        public void OnClickBtnHelpTree()
        {
            if (!User.Instance.IsVisiting)
            {
                return;
            }

            UserHelpRequestInfo uhri =
                User.Instance.VisitingUserReceivedHelpRequest.
                    Find(x => x.HelpRequestType == HelpRequestType.GrowthTree && x.UserId == null);

            if (uhri == null)
            {
                return;
            }

            // HelpParamValue is matched against each placed facility's ObjectId, and the camera
            // moves to the first match. Nothing happens when none matches.
            foreach (KeyValuePair<string, Facility> kvp in Farm.Farm.Instance.Terrain.Facilities)
            {
                if (kvp.Value.ObjectId != uhri.HelpParamValue)
                {
                    continue;
                }

                MainCamera.Instance.MoveTo(kvp.Value.transform.position);
                break;
            }
        }

        /// <summary>
        /// 一時的帰郷ヘルプ用の店主クエストおてつだいボタン向け挙動.
        /// </summary>
        public void OnClickBtnHelpNpcQuest()
        {
            if (!User.Instance.IsVisiting)
            {
                return;
            }

            UserHelpRequestInfo uhri =
                User.Instance.VisitingUserReceivedHelpRequest.
                    Find(x => x.HelpRequestType == HelpRequestType.NpcQuest && x.UserId == null);

            if (uhri == null)
            {
                return;
            }

            // The NPC quest screen opens only if the visiting user has an NpcQuest.
            if (User.Instance.VisitingUser.NpcQuest != null)
            {
                UIManager.Instance.Open<NpcQuestUI>();
            }
        }

        /// <summary>
        /// おてつだい可能な遠征があれば、遠征中ラベルを点灯するように.
        /// </summary>
        public void CheckBtnHelpAdvAvailable()
        {
            // A missing request list counts as no request, so the button hides.
            bool available =
                (User.Instance.VisitingUserReceivedHelpRequest != null)
                    && (User.Instance.VisitingUserReceivedHelpRequest.Find(
                            x => x.HelpRequestType == HelpRequestType.Adventure && x.UserId == null) != null);

            BtnHelpAirship.SetActive(available);
        }

        /// <summary>
        /// おてつだい可能な大樹があれば、大樹おてつだいボタンを点灯するように.
        /// </summary>
        public void CheckBtnHelpTreeAvailable()
        {
            // Hidden by default, so it stays hidden when the list is missing or nothing qualifies.
            BtnHelpTree.SetActive(false);

            List<UserHelpRequestInfo> uhriList =
                (User.Instance.VisitingUserReceivedHelpRequest != null)
                    ? User.Instance.VisitingUserReceivedHelpRequest.
                        FindAll(x => x.HelpRequestType == HelpRequestType.GrowthTree && x.UserId == null)
                    : null;

            if (uhriList == null)
            {
                return;
            }

            foreach (UserHelpRequestInfo uhri in uhriList)
            {
                // HelpParamValue serves as the key into the visiting user's facilities, and
                // requests whose facility is absent are skipped.
                if (!User.Instance.VisitingUser.Facility.ContainsKey(uhri.HelpParamValue))
                {
                    continue;
                }

                FacilityModel fm = User.Instance.VisitingUser.Facility[uhri.HelpParamValue];

                // A tree qualifies only when all three hold: its fruit-tree state is Disabled, its
                // level is at least its maximum level, and it has received no help. The first one
                // that qualifies shows the button.
                if (fm.GetFruitTreeState() == FacilityState.Disabled
                    && fm.Level >= fm.GetFruitTreeMaxLevel()
                    && fm.HelpReceived <= 0)
                {
                    BtnHelpTree.SetActive(true);
                    break;
                }
            }
        }

        /// <summary>
        /// おてつだい可能な店主クエストがあれば、店主クエストおてつだいボタンを点灯するように.
        /// </summary>
        public void CheckBtnHelpNpcQuestAvailable()
        {
            // Same rule as the adventure button, applied to NpcQuest requests.
            bool available =
                (User.Instance.VisitingUserReceivedHelpRequest != null)
                    && (User.Instance.VisitingUserReceivedHelpRequest.Find(
                            x => x.HelpRequestType == HelpRequestType.NpcQuest && x.UserId == null) != null);

            BtnHelpNpcQuest.SetActive(available);
        }
    }
}
