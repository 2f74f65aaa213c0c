/*
 * Lets the player pick a new profile picture from two tabs: pictures from linked social accounts
 * fetched through the platform SDK, or character items the player has unlocked. Switching to a tab
 * fills that tab's cache list if it is empty, then ShowProfiles rebuilds the grid with one
 * ProfilePictureSlot per entry. A tapped slot sends the change and calls OnClose, which runs the
 * caller's callback before the screen closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper.SDKHelper;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.GameAction.User;

namespace Melvator.UI.Large {
    /// <summary>
    /// 프로필 사진 보여주기. 
    /// </summary>
    public class ProfilePictureUI : UIBase {
        public UIGrid Grid;
        public GameObject Slot;

        private EventDelegate callback;
        /// <summary>
        /// Starts empty, so the first enabled tab always loads; after that it blocks reloading the
        /// tab already shown.
        /// </summary>
        private string currentTab = string.Empty;

        /// <summary>
        /// Caches filled on the first visit to each tab. Both lists are created in Start, so the
        /// tab handlers rely on Start having run.
        /// </summary>
        private List<KeyValuePair<PlatformType, string>> snsProfileUrl;
        private List<string> melvatorId; 

        public override void OnBackBtn() {
            this.OnClose();
        }

        /// <summary>
        /// UI 닫기를 실행합니다.
        /// </summary>
        public void OnClose() {
            // Runs on every close, including the one a slot triggers after saving a new picture.
            if (this.callback != null) {
                this.callback.Execute();
            }

            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// UI가 닫힐 때 실행할 콜백을 설정합니다.
        /// </summary>
        public void SetCallback(EventDelegate callback) {
            this.callback = callback;
        }

        void Start() {
            snsProfileUrl = new List<KeyValuePair<PlatformType, string>>();
            melvatorId = new List<string> ();
        }

        public void OnToggle(GameObject tab){
            // A toggle event also arrives for the tab being switched off, so events with value
            // false are ignored, as are repeats of the current tab.
            if(!tab.GetComponent<UIToggle>().value || currentTab.Equals(tab.name)){
                return;
            }

            currentTab = tab.name;
            switch(currentTab){
                case "SNS":
                    ShowSNSList();
                    break;
                case "Melvator":
                    ShowMelvatorList();
                    break;
            }
        }

        public void ShowSNSList(){
            if(snsProfileUrl.Count > 0){
                StartCoroutine(ShowProfiles());
                return;
            }

            UIManager.Instance.ShowIndicator();
            
            // Only these three platforms are shown, in this order; platforms missing from the SDK
            // result are skipped.
            List<PlatformType> platformTypes = new List<PlatformType>(){PlatformType.SOLLEVIK, PlatformType.FACEBOOK, PlatformType.TWITTER};

            SDKHelper sdkHelper = SDKFactory.GetSDK();
            sdkHelper.GetPlatformInfo(snsInfoList => {
                for(int i = 0, max = platformTypes.Count; i < max; i ++){
                    if(snsInfoList.ContainsKey(platformTypes[i])){
                        snsProfileUrl.Add(
                            new KeyValuePair<PlatformType, string>(
                                platformTypes[i], snsInfoList[platformTypes[i]].ProfileUrl));
                    }
                }

                StartCoroutine(ShowProfiles());
                UIManager.Instance.HideIndicator();

            }, error => {
                // The cache stays empty on error, so returning to this tab later tries again.
                UIManager.Instance.HideIndicator();

            });
        }

        public void ShowMelvatorList(){
            if(melvatorId.Count <= 0){
                // Starts at 1 so a player with no factory still gets level-1 items. Example:
                // factories at levels 2 and 4 give 4, which allows items with FacilityLevel 4 or
                // lower, provided their UnlockLevel is within the player's level.
                int facilityMaxLevel = 1;
                foreach(KeyValuePair<string, FacilityModel> item in User.Instance.Facility){
                    if(item.Value.DataId.Equals(Define.MelvatorFactoryId)){
                        facilityMaxLevel = Mathf.Max(facilityMaxLevel, item.Value.Level);
                    }
                }

                List<ItemData> list = new List<ItemData>();
                list = ConstData.Instance.Item.FindAll(x => x.Type == ItemType.Melvator && x.FacilityLevel <= facilityMaxLevel && x.UnlockLevel <= User.Instance.Info.Level);
                foreach(ItemData item in list){
                    melvatorId.Add(item.Id);
                }
            }

            StartCoroutine(ShowProfiles());
        }

        IEnumerator ShowProfiles(){
            List<Transform> children = Grid.GetChildList();
            foreach(Transform child in children){
                Destroy(child.gameObject);
            }

            // Destroy takes effect at the end of the frame, so waiting one frame keeps the old
            // slots out of Reposition.
            yield return null;

            int count = currentTab.Equals("SNS") ? snsProfileUrl.Count : melvatorId.Count;
            for(int i = 0; i < count; i ++){
                GameObject obj = NGUITools.AddChild(Grid.gameObject, Slot);
                obj.SetActive(true);

                ProfilePictureSlot slot = obj.GetComponent<ProfilePictureSlot>();
                
                if(currentTab.Equals("SNS")){
                    slot.Init(this, snsProfileUrl[i].Key, snsProfileUrl[i].Value);
                }else{
                    // Character entries pass the item Id in place of a URL, together with DEFAULT,
                    // which hides the social icon in the slot.
                    slot.Init(this, PlatformType.DEFAULT, melvatorId[i]);
                }
            }

            Grid.Reposition();

            yield return null;
        }
    }
}
