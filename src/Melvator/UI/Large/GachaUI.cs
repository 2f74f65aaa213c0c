/*
 * Start collects gachas from ConstData. Permanent ones are always included, and timed ones between
 * their open date and their disappear date. A timed gacha is marked closed from its close date.
 * The list is sorted by display order and laid onto the banners, and spare banners get no data.
 * Banner indexes are indexes into gachaList, which OnShowDetail and OnShowPreview use. The back
 * button closes the preview first, then the detail, then the screen.
 */
using System;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 가챠 화면. 열린 가챠를 표시 순서대로 배너(Slot)에 늘어놓고, 배너를 누르면 상세(Content)에서 뽑는다.
    /// 기간이 끝난 가챠는 닫힌 배너로, 사라질 날이 지난 가챠는 빈 배너로 보인다.
    /// </summary>
    public class GachaUI : UIBase
    {
        public List<GachaSlot> Slot = new List<GachaSlot>();
        public GameObject ListContainer;
        public GachaContentSlot Content;
        public GameObject PreviewImage;

        private readonly List<GachaSlotData> gachaList = new List<GachaSlotData>();

        private void Start()
        {
            FarmUI.Instance.userState.ShowGachaUI();

            DateTime now = Timer.UtcNow();
            foreach (GachaData data in ConstData.Instance.Gacha.Values)
            {
                // A timed gacha is skipped before OpenDate, and from DisappearDate on when that is
                // set. Example: past its close date but before DisappearDate, it is still listed,
                // as a closed banner.
                if (!data.IsPermanent)
                {
                    if (now < DateTime.Parse(data.OpenDate))
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(data.DisappearDate) && now >= DateTime.Parse(data.DisappearDate))
                    {
                        continue;
                    }
                }
                gachaList.Add(new GachaSlotData
                {
                    Data = data,
                    IsClosed = !data.IsPermanent && now >= DateTime.Parse(data.CloseDate),
                    Close = data.CloseDate
                });
            }
            // The list is sorted after filtering, so banner i shows the gacha at position i by
            // DisplayOrder.
            gachaList.Sort((x, y) => x.Data.DisplayOrder.CompareTo(y.Data.DisplayOrder));

            // The deadline mark shows only for an open timed gacha whose close date, after
            // ToLocalTime, falls on today's local date.
            string today = DateTime.Today.ToShortDateString();
            for (int i = 0; i < Slot.Count; ++i)
            {
                if (i < gachaList.Count)
                {
                    GachaSlotData slotData = gachaList[i];
                    bool showDeadLine = !slotData.Data.IsPermanent && !slotData.IsClosed
                        && today.Equals(DateTime.Parse(slotData.Close).ToLocalTime().ToShortDateString());
                    Slot[i].Init(this, slotData.Data, i, slotData.IsClosed, false, showDeadLine);
                }
                else
                {
                    // Spare banners get null data and are flagged closed and empty.
                    Slot[i].Init(this, null, i, true, true, false);
                }
            }

            if (Content != null)
            {
                Content.gameObject.SetActive(false);
            }
            if (PreviewImage != null)
            {
                PreviewImage.SetActive(false);
            }
        }

        public void OnShowDetail(int index)
        {
            // Ignored for an index past the listed gachas or when there is no detail view.
            if (index < 0 || index >= gachaList.Count || Content == null)
            {
                return;
            }
            if (ListContainer != null)
            {
                ListContainer.SetActive(false);
            }
            Content.Init(this, gachaList[index].Data, gachaList[index].IsClosed, index);
        }

        /// <summary>
        /// 가챠의 큰 그림을 보여 준다. 뒤로 가기로 닫는다.
        /// </summary>
        public void OnShowPreview(int index)
        {
            if (index < 0 || index >= gachaList.Count || PreviewImage == null)
            {
                return;
            }
            PreviewImage.SetActive(true);
            Profile.SetImageByMapping(this, PreviewImage, gachaList[index].Data.BigImgFilename);
        }

        public override void OnBackBtn()
        {
            // The back button undoes the view on top first: the preview, then the detail, which
            // returns to the banner list.
            if (PreviewImage != null && PreviewImage.activeSelf)
            {
                PreviewImage.SetActive(false);
                return;
            }
            if (Content != null && Content.gameObject.activeSelf)
            {
                Content.gameObject.SetActive(false);
                if (ListContainer != null)
                {
                    ListContainer.SetActive(true);
                }
                return;
            }
            OnClose();
        }

        public void OnClose()
        {
            // Pairs with ShowGachaUI in Start, so user state is told when the screen closes.
            FarmUI.Instance.userState.HideGachaUI();
            UIManager.Instance.Close(this);
        }
    }
}
