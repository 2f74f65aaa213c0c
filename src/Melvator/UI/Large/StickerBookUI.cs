/*
 * Shows a player's weekly ranking stickers as a two-page book and walks the owner through placing
 * newly won ones. Show must run before Start, because Start leaves the book empty when no user was
 * chosen. Start uses the cached list for the player's own book and otherwise fetches the list from
 * the server. ShowRankResult splits the list into stickers already placed and a queue of new ones.
 * ShowNewSticker hands out the queue one at a time, locking page turns until it is empty, while
 * InitPage fills each page from the placed list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.UI.Slot;
using System.Linq;
using Melvator.Util;
using Melvator.Action;
using Melvator.Response;
using Melvator.Farm;
using Melvator.Struct;

namespace Melvator.UI.Large
{
  public class StickerBookUI : UIBase
  {
    /// <summary>
    /// Slots on one book page; page index times this value gives the first sticker index on that
    /// page.
    /// </summary>
    private const int CountPerPage = 9;

    public UIBook Book;
    public UILabel LabelTitle;
    public UILabel LabelStickerCount;
    public GameObject PageBtnContainer;
    public GameObject NewStickerContainer;
    public GameObject NoStickerContainer;
    public UILabel NewStickerName;
    public UILabel NewStickerDate;
    public UILabel NewStickerRank;
    public GameObject NewStickerBg1;
    public GameObject NewStickerBg2;
    public StickerDrag DragSticker;
    public GameObject BtnClose;
    public GameObject BtnBack;

    /// <summary>
    /// Whose book is shown; stays null when Show finds neither the player, a friend nor a visited
    /// farm, and Start then stops after setting up the empty book.
    /// </summary>
    private UserPartInfo userInfo;

    /// <summary>
    /// Stickers drawn on the pages; InitPage indexes this list only, so queued new stickers never
    /// appear in a slot through it.
    /// </summary>
    private List<SeveralRankResultInfo> receivedList = new List<SeveralRankResultInfo>();
    /// <summary>
    /// Queue of the owner's unreceived stickers; ShowNewSticker removes them from the front.
    /// </summary>
    private List<SeveralRankResultInfo> newList = new List<SeveralRankResultInfo>();

    /// <summary>
    /// Count shown in the label; AddCount raises it as stickers are placed without adding to
    /// receivedList.
    /// </summary>
    private int receivedCount;

    /// <summary>
    /// Follows whichever of the two buttons Show made visible, so the hardware back key matches the
    /// on-screen button.
    /// </summary>
    public override void OnBackBtn()
    {
      if (BtnBack.activeSelf)
        Back();
      else if (BtnClose.activeSelf)
        Close ();
    }

    public void Close()
    {
      // Only for the player's own book: the trophy facility's BasicObj is told to SetInfo again
      // after its sticker set may have changed.
      if (userInfo != null && userInfo.UserId == User.Instance.UserId)
      {
        Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values.Where (x => x.DataId == Define.TrophyId).FirstOrDefault();
        if (facility != null)
        {
          BasicObj basicObj = facility.GetComponent<BasicObj>();
          if (basicObj != null)
            basicObj.SetInfo();
        }
      }
      UIManager.Instance.Close(this, string.Empty);
    }

    public void Back()
    {
      // The ranking screen is opened before this one is closed.
      UIManager.Instance.Open<SeveralRankUI>();
      Close();
    }

    public void Show(string userId, bool showBack = false)
    {
      // Checks run in order, so the player's own id wins over a friend entry and a friend entry
      // wins over the visited-farm fallback.
      if (User.Instance.UserId.Equals(userId))
      {
        // 자기자신
        userInfo = new UserPartInfo(User.Instance, false);
      }
      else if (User.Instance.UserInfo.ContainsKey(userId))
      {
        // Friend
        userInfo = User.Instance.UserInfo[userId];
      }
      else if (User.Instance.IsVisiting)
      {
        // 놀러갔을때
        userInfo = new UserPartInfo(User.Instance.CurrentFarmUser, false);
      }

      BtnBack.SetActive(showBack);
      BtnClose.SetActive(!showBack);
    }

    IEnumerator Start()
    {
      // Book setup and hiding the page buttons and new-sticker panel come before the null check,
      // so an unknown user still gets an empty, closed-down book.
      Book.Init ("StickerBook", 0, InitPage);
      PageBtnContainer.SetActive(false);
      NewStickerContainer.SetActive(false);

      if (userInfo == null)
        yield break;

      LabelTitle.text = L.Format("Title.StickerBook", userInfo.Name);
      LabelStickerCount.text = userInfo.StickerCount.ToString();
      // Waits one frame after filling the header before the list is read or fetched.
      yield return null;

      // fetch user sticker info
      // 캐싱된 팔로워 스티커 리스트가 있으면 그것을 사용
      if (userInfo.UserId == User.Instance.UserId && User.Instance.SeveralRankResultInfoList != null)
      {
        // The cached list is only trusted for the player's own book, since other users' lists are
        // never stored.
        ShowRankResult(User.Instance.SeveralRankResultInfoList);
        yield break;
      }

      UIManager.Instance.ShowIndicator ();

      ActionHelper<ResponseSeveralRankResult> helper = new ActionHelper<ResponseSeveralRankResult>(new GameAction.Event.FetchSeveralRankResultAction (User.Instance.Context, userInfo.UserId)
      { GameObject = this.gameObject }, false, false);

      // The success handler caches the player's own list so that reopening the book skips the
      // request.
      yield return helper.StartCoroutine(
        delegate(ResponseSeveralRankResult response)
        {
          // caching my sticker list
          if (userInfo.UserId == User.Instance.UserId)
            User.Instance.SeveralRankResultInfoList = response.List;

          ShowRankResult(response.List);
          return true;
        },
        delegate(ResponseSeveralRankResult response)
        {
          return false;
        });

      // Runs once the request coroutine has finished, hiding the indicator shown before it.
      UIManager.Instance.HideIndicator();
    }

    private void ShowRankResult(List<SeveralRankResultInfo> infoList)
    {
      // seperate my sticker
      for (int i = 0; i < infoList.Count; i++)
      {
        SeveralRankResultInfo info = infoList[i];

        // A visitor sees every sticker as placed; only the owner's unreceived stickers go to the
        // new-sticker queue.
        if (info.Received || !userInfo.UserId.Equals(User.Instance.UserId))
          receivedList.Add(info);
        else
          newList.Add(info);
      }

      userInfo.StickerCount = receivedList.Count;
      LabelStickerCount.text = receivedList.Count.ToString();
      receivedCount = receivedList.Count;

      // Pages are the sticker count divided by 9 and rounded up, then made even because the book
      // shows pages in pairs, e.g. 10 stickers give 2 pages and 19 give 3, which becomes 4.
      int count = (infoList.Count + CountPerPage - 1) / CountPerPage;
      if (count % 2 == 1)
        ++count;

      if (newList.Count > 0)
        Book.UpdateData(count, count);
      else
        Book.UpdateData(count, 0);
      
      // With stickers queued, the page buttons stay hidden here; ShowNewSticker turns them on once
      // the queue is empty.
      if (newList.Count == 0)
        PageBtnContainer.SetActive(Book.maxPage > 2);

      ShowNewSticker();
      NoStickerContainer.SetActive(infoList.Count == 0);

      if (infoList.Count == 0)
        Book.PageLock = true;
    }

    /// <summary>
    /// Called by the book for each page it draws; a slot past the end of receivedList shows as
    /// blank.
    /// </summary>
    private void InitPage(UIBookPage item, int index)
    {
      StickerBookPage page = item as StickerBookPage;

      for (int i = 0; i < CountPerPage; i++)
      {
        StickerSlot slot = page.StickerList[i];
        slot.gameObject.SetActive(true);

        int idx = i + CountPerPage * index;
        if (receivedList.Count > idx)
        {
          SeveralRankResultInfo info = receivedList[idx];
          slot.SetData(info, false);
        }
        else
        {
          slot.SetBlank();
        }
      }
    }

    /// <summary>
    /// Called once from ShowRankResult and again after each sticker is placed, so the queue drains
    /// one sticker per call.
    /// </summary>
    public void ShowNewSticker()
    {
      if (newList.Count == 0)
      {
        NewStickerContainer.SetActive(false);
        PageBtnContainer.SetActive(Book.maxPage > 2);
        Book.PageLock = false;
      }
      else
      {
        var info = newList[0];

        NewStickerContainer.SetActive(true);
        // Shows the second background as a stacked-card hint while another sticker is still queued
        // behind this one.
        NewStickerBg2.SetActive(newList.Count > 1);
        NewStickerName.text = L.Get(string.Format("Rank.{0}2", info.RankType.ToString()));
        NewStickerDate.text = Timer.WeeklyIdToString(info.WeekId);
        if (null != NewStickerRank)
          NewStickerRank.text = info.Rank.ToString();
        DragSticker.SetData(info);
        // Dequeues before page turns are locked, so the next call moves on to the next sticker.
        newList.RemoveAt(0);

        // Paging stays locked while a sticker is waiting to be placed.
        Book.PageLock = true;
      }
    }

    /// <summary>
    /// Clears the colliders and blank pulses on every slot in the book, then, when state is true,
    /// re-enables only the two visible pages and pulses their empty slots.
    /// </summary>
    public void ShowBlankSlots(bool state)
    {
      StickerSlot[] allSlots = Book.GetComponentsInChildren<StickerSlot>();
      foreach (var slot in allSlots)
      {
        slot.Collider.enabled = false;
        slot.BlankBgTween.enabled = false;
        slot.BlankBg.alpha = 0;
      }

      if (!state)
        return;

      GameObject leftPage = Book.GetCurrentLeftPage();
      StickerSlot[] leftComponents = leftPage.GetComponentsInChildren<StickerSlot>();
      foreach (var slot in leftComponents)
      {
        slot.Collider.enabled = true;

        if (state && slot.IsBlank)
        {
          slot.BlankBgTween.style = UITweener.Style.PingPong;
          slot.BlankBgTween.PlayForward();
        }
      }

      GameObject rightPage = Book.GetCurrentRightPage();
      StickerSlot[] rightComponents = rightPage.GetComponentsInChildren<StickerSlot>();
      foreach (var slot in rightComponents)
      {
        slot.Collider.enabled = true;

        if (state && slot.IsBlank)
        {
          slot.BlankBgTween.style = UITweener.Style.PingPong;
          slot.BlankBgTween.PlayForward();
        }
      }
    }

    /// <summary>
    /// Only the counter label changes; receivedList and userInfo.StickerCount keep their earlier
    /// values.
    /// </summary>
    public void AddCount()
    {
      receivedCount++;
      LabelStickerCount.text = receivedCount.ToString();
    }
  }
}
