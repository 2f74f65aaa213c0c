/*
 * Fills one row of an event ranking list from an EventUserPartInfo. Ranks with a matching badge
 * show that badge, and ranks above 3 show a plain rank label. The row also shows the player's
 * profile picture, name, comment and EP total, with the signed-in player's own row highlighted.
 * The user info is kept so OnShowPlayerInfo can open that player's details.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator;
using Melvator.Data;
using Melvator.Types;
using Melvator.Struct;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Farm;

namespace Melvator.UI.Slot
{
    /// <summary>
    /// 수확 이벤트 랭킹의 개별 슬롯.
    /// </summary>
    public class HarvestRankingSlot : ScrollListItem
    {
        public UISprite           Bg;
        public GameObject         BgEffect;
        public List<UISprite>     IconRanks;
        public List<UILabel>      LabelRanks;
        public UILabel            LabelRankNormal;
        public GameObject         ProfileObject;
        public UILabel            LabelName;
        public UILabel            LabelComment;
        public UILabel            LabelEPTotal;

        /// <summary>
        /// Set by SetSlot and read by OnShowPlayerInfo, so SetSlot must run first.
        /// </summary>
        private UserPartInfo      userInfo;

        public void SetSlot(EventUserPartInfo info)
        {
            this.userInfo = info.userInfo;

            // IconRanks[i] is the badge for rank i+1, and only the matching one is shown. Example:
            // rank 2 shows IconRanks[1] and writes LabelRanks[1]. LabelRanks needs at least as
            // many entries as IconRanks.
            for (int i = 0; i < this.IconRanks.Count; i++)
			{
                this.IconRanks[i].gameObject.SetActive(i + 1 == info.Rank);
                
                if (i + 1 == info.Rank)
                {
                    this.LabelRanks[i].text = L.Format("Event.Rank", info.Rank);
                }
			}

            // Ranks above 3 use the plain label instead of a badge.
            this.LabelRankNormal.gameObject.SetActive(info.Rank > 3);
            if (info.Rank > 3)
            {
                this.LabelRankNormal.text = L.Format("Event.Rank", info.Rank);
            }

            Profile.SetProfile(this, this.ProfileObject, info.userInfo.ProfileUrl, info.userInfo.UserId, info.userInfo.IsProvideUserInfo);

            this.LabelName.text     = info.userInfo.Name;
            this.LabelComment.text  = info.userInfo.Comment;
            this.LabelEPTotal.text  = string.Format("{0} point", StringHelper.Numbering(info.EPTotal));

            // The row whose user id matches the signed-in user gets the background effect and an
            // outlined, recoloured EP total. The else branch resets effect style and colour, so a
            // slot set again for another player drops the highlight.
            if (User.Instance.UserId.Equals(this.userInfo.UserId))
            {
                this.BgEffect.SetActive(true);
                this.LabelEPTotal.effectStyle = UILabel.Effect.Outline;
                this.LabelEPTotal.effectColor = Color.white;
                this.LabelEPTotal.color = new Color(0, 160 / 255f, 212 / 255f); // #00A0D4
            }
            else
            {
                this.BgEffect.SetActive(false);
                this.LabelEPTotal.effectStyle = UILabel.Effect.None;
                this.LabelEPTotal.color = new Color(131 / 255f, 64 / 255f, 79 / 255f); // #83404F
            }
        }

        public void OnShowPlayerInfo()
		{
			// Rows without a user id do not open the player info popup.
			if (string.IsNullOrEmpty(this.userInfo.UserId))
			{
				return;
			}
			
			PlayerInfoUI.Show(this.userInfo);
		}
    }
}
