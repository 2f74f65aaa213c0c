/*
 * Profile card of another player: picture, name, level, status message and counts. Show opens it
 * for a user; the buttons visit that user's farm or open the user's sticker book.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.small
{
    public class PlayerInfoUI : UIBase
    {
        public GameObject ProfileObject;
        public UILabel LabelName;
        public UILabel LabelLevel;
        public UILabel LabelComment;
        public UILabel LabelFollows;
        public UILabel LabelFollowers;
        public UILabel LabelMelvator;
        public UILabel LabelDeco;
        public UILabel LabelAchievement;
        public GameObject BtnVisit;

        private UserPartInfo userInfo;

        /// <summary>
        /// Returns null without opening anything when userInfo is null; otherwise opens the card
        /// through UIManager, fills it and returns it, or returns null when Open gave no popup.
        /// </summary>
        public static PlayerInfoUI Show(UserPartInfo userInfo)
        {
            if (userInfo == null)
                return null;

            PlayerInfoUI ui = UIManager.Instance.Open<PlayerInfoUI>();
            if (ui != null)
                ui.SetInfo(userInfo);
            return ui;
        }

        /// <summary>
        /// Keeps userInfo for OnVisit and OnStickerBook, then writes the name, comment and each
        /// count as plain text into its label.
        /// </summary>
        private void SetInfo(UserPartInfo userInfo)
        {
            this.userInfo = userInfo;
            // Profile sets up the picture from the url, the user id and the IsProvideUserInfo
            // flag, with this popup passed along.
            Profile.SetProfile(this, ProfileObject, userInfo.ProfileUrl, userInfo.UserId, userInfo.IsProvideUserInfo);
            LabelName.text = userInfo.Name;
            LabelLevel.text = userInfo.Level.ToString();
            LabelComment.text = userInfo.Comment;
            LabelFollows.text = userInfo.FollowCount.ToString();
            LabelFollowers.text = userInfo.FollowerCount.ToString();
            LabelMelvator.text = userInfo.MelvatorCount.ToString();
            LabelDeco.text = userInfo.DecoCount.ToString();
            LabelAchievement.text = userInfo.AchievementCount.ToString();
            // 지금 보고 있는 농장의 주인이면 방문 버튼은 감춘다.
            BtnVisit.SetActive(userInfo.UserId != User.Instance.CurrentFarmUser.UserId);
        }

        /// <summary>
        /// Closes the card before starting the visit, and needs SetInfo to have stored userInfo
        /// first.
        /// </summary>
        public void OnVisit()
        {
            OnClose();
            FriendVisitHelper.Visit(userInfo.UserId);
        }

        /// <summary>
        /// Opens the sticker book for the same user without closing this card.
        /// </summary>
        public void OnStickerBook()
        {
            StickerBookUI ui = UIManager.Instance.Open<StickerBookUI>();
            if (ui != null)
                ui.Show(userInfo.UserId);
        }

        /// <summary>
        /// The back key closes the card the same way as its close button.
        /// </summary>
        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}
