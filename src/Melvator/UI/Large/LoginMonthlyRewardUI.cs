/*
 * Monthly login reward window. It loads the reward rows for the user's group, sorts them by day,
 * builds one slot per day with alternating background colours, marks today's slot and shows the
 * days left before the reset. It then writes a PlayerPrefs flag for the current refreshed day and
 * deletes the flags of the preceding resetDay days. With DisableEffect, today's slot shows its
 * claimed state at once; otherwise WaitTweenIcon plays the stamp tween and then shows the finished
 * banner or the button. Missing rows, slots or slot components close the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;

using Melvator.Data;
using Melvator.Farm;

namespace Melvator.UI.Large
{
    public class LoginMonthlyRewardUI : UIBase
    {
        /// <summary>
        /// The user id comes first, then the day: user 42 on day 100 gives "42.LoginMonthly.100".
        /// </summary>
        private static readonly string LoginMonthlyRewardDataKeyFormat = "{0}.LoginMonthly.{1}";

        public UILabel LabelRemainDays;
        public GameObject ContainerFinishedShow;
        public GameObject ContainerFinishedHide;
        public UIGrid Grid;
        public GameObject Slot;
        public GameObject Btn;
        public bool DisableEffect = false;

        private bool isFinished = false;
        private int resetDay;

        private UI.Slot.LoginRewardSlot todaySlot;
        /// <summary>
        /// Colours for ordinary days, alternated by whether the index is even or odd.
        /// </summary>
        private Color[] bgColor2 = new[]{ new Color(255f / 255f, 225 / 255f, 164 / 255f), new Color(255 / 255f, 239 / 255f, 188 / 255f) };
        /// <summary>
        /// Colours for every seventh day and for the last day; for seventh days the colour
        /// alternates from one week to the next.
        /// </summary>
        private Color[] bgColor7 = new[]{ new Color(188 / 255f, 235 / 255f, 255 / 255f), new Color(156 / 255f, 212 / 255f, 255 / 255f) };

        /// <summary>
        /// Replaces the button's handlers with the given delegate followed by OnClose, so a press
        /// runs the delegate and then closes the window.
        /// </summary>
        public EventDelegate BtnClick
        {
            set
            {
                var button = Btn.GetComponent<UIButton>();
                if(button == null)
                {
                    return;
                }

                button.onClick.Clear();
                button.onClick.Add(value);
                button.onClick.Add(new EventDelegate(OnClose));
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Runs as a coroutine so the grid can settle for a frame before the PlayerPrefs flags and
        /// effects are handled.
        /// </summary>
        private IEnumerator Start()
        {
            var data = ConstData.Instance.LoginMonthlyReward.FindAll(x => x.GroupNumber == User.Instance.LoginMonthlyRewardGroup);
            if(data == null || data.Count <= 0)
            {
                OnClose();
                yield break;
            }

            //Check if it's finished
            data.Sort((x, y) => x.Day.CompareTo(y.Day));
            // A claim count at or above the number of days means every reward has been taken, for
            // example a count of 30 with 30 rows.
            isFinished = User.Instance.LoginMonthlyRewardCount >= data.Count;

            ContainerFinishedHide.SetActive(!isFinished);
            ContainerFinishedShow.SetActive(false);

            for(var i = 0; i < data.Count; i++)
            {
                var slot = NGUITools.AddChild(Grid.gameObject, Slot);
                if(slot == null)
                {
                    OnClose();
                    yield break;
                }

                //슬롯 설정하기
                slot.SetActive(true);
                var slotComp = slot.GetComponent<UI.Slot.LoginRewardSlot>();
                if(slotComp == null)
                {
                    OnClose();
                    yield break;
                }
            
                var isLast = i == data.Count - 1;
                slotComp.InitMonthlyReward(data[i], isLast, DisableEffect);

                //사운드용 슬롯 지정
                if (User.Instance.LoginMonthlyRewardCount - 1 == i)
                {
                    // The claim count starts at 1, so a count of 5 makes index 4 today's slot.
                    todaySlot = slotComp;
                }

                //배경 색상 지정
                if (slotComp.Bg != null)
                {
                    Color color;
                    // Seventh slots (i = 6, 13, 20 …) use bgColor7 and alternate by week: i = 6
                    // takes index 0 and i = 13 takes index 1. The last slot otherwise takes
                    // bgColor7[0], and all other slots alternate bgColor2 by index parity.
                    if ((i + 1) % 7 == 0)
                    {
                        color = bgColor7[(i / 7) % 2];
                    }
                    else if (i == data.Count - 1)
                    {
                        color = bgColor7[0];
                    }
                    else
                    {
                        color = bgColor2[i % 2];
                    }
                    slotComp.Bg.color = color;
                }
            }

            //초기화까지 남은 일수를 가져온다.
            resetDay = SettingData.GetSettingValueAsInteger("MonthlyLoginResetDay", 30);
            // Days left are start day + reset period − last refreshed day. For example, start 100,
            // reset 30 and refreshed 112 give 18.
            var remainDays = User.Instance.LoginMonthlyRewardStartDay + resetDay - User.Instance.LastRefreshedDay;
            if(LabelRemainDays)
            {
                LabelRemainDays.text = L.Format("Text.LoginMonthlyReward", remainDays);
            }

            Grid.Reposition();
            // Waits one frame so Reposition takes effect before the flags and effects run.
            yield return null;

            //아이템을 획득한 로그인 보상 날짜를 기록
            PlayerPrefs.SetInt(string.Format(LoginMonthlyRewardDataKeyFormat, User.Instance.UserId, User.Instance.LastRefreshedDay), 1);

            //이전 예약한 달에 있었던 삭제 안된 데이터가 있으면 삭제
            int lastDay = User.Instance.LastRefreshedDay - resetDay;
            // Removes the flags for the resetDay days before today. With today = 112 and reset =
            // 30, days 82 to 111 are deleted and today's flag is kept.
            var formatContent = new StringBuilder();
            formatContent.AppendFormat("{0}.LoginMonthly.", User.Instance.UserId);
            for(var i = lastDay; i < User.Instance.LastRefreshedDay; i++)
            {
                PlayerPrefs.DeleteKey(string.Format("{0}{1}", formatContent.ToString(), i));
            }

            if( Btn != null ) {
                // With DisableEffect, the button appears now unless every reward is done;
                // otherwise WaitTweenIcon shows it after the tween.
                Btn.gameObject.SetActive(DisableEffect && !isFinished);
            }

            if (!DisableEffect)
            {
                StartCoroutine(WaitTweenIcon());
            }
            else if (todaySlot != null)
            {
                // Static claimed look for today's slot: the item is dimmed, the stamp is shown and
                // the tween is off.
                todaySlot.Item.alpha = 0.3f;
                todaySlot.IconGet.SetActive(true);
                if (todaySlot.IconTween != null)
                {
                    todaySlot.IconTween.enabled = false;
                }

                ContainerFinishedShow.SetActive(isFinished);
            }
        }

        /// <summary>
        /// Closes the window if today's slot or its stamp parts are missing. Otherwise it waits
        /// 0.45 s, plays the stamp tween, waits for the tween's duration, shows the finished banner
        /// or the button, and dims the item.
        /// </summary>
        private IEnumerator WaitTweenIcon()
        {
            if (todaySlot == null ||
                todaySlot.IconTween == null ||
                todaySlot.IconGet == null)
            {
                OnClose();
                yield break;
            }

            yield return new WaitForSeconds(0.45f);

            todaySlot.IconGet.SetActive(true);
            todaySlot.IconTween.enabled = true;

            yield return new WaitForSeconds(todaySlot.IconTween.duration);

            //다 찼다고 UI 표시
            if (isFinished)
            {
                ContainerFinishedShow.SetActive(true);
            }
            else if (Btn != null)
            {
                Btn.gameObject.SetActive(true);
            }

            todaySlot.Item.alpha = 0.3f;
        }
    }
}
