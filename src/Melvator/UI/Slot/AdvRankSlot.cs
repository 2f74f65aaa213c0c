/*
 * Fills one row of the adventure ranking with the entry's rank, profile, name, comment and score,
 * and highlights the row that belongs to the current user. SetSlot keeps the entry's user info so
 * that OnShowPlayerInfo can open the player panel later.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class AdvRankSlot : ScrollListItem
    {
        public GameObject BgEffect;

        /// <summary>
        /// IconRanks[i] and LabelRanks[i] belong to rank i + 1. LabelRanks needs at least as many
        /// entries as IconRanks.
        /// </summary>
        public List<UISprite> IconRanks;
        public List<UILabel> LabelRanks;
        public UILabel LabelRankNormal;

        public GameObject ProfileObject;
        public UILabel LabelName;
        public UILabel LabelComment;
        public UILabel LabelScore;
        public UILabel LabelPoint;

        UserPartInfo userPartInfo;


        public void SetSlot(AdvRankInfo info)
        {
            userPartInfo = info.UserInfo;

            // Only the icon whose position matches the rank is shown. For rank 2, IconRanks[1] is
            // active and LabelRanks[1] gets the text, while for rank 5 every icon is hidden.
            for (int i = 0; i < IconRanks.Count; i++)
            {
                IconRanks[i].gameObject.SetActive(i + 1 == info.Rank);

                if (i + 1 == info.Rank)
                    LabelRanks[i].text = L.Format("Event.Rank", info.Rank);
            }

            // Ranks above 3 use the plain rank label instead of an icon.
            LabelRankNormal.gameObject.SetActive(info.Rank > 3);

            if (info.Rank > 3)
                LabelRankNormal.text = L.Format("Event.Rank", info.Rank);

            Profile.SetProfile(this, ProfileObject, userPartInfo.ProfileUrl, userPartInfo.UserId, userPartInfo.IsProvideUserInfo);
            LabelName.text = userPartInfo.Name;
            LabelComment.text = userPartInfo.Comment;
            LabelScore.text = StringHelper.Numbering(info.Score).Trim();

            // The current user's row gets the background effect and the highlighted label style.
            // Every other row is explicitly reset, because the same row object can be reused for
            // different entries.
            if (User.Instance.UserId.Equals(userPartInfo.UserId))
            {
                BgEffect.SetActive(true);

                SetLabelEffect(LabelScore);
                SetLabelEffect(LabelPoint);
            }
            else
            {
                BgEffect.SetActive(false);

                SetLabelNormal(LabelScore);
                SetLabelNormal(LabelPoint);
            }
        }

        /// <summary>
        /// Highlight style: a white outline with green text.
        /// </summary>
        void SetLabelEffect(UILabel label)
        {
            label.effectStyle = UILabel.Effect.Outline;
            label.effectColor = Color.white;
            label.color = new Color(0.19215687f, 0.7294118f, 0.34509805f);
        }

        /// <summary>
        /// Normal style: no outline and the default text colour. The effect colour is left
        /// unchanged because the outline is turned off.
        /// </summary>
        void SetLabelNormal(UILabel label)
        {
            label.effectStyle = UILabel.Effect.None;
            label.color = new Color(0.5137255f, 0.2509804f, 0.30980393f);
        }

        public void OnShowPlayerInfo()
        {
            // Rows without a user id do not open the player panel.
            if (string.IsNullOrEmpty(userPartInfo.UserId))
                return;

            UI.small.PlayerInfoUI.Show(userPartInfo);
        }
    }
}
