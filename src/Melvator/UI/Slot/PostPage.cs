/*
 * The letters page of PostUI: one row per player who sent gift coins, with the sender's name and
 * profile picture, or the empty label when nobody did.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class PostPage : MonoBehaviour
    {
        public UIGrid Grid;
        /// <summary>
        /// One letter row: its UILabel shows the sender's name, its Profile child the picture.
        /// </summary>
        public GameObject LetterTemplate;
        public UILabel LabelEmpty;

        public void Init(Dictionary<string, UserPartInfo> userInfoList)
        {
            LetterTemplate.SetActive(false);
            int count = userInfoList == null ? 0 : userInfoList.Count;
            LabelEmpty.gameObject.SetActive(count == 0);
            if (count == 0)
                return;

            foreach (var kvp in userInfoList)
            {
                UserPartInfo info = kvp.Value;
                GameObject go = NGUITools.AddChild(Grid.gameObject, LetterTemplate);
                go.SetActive(true);
                go.GetComponentInChildren<UILabel>().text = info.Name;
                Transform profile = go.transform.Find("Profile");
                if (profile != null)
                    Profile.SetProfile(this, profile.gameObject, info.ProfileUrl, info.UserId, info.IsProvideUserInfo);
            }
            Grid.Reposition();
        }
    }
}
