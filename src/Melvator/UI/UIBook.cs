/*
 * Shows a paged book one two-page spread at a time, using cloned left and right page objects under
 * this object. Init or UpdateData rounds the page count up to even and rebuilds every clone
 * through CreatePages. CreatePages fills each real page with the supplied page function and then
 * jumps to a spread through SetPage. SetPage chooses which clones stay active, animates the turned
 * page and reports the new page indices to the SetOnPageChanged listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI{
	public class UIBook : MonoBehaviour
	{
		public UIBookPage	leftPage;
		public UIBookPage	rightPage;
		/// <summary>
		/// Index of the visible spread, not of a page: spread n shows pages 2n and 2n+1.
		/// </summary>
		public int 			currentPage;
		public int 			maxPage;
		public string		type;

		private UIBookPageDelegate func;
		private AfterSetPageDelegate optFunc;
		private OnPageChanged onPageChanged;
		/// <summary>
		/// True when the requested count was odd, so the padded final page is a blank.
		/// </summary>
		private bool		isOdd;
		private List<GameObject> pages = new List<GameObject>();

		public delegate void UIBookPageDelegate(UIBookPage page, int index);
		public delegate void AfterSetPageDelegate(GameObject go, int index);
		public delegate void OnPageChanged(int currentLeftPage, int currentRightPage);

		public bool PageLock { get; set; }

		/// <summary>
		/// UIBook 초기화
		/// </summary>
		/// <param name="type">타입</param>
		/// <param name="maxPage">최대 페이지</param>
		/// <param name="func">페이지 초기화 함수</param>
		/// <param name="optFunc">페이지 변경 후 처리 함수</param>
		public void Init(string type, int maxPage, UIBookPageDelegate func, AfterSetPageDelegate optFunc = null)
		{
			this.type = type;
			isOdd = maxPage % 2 == 1;
			// An odd count is padded by one: 5 becomes 6 pages, and CreatePages leaves index 5
			// blank.
			this.maxPage = isOdd ? maxPage + 1 : maxPage;
			this.func = func;
			this.optFunc = optFunc;
			PageLock = false;

			// 초기화
			CreatePages();
		}

		public void UpdateData(int maxPage, int targetPage = 0)
		{
			isOdd = maxPage % 2 == 1;
			this.maxPage = isOdd ? maxPage + 1 : maxPage;
			CreatePages(targetPage);
		}

		/// <summary>
		/// 페이지 이동
		/// </summary>
		/// <param name="value">이동시킬 페이지</param>
		public void SetPage(int value)
		{
			// Taken before clamping, so its sign still picks the turning direction when value runs
			// past either end.
			int diff = value - currentPage;

			// With 6 pages the spreads are 0 to 2, and every request is clamped into that range.
			int lastPage = maxPage / 2 - 1;
			currentPage = Mathf.Clamp(value, 0, lastPage);

			int centerLeft = currentPage * 2;
			int prevLeft = centerLeft - 2;
			int centerRight = centerLeft + 1;
			int nextRight = centerRight + 2;
			for (int i=0; i<pages.Count; i++)
			{
				GameObject go = pages[i];
				if (i == centerLeft || i == centerRight)
				{
					// 화면중심
					// 페이지넘김
					if ((i == centerLeft && diff > 0) || (i == centerRight && diff < 0))
					{
						go.transform.localScale = new Vector3(0.4f, 1f, 1f);
						Holoville.HOTween.HOTween.To(go.transform, 0.1f, "localScale", new Vector3(1f, 1f, 1f));
					}

					go.gameObject.SetActive(!(isOdd && i == maxPage - 1));
				}
				else if (i == 0 || i == prevLeft || i == nextRight)
				{
					// 좌측 마지막 페이지, 좌측 이전쪽 페이지, 우측 다음쪽 페이지
					go.transform.localScale = new Vector3(1f, 1f, 1f);
					go.gameObject.SetActive(!(isOdd && i == maxPage - 1));

					if (optFunc != null)
					{
						optFunc(go, i);
					}
				}
				else
				{
					go.gameObject.SetActive(false);
				}
			}

			if (onPageChanged != null)
			{
				onPageChanged(CurrentLeftPage, CurrentRightPage);
			}
		}

		public void PrevPage()
		{
			SetPage(currentPage - 1);
		}

		public void NextPage()
		{
			SetPage(currentPage + 1);
		}

		public int CurrentLeftPage
		{
			get { return currentPage * 2; }
		}

		public int CurrentRightPage
		{
			get { return currentPage * 2 + 1; }
		}
        
		public GameObject GetCurrentLeftPage()
		{
			return pages[CurrentLeftPage];
		}

		public GameObject GetCurrentRightPage()
		{
			return pages[CurrentRightPage];
		}

		/// <summary>
		/// 오브젝트 삭제
		/// </summary>
		public void Clear()
		{
			foreach (var element in pages)
			{
				GameObject.Destroy(element.gameObject);
			}

			pages.Clear();
		}

		/// <summary>
		/// 페이지 생성
		/// </summary>
		private void CreatePages(int targetPage = 0)
		{
			Clear();

			// Left clones get rising depths and right clones falling ones: with 6 pages and base
			// 10, left pages 0, 2, 4 get 10, 12, 14 and right pages 1, 3, 5 get 15, 13, 11.
			int depth = leftPage.GetComponent<UIPanel> ().depth;
			for (int i = 0; i < maxPage; i++)
			{
				GameObject go;
				UIBookPage page;
				UIPanel uiPanel;

				if (i % 2 == 0)
				{
					go = NGUITools.AddChild(this.gameObject, leftPage.gameObject);
					page = go.GetComponent<UIBookPage>();
					page.IsLeft = true;
					uiPanel = go.GetComponent<UIPanel> ();
					uiPanel.depth = depth + i;
				}
				else
				{
					go = NGUITools.AddChild(this.gameObject, rightPage.gameObject);
					page = go.GetComponent<UIBookPage>();
					page.IsLeft = false;
					uiPanel = go.GetComponent<UIPanel> ();
					uiPanel.depth = depth + maxPage - i;
				}

                go.name = i.ToString();
				page.IsLast = i == 0 || i == maxPage - 1;
				page.Index = i;
				pages.Add(go);

				// 홀수 페이지 일경우 빈 페이지
				if (i == maxPage - 1 && isOdd)
				{
					go.SetActive(false);
				}
				else
				{
					go.SetActive(true);
					func(page, i);
				}
			}

			leftPage.gameObject.SetActive(false);
			rightPage.gameObject.SetActive(false);

            SetPage(targetPage);
		}

		public void SetOnPageChanged(OnPageChanged pageChanged)
		{
			onPageChanged = pageChanged;
		}
	}
}
