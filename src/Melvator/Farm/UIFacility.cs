/*
 * Turns a tap on a farm facility into a short press effect, a sound and, once the effect ends, the
 * screen that belongs to that facility. OnPress(true) claims Farm.Instance.LatestTouchedObject,
 * starts a squash tween or the animator's Click state, and schedules OpenDelay. OnClick then opens
 * the screen at once when there is no animator; otherwise it sets IsOnClicked so that OpenDelay
 * opens the screen after the 0.2 s effect. Open chooses the screen from prefabType and applies
 * level gates, friend-visit rules and adventure state. Road-side shop and adventure dock
 * facilities also get a floating indicator, created in Start or on demand.
 */
using Melvator.Data;
using System.Collections;
using UnityEngine;

namespace Melvator.Farm
{
    public class UIFacility : MonoBehaviour
    {
        /// <summary>
        /// Chooses the tap sound, the indicator, the press effect and the screen that Open shows.
        /// </summary>
        public PrefabUIType prefabType;
        /// <summary>
        /// When visiting a friend's farm, OnClick ignores this facility unless this is set.
        /// </summary>
        public bool enableFriend = false;

        private Animator ani;
        private const float duration = 0.2f;
        /// <summary>
        /// True from a press until OpenDelay ends, so further presses during the 0.2 s effect are
        /// dropped.
        /// </summary>
        private bool isAniStarted = false;
        /// <summary>
        /// Set by OnClick when an animator exists and read by OpenDelay. It is cleared on every
        /// press so that a click left over from an earlier press cannot open the screen.
        /// </summary>
        private bool IsOnClicked = false;

        public UI.Screen.FacilityIndicator Indicator;

        public void Start()
        {
            this.ani = this.GetComponent<Animator>();
            CreateIndicator();
        }

        public void OnPress(bool state)
        {
            // Reacts only to the press going down; the release call, with state false, is ignored.
            // The tutorial and edit mode can also block it.
            if (isAniStarted || !state ||
                !Tutorial.Tutorial.Instance.IsEnable(this) || Farm.Instance.EditModeMgr.IsOnEditMode()) { return; }

            // While the airship is moving, taps on it are ignored completely, with no effect and
            // no sound.
            if (this.prefabType == PrefabUIType.AdvAirship)
            {
                AdvAirship airship = Farm.Instance.AdvManager.AdvAirship;
                if (null != airship)
                {
                    if (airship.IsMoving)
                    {
                        return;
                    }
                }
            }

            this.isAniStarted = true;
            this.IsOnClicked = false;

            // Marks this facility as the last one touched, so OnClick and OpenUIPrefab can tell
            // whether a release belongs to this press. Open clears it again.
            Farm.Instance.LatestTouchedObject = this.gameObject;

            // Adventure facilities always use the tween, even when they have an animator. The Y
            // scale goes to 0.8 over 0.2 s, then back to 1.0 over 0.6 s after a 0.2 s delay, while
            // x and z are kept.
            if (this.ani == null || IsAboutAdv())
            {
                Vector3 scale = this.transform.localScale;

                Holoville.HOTween.HOTween.To(this.transform, duration, "localScale", new Vector3(scale.x, 0.8f, scale.z), false, Holoville.HOTween.EaseType.EaseOutCirc, 0f);
                Holoville.HOTween.HOTween.To(this.transform, 0.6f, "localScale", new Vector3(scale.x, 1.0f, scale.z), false, Holoville.HOTween.EaseType.EaseOutBounce, duration);
            }
            else
            {
                this.ani.Play("Click");
            }

            // Scheduled on every press, even when OnClick will open the screen directly.
            this.StartCoroutine(OpenDelay());

            SoundPlay();
        }

        private bool IsAboutAdv()
        {
            return
                prefabType == PrefabUIType.AdvDock ||
                prefabType == PrefabUIType.AdvBreakDock ||
                prefabType == PrefabUIType.AdvRankBoard ||
                prefabType == PrefabUIType.AdvAirship;
        }

        public void OnClick()
        {
            // Ignores a release whose facility differs from the last one pressed. It also blocks
            // taps during a friend visit unless enableFriend is set.
            if (!Tutorial.Tutorial.Instance.IsEnable(this) ||
                    Farm.Instance.EditModeMgr.IsOnEditMode() ||
                    this.gameObject != Farm.Instance.LatestTouchedObject ||
                    User.Instance.IsVisiting && !this.enableFriend)
            { return; }

            // Without an animator the screen opens on release. With one, IsOnClicked is set, and
            // OpenDelay opens the screen when the effect ends, or this does once it has ended.
            if (this.ani == null)
            {
                Open();
            }
            else
            {
                IsOnClicked = true;
                // The effect has already ended, so OpenDelay will not see this click.
                if (!isAniStarted)
                {
                    OpenUIPrefab();
                }
            }
        }

        /// <summary>
        /// 애니매이션 끝난 후 UI를 연다
        /// </summary>
        /// <returns></returns>
        private IEnumerator OpenDelay()
        {
            // Waits as long as the first step of the tween.
            yield return new WaitForSeconds(duration);
            isAniStarted = false;

            if ( IsOnClicked  )
            {
                OpenUIPrefab();
            }
        }

        private void OpenUIPrefab()
        {
            // Opens only if no other press has taken over and no UI is open, so a press made while
            // a screen is showing never stacks a second screen.
            if (this.gameObject == Farm.Instance.LatestTouchedObject && UI.UIManager.Instance.GetOpenUICount() == 0)
            {
                Open();
            }
        }

        /// <summary>
        /// 프리팹 타입에 따른 UI 오픈
        /// </summary>
        private void Open()
        {
            // Cleared first so that a later OpenDelay or OnClick for the same press cannot open
            // the screen twice.
            Farm.Instance.LatestTouchedObject = null;

            switch (this.prefabType)
            {
                case PrefabUIType.BoardQuest:
                    {
                        // 일감 게시판
                        UI.Large.BoardQuestUI boardQuestUI = UI.UIManager.Instance.Open<UI.Large.BoardQuestUI>();
                        if (null != boardQuestUI)
                        {
                            boardQuestUI.Show();
                        }

                        break;
                    }
                case PrefabUIType.RoadsideShop:
                    {
                        // 길거리 잡화점
                        int roadsideShopUnlockLevel = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
                        if(User.Instance.Info.Level < roadsideShopUnlockLevel)
                        {
                            UI.Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", roadsideShopUnlockLevel));
                            return;
                        }

                        UI.Screen.RoadSideShopUI roadSideShopUI = UI.UIManager.Instance.Open<UI.Screen.RoadSideShopUI>();
                        if (null != roadSideShopUI)
                        {
                            roadSideShopUI.Show();
                        }

                        break;
                    }
                case PrefabUIType.Pamphlet:
                    {
                        // Same level gate as the road-side shop.
                        int roadsideShopUnlockLevel = SettingData.GetSettingValueAsInteger("RoadsideShopUnlockLevel", 6);
                        if(User.Instance.Info.Level < roadsideShopUnlockLevel)
                        {
                            UI.Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", roadsideShopUnlockLevel));
                            return;
                        }

                        UI.UIManager.Instance.Open<UI.Screen.PamphletUI>();
                        break;
                    }
                case PrefabUIType.AdvDock:
                    {
                        // 모험대 도크
                        if (User.Instance.IsVisiting) { return; }
                        if (Farm.Instance.AdvManager == null) { return; }

                        // With no adventure quest yet, the first quest is created and no screen
                        // opens, and the new tag is left unchanged.
                        if(User.Instance.AdvQuest == null)
                        {
                            Farm.Instance.AdvManager.CreateFirstQuest();
                            return;
                        }
                        else
                        {
                            bool isProgress = User.Instance.AdvQuest.IsInProgress();
                            // While the airship is moving, an alert says whether it is still to
                            // come (quest in progress) or still to leave.
                            if (Farm.Instance.AdvManager.AdvAirship.IsMoving)
                            {
                                UI.small.AlertUI alertUI = UI.UIManager.Instance.Open<UI.small.AlertUI>();

                                string msg = isProgress ? "Adv.Wait.Come" : "Adv.Wait.Leave";
                                alertUI.Show(L.Get(msg));
                                return;
                            }
                            else
                            {
                                if (isProgress)
                                {
                                    UI.UIManager.Instance.Open<UI.Large.AdvMainUI>();
                                }
                                else
                                {
                                    UI.UIManager.Instance.Open<UI.Large.AdvWaitUI>();
                                }
                            }
                        }

                        // Reached only after the main or the wait screen has opened.
                        UI.Screen.FarmUI.Instance.questList.showAdvNewTag(false);

                        break;
                    }
                case PrefabUIType.AdvAirship:
                    {
                        AdvAirship airship = Farm.Instance.AdvManager.AdvAirship;
                        // On the player's own farm with no quest in progress, the alert is shown,
                        // the airship is hidden and reset to its Wait animation. Visitors always
                        // go to ShowMainUI.
                        if (!User.Instance.IsVisiting && User.Instance.AdvQuest.IsInProgress() == false)
                        {
                            UI.small.AlertUI alertUI = UI.UIManager.Instance.Open<UI.small.AlertUI>();
                            if ( alertUI != null )
                            {
                                alertUI.Show(L.Get("Adv.Error.NotInProgress"));                                
                            }
                            airship.gameObject.SetActive(false);
                            airship.SetAnim("Wait");
                            break;
                        }

                        airship.ShowMainUI();
                        break;
                    }
                case PrefabUIType.AdvRankBoard:
                    {
                        // 모험대 게시판
                        if (User.Instance.IsVisiting || User.Instance.AdvQuest == null) { return; }

                        Sound.SoundManager.Instance.PlaySound("tap_advranking.ogg");
                        UI.UIManager.Instance.Open<UI.Large.AdvRankUI>();

                        break;
                    }
                case PrefabUIType.Ads:
                    {
                        // 광고
                        Farm.Instance.MediationManager.WatchAds();

                        break;
                    }
                /** 루튼 오더 UI */
                case PrefabUIType.NpcQuest:
                    {
                        // On the player's own farm, access is gated by the level of the NpcQuest
                        // entry with key 1, and nothing opens if that entry is missing. When
                        // visiting, the friend's NpcQuest list must not be empty.
                        if (!User.Instance.IsVisiting)
                        {
                            NpcQuestData npcQuestData;
                            if (!ConstData.Instance.NpcQuest.TryGetValue(1, out npcQuestData))
                            {
                                return;
                            }

                            if ((int)User.Instance.Info.Level < npcQuestData.Level)
                            {
                                UI.Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel", npcQuestData.Level));
                                return;
                            }
                        }
                        else
                        {
                            var list = User.Instance.NpcQuest;
                            if (null == list || list.Count <= 0)
                            {
                                return;
                            }
                        }
                        UI.UIManager.Instance.Open<UI.Large.NpcQuestUI>();
                    }
                    break;
            }
        }

        private void SoundPlay()
        {
            string soundName = null;
            // Only three facility types have a tap sound. For the others soundName stays null and
            // is passed on as it is.
            switch (prefabType)
            {
                case PrefabUIType.RoadsideShop:
                    soundName = "se082_tap_roadsideshop.ogg";
                    break;
                case PrefabUIType.BoardQuest:
                    soundName = "se093_tap_questboard.ogg";
                    break;
                case PrefabUIType.Pamphlet:
                    soundName = "se084_tap_newspaperbox.ogg";
                    break;

                default: break;
            }

            Sound.SoundManager.Instance.PlaySound(soundName);
        }

        /// <summary>
        /// Called from Start and again lazily from SetActiveIndicator. The null check keeps each
        /// facility to a single indicator.
        /// </summary>
        public void CreateIndicator()
        {
            if (null != this.Indicator)
            {
                return;
            }

            string path = string.Empty;
            // The road-side shop and the adventure dock share one indicator prefab; all other
            // types get none.
            if (this.prefabType == PrefabUIType.RoadsideShop || this.prefabType == PrefabUIType.AdvDock)
            {
                path = "RoadsideShopIndicator";
            }

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            GameObject prefab = Assets.Load<GameObject>(string.Format("UI/Prefab/UI/{0}.prefab", path));
            if (null == prefab)
            {
                return;
            }

            GameObject instance = (GameObject)GameObject.Instantiate(prefab);
            this.Indicator = instance.GetComponent<UI.Screen.FacilityIndicator>();
            this.Indicator.Target = this.gameObject;
            // The indicator starts hidden until SetActiveIndicator(true) is called.
            this.Indicator.Icon.SetActive(false);
        }

        /// <summary>
        /// Creates the indicator if it is missing. For facility types that have none, this does
        /// nothing.
        /// </summary>
        public void SetActiveIndicator(bool flag)
        {
            if (null == this.Indicator)
            {
                this.CreateIndicator();
            }

            if (null != this.Indicator)
            {
                this.Indicator.Icon.SetActive(flag);
            }
        }
    }
}
