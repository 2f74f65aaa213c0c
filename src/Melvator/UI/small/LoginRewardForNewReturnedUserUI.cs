/*
 * Login reward window for new and returning users, built on LoginRewardUI. It sets the title and
 * description by reward type and initialises one slot for each reward day listed in ConstData. On
 * the first day of a seven-day cycle for a returning user, it plays a story instead and pushes
 * this window so it can be reopened afterwards.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Farm;
using Melvator.Types;

namespace Melvator.UI.small
{
    public class LoginRewardForNewReturnedUserUI : LoginRewardUI
    {
        public UILabel LabelTitle;
        public UILabel LabelDesc;

        void Start()
        {
            // Position in the seven-day cycle: LoginRewardDay 1 and 8 give 0, and 7 gives 6.
            int day = (User.Instance.LoginRewardDay - 1) % 7;
            string key = string.Format("Story.LoginReward.{0}.1", User.Instance.LoginRewardType.ToString());
            if (day == 0 && User.Instance.LoginRewardType == LoginRewardType.ReturnedUser && !DisableEffect)
            {
                // The flag toggles. When it is unset, the story plays and the flag is set; the
                // window reopened after the story reads 1, clears the flag and shows the rewards,
                // so the first day of the next cycle plays the story again.
                if (PlayerPrefs.GetInt(key, 0) == 0)
                {
                    PlayerPrefs.SetInt(key, 1);
                    ShowStory(key);
                    return;
                }
                else
                {
                    PlayerPrefs.SetInt(key, 0);
                }
            }

            if (User.Instance.LoginRewardType == LoginRewardType.NewUser)
            {
                LabelTitle.text = L.Get("LoginReward.NewUser.Title");   // 뉴비 환영! 로그인 보상
                LabelDesc.text = L.Get("LoginReward.Desc.New");         // 새로운 꿈을 펼치고, 타파웨어를 완성시켜주세요!
            }
            else if (User.Instance.LoginRewardType == LoginRewardType.ReturnedUser)
            {
                LabelTitle.text = L.Get("LoginReward.ReturnedUser.Title");   // 복귀 환영! 로그인 보상
                LabelDesc.text = L.Get("LoginReward.Desc.Returned");         // 오랜만이네요! 다시 한번 타파웨어에 재 도전해 보세요!
            }

            var info = ConstData.Instance.LoginReward.FindAll(x => x.LoginRewardType == User.Instance.LoginRewardType);
            foreach (LoginRewardData data in info)
            {
                // Reward days start at 1, so day 3 fills Slot[2].
                int idx = data.Day - 1;
                Slot[idx].Init(idx, data, DisableEffect);
            }

            if (Btn != null)
            {
                // The button is shown only when DisableEffect is set.
                Btn.gameObject.SetActive(DisableEffect);
            }
        }

        void ShowStory(string key)
        {
            // Closes itself, opens the story and then pushes this window type onto UIManager.
            UIManager.Instance.Close(this);
            StoryUI ui = UIManager.Instance.Open<StoryUI>();
            if (ui != null)
            {
                ui.Show(key);
            }
            UIManager.Instance.Push<LoginRewardForNewReturnedUserUI>();
        }

        public void PlayTweenIcon()
        {
            // Uses the same cycle index as Start and passes it to the base WaitTweenIcon.
            int day = (User.Instance.LoginRewardDay - 1) % 7;
            StartCoroutine(WaitTweenIcon(day));
        }
    }
}
