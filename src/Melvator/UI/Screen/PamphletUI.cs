/*
 * Shows the player's advertisements two per page in a flippable book, and refreshes them when a
 * timer runs out or when the player pays cash. Start wires the page callbacks, then either
 * requests a new list from the server or builds the book from the cached list. Every successful
 * load goes through UpdateBook, which restarts the countdown coroutine, and a countdown that
 * reaches zero starts another refresh. The current page is kept in a shared static holder so that
 * reopening returns to it, but every refresh resets it to the first page.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Melvator.Util;
using Melvator.Tutorial;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Action;
using Melvator.GameAction.Login;
using Melvator.GameAction.Event;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UI.Slot;

namespace Melvator.UI.Screen
{
	public class PamphletUI : UIBase
	{
		/// <summary>
		/// Passed to the cash shop when an instant refresh fails for lack of cash.
		/// </summary>
		private static readonly string AdvertisementInstantRefreshTag = "advertisement_instant_refresh";

		public UIBook book;

		public UIButton CloseBtn;

		public GameObject PrevBtn;
		public GameObject NextBtn;

		public UILabel RefreshCostLabel;
		public UILabel LabelTimer;

		private int _pamphletRefreshTime = 0;

		private int _pamphletRefreshCost = 0;

		/// <summary>
		/// Read lazily from settings with a default of 300. Zero counts as not loaded, so a
		/// configured 0 is read again on every access.
		/// </summary>
		private int pamphletRefreshTime
		{
			get
			{
				if (_pamphletRefreshTime == 0)
					_pamphletRefreshTime = SettingData.GetSettingValueAsInteger("PamphletRefreshTime", 300);
				return _pamphletRefreshTime;
			}
		}

		private int pamphletRefreshCost
		{
			get
			{
				if (_pamphletRefreshCost == 0)
					_pamphletRefreshCost = SettingData.GetSettingValueAsInteger("PamphletRefreshCost", 2);
				return _pamphletRefreshCost;
			}
		}

		/// <summary>
		/// Example: with a refresh time of 300, an update at 1000 and now at 1120, the result is
		/// 180. At 1400 the difference would be negative, so it is clamped to 0.
		/// </summary>
		private long remainTime
		{
			get
			{
				return Math.Max(pamphletRefreshTime - (Timer.GetTimestamp() - User.Instance.AdvertisementUpdatedTime), 0);
			}
		}

		/// <summary>
		/// Stored on StaticObjects so that the page outlives this UI instance.
		/// </summary>
		private int lastPamphletPage
		{
			get { return StaticObjects.Instance.LastPamphletPage; }
			set { StaticObjects.Instance.LastPamphletPage = value; }
		}

		public override void OnBackBtn()
		{
			Close();
		}

		public void Close()
		{
			// Coroutines are stopped before the page is saved; a negative current page is saved as
			// 0.
			StopAllCoroutines();

			if (book != null)
				lastPamphletPage = Math.Max(0, book.currentPage);

			UIManager.Instance.Close(this);
		}

		IEnumerator Start()
		{
			if (RefreshCostLabel != null)
				RefreshCostLabel.text = pamphletRefreshCost.ToString();

			SoundManager.Instance.PlaySound("se085_newspaper_open.ogg", SoundType.E_EFFECT_TYPE);

			book.SetOnPageChanged(OnPageChanged);
			book.Init("Pamphlet", 0, new UIBook.UIBookPageDelegate(InitPage));

			// On the player's own farm, when the ads tutorial check returns true, nothing is
			// loaded here.
			if (User.Instance.IsVisiting == false && Tutorial.Tutorial.Instance.CheckRoadsideShopAdsTutorial())
				yield break;

			int minimumAdvertiseCount = Define.DefaultAdvertiseCount / 2;

			// A refresh is needed when no list exists, when the list has fewer than half the
			// default count, or when the timer has expired; otherwise the cached list is shown.
			if (User.Instance.Advertisements == null || User.Instance.Advertisements.Count < minimumAdvertiseCount ||
				remainTime <= 0)
				yield return StartCoroutine(Refresh());
			else if (User.Instance.Advertisements != null)
				UpdateBook();
			yield break;
		}

		/// <summary>
		/// Each page holds two ads. Page index 1 maps to ads 2 and 3. slotCounter advances only for
		/// filled slots, and slots past the end of the list are hidden.
		/// </summary>
		private void InitPage(UIBookPage item, int index)
		{
			int slotCounter = 0;
			for (int i = 0, numberOfChildren = item.transform.childCount; i < numberOfChildren; i++)
			{
				Transform child = item.transform.GetChild(i);
				PamphletSlot slot = child.GetComponent<PamphletSlot>();
				if (slot == null) continue;
				int itemIndex = index * 2 + slotCounter;

				slot.gameObject.SetActive(itemIndex < User.Instance.Advertisements.Count);

				if (itemIndex < User.Instance.Advertisements.Count)
				{
					slot.Init(itemIndex, User.Instance.Advertisements[itemIndex]);
					slotCounter++;
				}
			}
		}

		public void OnRefreshClick()
		{
			PamphletRefreshUI ui = UIManager.Instance.Open<PamphletRefreshUI>();
			if (ui != null)
				ui.SetPamphletUI(this);
        }

		/// <summary>
		/// Disables the close button and resets the saved page to 0 before sending the request.
		/// With isInstantRefresh true, the request is a paid refresh.
		/// </summary>
		private IEnumerator Refresh(bool isInstantRefresh = false)
		{
			if (null != CloseBtn)
				CloseBtn.enabled = false;
			lastPamphletPage = 0;

			UIManager.Instance.ShowIndicator();

			RefreshAdvertisement action = new RefreshAdvertisement(User.Instance.Context, isInstantRefresh);
			ActionHelper<ResponseRefreshAdvertisement> helper = new ActionHelper<ResponseRefreshAdvertisement>(action);
			yield return helper.StartCoroutine(delegate(ResponseRefreshAdvertisement response)
			{
				UIManager.Instance.HideIndicator();

				User.Instance.Advertisements = response.advertisements;
				User.Instance.AdvertisementUpdatedTime = Timer.GetTimestamp();

				UpdateBook();

				// Cash is deducted locally, using the amount the server reports as spent, and only
				// after a successful instant refresh.
				if (isInstantRefresh == true)
				{
					CashHelper.GetHelper().SpendCash(User.Instance.Context, response.SpendCash, CashHelper.CashSpendType.AD_REFRESH);
					User.Instance.EventSpendCurrency(this, "10200000", response.SpendCash);

					// 이벤트 화면이 노출되어 있다면 캐쉬 갱신이 필요하다.
					FarmUI.Instance.userState.Refresh();
				}

				return true;
			}, delegate(ResponseRefreshAdvertisement response)
			{
				// On failure the countdown stops. Lack of cash closes every UI and opens the cash
				// shop; any other failure returns false to ActionHelper.
				StopCoroutine("TimerUpdater");
				UIManager.Instance.HideIndicator();

				if (response.Result == ResultType.NotEnoughCash)
				{
					UIManager.Instance.CloseAll();
					CashShopUI.OpenCashShop(null, AdvertisementInstantRefreshTag);
					return true;
				}

				return false;
			});

			// The close button is re-enabled after either outcome.
			if (null != CloseBtn)
				CloseBtn.enabled = true;
		}

		public void InstantRefresh()
		{
			StartCoroutine(Refresh(true));
		}

		private void UpdateBook()
		{
			ResetTimer();
			// Page count rounds up, so 5 ads make 3 pages.
			book.UpdateData((User.Instance.Advertisements.Count + 1) / 2, lastPamphletPage);
		}

		private void OnPageChanged(int currentLeftPage, int currentRightPage)
		{
			if (PrevBtn != null)
				PrevBtn.SetActive(currentLeftPage > 0);
			if (NextBtn != null)
				NextBtn.SetActive(currentRightPage < book.maxPage - 1);
		}

		public void GoPrevPage()
		{
			// Does nothing when there is no left page, or when the left page is already the last
			// one.
			if (book.CurrentLeftPage < 0 || book.CurrentLeftPage == book.maxPage - 1)
				return;

			GameObject currentPage = book.GetCurrentLeftPage();
			UIBookPage page = currentPage.GetComponent<UIBookPage>();
			page.AutoDrag();
			SoundManager.Instance.PlaySound("se086_newspaper_turnover.ogg", SoundType.E_EFFECT_TYPE);
		}

		public void GoNextPage()
		{
			if (book.CurrentRightPage < 0 || book.CurrentRightPage == book.maxPage - 1)
				return;

			GameObject currentPage = book.GetCurrentRightPage();
			UIBookPage page = currentPage.GetComponent<UIBookPage>();
			page.AutoDrag();
			SoundManager.Instance.PlaySound("se086_newspaper_turnover.ogg", SoundType.E_EFFECT_TYPE);
		}

		private void ResetTimer()
		{
			// Starting and stopping by name makes a restart replace the running timer; the failure
			// path in Refresh also stops it by this name.
			StopCoroutine("TimerUpdater");
			StartCoroutine("TimerUpdater");
		}

		private IEnumerator TimerUpdater()
		{
			if (LabelTimer == null)
				yield break;
			while (true)
			{
				long remainTimeTemp = remainTime;
				if (LabelTimer != null)
					LabelTimer.text = L.Format("Pamphlet.Timer", Timer.ToString(remainTimeTemp));

				// At zero the timer starts a refresh and ends itself. A successful refresh then
				// restarts it through UpdateBook.
				if (remainTimeTemp > 0)
				{
					yield return new WaitForSeconds(1f);
				}
				else
				{
					StartCoroutine(Refresh());
					yield break;
				}
			}
		}

	}
}
