/*
 * Shown when the social account the player tried to link already owns another farm. The player
 * either switches to that farm, which saves the account as the login and restarts, or keeps the
 * current farm unlinked.
 */
using Melvator.Farm;
using Melvator.Social;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    public class SelectFarmUI : UIBase
    {
        public UILabel LabelCurrentName;
        public UILabel LabelCurrentLevel;
        public UILabel LabelOtherName;
        public UILabel LabelOtherLevel;

        private SocialInfo socialInfo;

        public void Show(SocialPlugin plugin, SocialInfo socialInfo, UserPartInfo otherFarm, System.Action successCallback)
        {
            this.socialInfo = socialInfo;

            LabelCurrentName.text = User.Instance.Info.Name;
            LabelCurrentLevel.text = User.Instance.Info.Level.ToString();
            LabelOtherName.text = otherFarm.Name;
            LabelOtherLevel.text = otherFarm.Level.ToString();
        }

        /// <summary>
        /// Logs in with the social account from the next start on, and restarts now.
        /// </summary>
        public void OnSelectOtherFarm()
        {
            SocialPlugin.SaveSocialUidToPrefs(socialInfo.SocialType, socialInfo.Uid);
            UIManager.Instance.Close(this);
            User.Instance.Logout();
        }

        /// <summary>
        /// Keeps playing on the current farm; the social account stays unlinked.
        /// </summary>
        public void OnSelectCurrentFarm()
        {
            UIManager.Instance.Close(this);
        }

        public override void OnBackBtn()
        {
            OnSelectCurrentFarm();
        }
    }
}
