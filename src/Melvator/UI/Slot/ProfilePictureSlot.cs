/*
 * Shows one selectable picture in ProfilePictureUI. Init loads the image, marks its platform with
 * an icon, and highlights the slot when it matches the player's current picture value. Tapping any
 * other picture sends a profile change request and, on success, closes the parent screen.
 */
using UnityEngine;
using Melvator.Action;
using Melvator.GameAction.User;
using Melvator.UI.Large;
using Melvator.Farm;
using Melvator.Helper.SDKHelper;
using Melvator.Util;
using System.Collections;

namespace Melvator.UI.Slot{
    public class ProfilePictureSlot : MonoBehaviour {
        /// <summary>
        /// 프로필 사진
        /// </summary>
        public GameObject ProfileObject;

        /// <summary>
        /// 아이콘 선택됨
        /// </summary>
        public UISprite IconSelected;

        /// <summary>
        /// 아이콘 sns 선택됨
        /// </summary>
        public UISprite IconSNS;

        private string profileUrl;
        /// <summary>
        /// True while a change request is in flight, so repeated taps send only one request.
        /// </summary>
        private bool networkFlag;

        private ProfilePictureUI ui;

        public void Init(ProfilePictureUI ui, PlatformType type, string profileUrl){
            this.ui = ui;
            this.profileUrl = profileUrl;

            // For character entries profileUrl holds an item Id rather than a URL, and it is both
            // shown and sent as is.
            Profile.SetProfile(this, ProfileObject, profileUrl);
            IconSNS.gameObject.SetActive(true);

            switch(type){
                case PlatformType.SOLLEVIK:
                    IconSNS.spriteName = "sollevik_icon";
                    break;
                case PlatformType.FACEBOOK:
                    IconSNS.spriteName = "facebook_icon";
                    break;
                case PlatformType.TWITTER:
                    IconSNS.spriteName = "twitter_icon";
                    break;
                default:
                    IconSNS.gameObject.SetActive(false);
                    break;
            }

           CodeStage.AntiCheat.ObscuredTypes.ObscuredString  userProfileUrl = User.Instance.Info.ProfileUrl;

            
            // Highlighted only when the player has a picture set and it equals this slot's value
            // exactly.
            IconSelected.gameObject.SetActive(!string.IsNullOrEmpty( userProfileUrl) && userProfileUrl.Equals(profileUrl));
        }

        public void OnClick(){
            // Tapping the picture already in use does nothing.
            if(!string.IsNullOrEmpty(User.Instance.Info.ProfileUrl) && User.Instance.Info.ProfileUrl.Equals(profileUrl)){
                return;
            }

            StartCoroutine(SetProfileAsync());
        }

        private IEnumerator SetProfileAsync()
        {
            if (this.networkFlag)
            {
                yield break;
            }
            this.networkFlag = true;

            var action = new UserProfileSetAction(User.Instance.Context, profileUrl);
            action.GameObject = gameObject;

            var helper = new ActionHelper<Melvator.Response.ResponseBase>(action, false, false);
            yield return helper.StartCoroutine(
                response => {

                    // Closing the parent also runs the callback the caller set on it.
                    ui.OnClose();

                    return true;
                }
            );

            // Reset after the request finishes whatever its result, so a failed change can be
            // retried by tapping again.
            this.networkFlag = false;
        }
    }
}
