/*
 * A dialog that asks a guest to link a Google or Facebook account, in a normal mode or a quit mode
 * chosen by Init, which must run before any button is used. After a successful link it either
 * closes, or in quit mode shows a confirmation alert whose button quits the app. Quit mode also
 * sets forcedQuit, so the back button quits as well.
 */
using UnityEngine;
using Melvator.Social;
using Melvator.Types;
using Melvator.UI.small;
using Melvator.Util;

namespace Melvator.UI.Medium
{
    public class WarningPlatformLinkUI : UIBase
    {
        public UILabel LabelTitle;
        public UILabel LabelText;

        public GameObject ContainerNormal;
        public GameObject ContainerQuit;

        public GameObject BtnGoogleNormal;
        public GameObject BtnGoogleQuit;

        bool isQuit;
        bool forcedQuit = false;

        public WarningPlatformLinkUI()
        {
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Init(string title, string text, bool isQuit)
        {
            this.isQuit = isQuit;

            LabelTitle.text = title;
            LabelText.text = text;

            ContainerNormal.SetActive(!isQuit);
            ContainerQuit.SetActive(isQuit);

            // Google buttons stay hidden on iOS, so iOS players see no Google option from this
            // dialog.
            BtnGoogleNormal.SetActive((!isQuit) && (Version.OSType != OSType.IOS));
            BtnGoogleQuit.SetActive(isQuit && (Version.OSType != OSType.IOS));
        }

        public void OnGooglePlayConnect()
        {
            SocialPlugin.GetInstance(SocialType.GOOGLE).ConnectSocial(this,
                () =>
                {
                    QuitOrClose();
                });
        }

        public void OnFacebookConnect()
        {
            SocialPlugin.GetInstance(SocialType.FACEBOOK).ConnectSocial(this,
            () =>
            {
                QuitOrClose();
            });
        }

        /// <summary>
        /// Runs only from a successful connect callback; normal mode closes the dialog, and quit
        /// mode ends with CommonHelper.Quit.
        /// </summary>
        void QuitOrClose()
        {
            if (isQuit == false)
            {
                OnClose();
            }
            else
            {
                forcedQuit = true;
                AlertUI alert = UIManager.Instance.Open<AlertUI>();
                if (alert != null)
                {
                    alert.Show(
                        L.Get("GuestWarning.Connected"),
                        new EventDelegate(() =>
                        {
                            CommonHelper.Quit();
                        }));
                }
                else
                {
                    // If the alert cannot be opened, the app quits at once instead of waiting for
                    // a confirmation.
                    CommonHelper.Quit();
                }
            }
        }
        public void OnQuit()
        {
            CommonHelper.Quit();
        }

        /// <summary>
        /// Back closes the dialog unless a quit-mode link has already succeeded.
        /// </summary>
        public override void OnBackBtn()
        {
            if (forcedQuit == true)
            {
                CommonHelper.Quit();
            }
            else
                OnClose();
        }
    }
}
