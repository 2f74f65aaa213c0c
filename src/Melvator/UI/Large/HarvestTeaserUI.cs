/*
 * Teaser screen for the harvest event, run as a coroutine from Start. It closes at once unless the
 * event is in the Teaser state. Otherwise it shows the banner, loads the event settings from
 * master data if they are missing, and writes the local start and end times. It then updates the
 * current-time label every five seconds and closes itself when the state leaves Teaser.
 */
using System.Runtime.Remoting.Contexts;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Response;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Network;
using Melvator.Util;
using UnityEngine;
using Melvator.Sound;
using WebSocketSharp;
using Newtonsoft.Json.Linq;
using Melvator.GameAction;
using Melvator.Helper;
using Melvator.UI.Medium;
using Melvator.UnityUtils;
using Melvator.UI.Screen;
using EventState = Melvator.Struct.EventState;

namespace Melvator.UI.Large
{
    public class HarvestTeaserUI : UIBase
    {
        public UILabel LabelTimeNow;
        public UILabel LabelPeriod;
        public GameObject BannerImage;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        private IEnumerator Start()
        {
            EventInfo eventInfo = User.Instance.HarvestInfo;
            if (eventInfo.State != EventState.Teaser)
            {
                Close();
                yield break;
            }
            Profile.SetImageByMapping(this, BannerImage,
                KeyCombineHelper.GetKeyHarvestBannerMain(eventInfo.Number.ToString()));
            // Master data is refreshed only when this event number has no settings yet, so the
            // lookup below can find them.
            if (!EventConstData.Instance.HarvestSetting.ContainsKey(eventInfo.Number))
            {
                yield return NetworkBehaviour.Instance.StartCoroutine(LoginHelper.RefreshMasterData());
            }
            HarvestSettingData eventData = EventConstData.Instance.HarvestSetting[eventInfo.Number];
            // Times are converted with ToLocalTime, which treats a parsed string without an offset
            // as UTC.
            DateTime startDate = DateTime.Parse(eventData.StartDate).ToLocalTime();
            string startDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", new object[] {startDate.Month, startDate.Day}),
                                                startDate.ToString("HH:mm"));
            DateTime endDate = DateTime.Parse(eventData.EndDate).ToLocalTime();
            string endDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", new object[] {endDate.Month, endDate.Day}),
                                              endDate.ToString("HH:mm"));
            // The period reads as "start ~ end", each part being the localised month and day
            // followed by HH:mm.
            LabelPeriod.text = string.Format("{0} ~ {1}", startDateStr, endDateStr);
            // The state is re-read from User.Instance on each pass, so the screen closes within
            // about five seconds of the event leaving Teaser.
            while (User.Instance.HarvestInfo.State == EventState.Teaser)
            {
                DateTime now = Timer.LocalNow();
                LabelTimeNow.text = string.Format("{0} : {1} {2}", L.Get("Label.Time.Now", true), L.Format("Time.MonthDay", new object[] {now.Month,now.Day}), now.ToString("HH:mm"));
                yield return new WaitForSeconds(5);
            }
            Close();
        }
    }
}
