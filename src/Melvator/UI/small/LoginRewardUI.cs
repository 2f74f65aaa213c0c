/*
 * Shows the seven-day login reward calendar and marks today's reward as collected. Start fills one
 * slot per day for the player's current reward type. It then either animates today's slot, keeping
 * the close button hidden until the animation ends, or, with DisableEffect set, shows the
 * collected state at once. The animated path also records today in PlayerPrefs and clears the
 * flags of the previous 30 days.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.UI.Slot;
using System.Text;
using Melvator.Farm;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.small
{
  public class LoginRewardUI : UIBase
  {
    public List<LoginRewardSlot> Slot;
    public GameObject Btn;

    public bool DisableEffect;		// effect off

    public void OnClose()
    {
      UIManager.Instance.Close(this, string.Empty);
    }

    public override void OnBackBtn()
    {
      OnClose();
    }

    private void Start()
    {
      // Maps the running login day onto the 7-slot calendar, e.g. day 7 is index 6 and day 8 wraps
      // back to 0.
      int todayIdx = (User.Instance.LoginRewardDay - 1) % 7;

      // 현재 보상 타입에 맞는 데이터만 세팅
      foreach (var data in ConstData.Instance.LoginReward.FindAll(x => x.LoginRewardType == User.Instance.LoginRewardType))
      {
        // 배열 인덱스
        int day = data.Day - 1;

        // init slot
        Slot[day].Init(day, data, true);
      }

      // effect
      if (!DisableEffect)
      {
        if (Btn != null)
          Btn.gameObject.SetActive(false);      // 종료버튼 끔

        StartCoroutine(WaitTweenIcon(todayIdx));
      }
      else 
      {
        // Dimmed item plus the collected icon is the same end state that WaitTweenIcon reaches
        // after its animation.
        Slot[todayIdx].Item.alpha = 0.3f;
        Slot[todayIdx].IconGet.SetActive(true);

        if (Slot[todayIdx].IconTween != null)
          Slot[todayIdx].IconTween.enabled = false;
      }
    }

    public IEnumerator WaitTweenIcon(int todayIdx)
    {
      LoginRewardSlot targetSlot = Slot[todayIdx];

      // Closes the popup rather than animating when today's slot lacks the pieces it needs.
      if (targetSlot == null || targetSlot.IconTween == null || targetSlot.IconGet == null)
      {
        OnClose();
        yield break;
      }

      // Flag key is user id plus the refresh day, so each user and day gets its own entry.
      PlayerPrefs.SetInt(string.Format("{0}.LoginWeekly.{1}", User.Instance.UserId, User.Instance.LastRefreshedDay), 1);

      // 30일 이전 식별자 모두 제거
      int lastDay = User.Instance.LastRefreshedDay - 30;
      StringBuilder sb = new StringBuilder ();
      sb.AppendFormat ("{0}.LoginWeekly.", User.Instance.UserId);
      // Deletes flags from 30 days back up to yesterday, e.g. refresh day 100 clears days 70 to 99
      // and keeps today's.
      for (int i = lastDay; i < User.Instance.LastRefreshedDay; i++)
        PlayerPrefs.DeleteKey(string.Format("{0}{1}", sb.ToString(), i));

      yield return new WaitForSeconds(0.45f);

      targetSlot.IconGet.SetActive(true);
      targetSlot.IconTween.enabled = true;

      // Waits for the collected-icon tween to finish before the close button returns.
      yield return new WaitForSeconds(targetSlot.IconTween.duration);

      if (Btn != null)
        Btn.gameObject.SetActive(true);      // 종료버튼 켬

      targetSlot.Item.alpha = 0.3f;
    }
  }
}
