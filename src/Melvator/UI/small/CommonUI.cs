/*
 * Shows a reusable popup with a title, a body text and up to two buttons laid out by a UIGrid.
 * Static Show overloads open the popup through UIManager and pass to Init, or to InitOnlyPositive,
 * which choose which buttons appear and bind their callbacks. Every visible button closes the
 * popup after the caller's delegate runs. Close is guarded so it runs only once. It clears the
 * buttons' handlers, fades and scales the panel for 0.2 seconds, then hands the popup back to
 * UIManager.
 */
using UnityEngine;
using System.Collections;
using Melvator.Network;

namespace Melvator.UI.small
{
	public class CommonUI : UIBase
	{
		public UILabel labelTitle;
		public UILabel labelText;
		public UIGrid grid;
		public UIButton btnOK;
		public UIButton btnNO;
		public UILabel labelBtnOk;
		public UILabel labelBtnNo;
        public GameObject TitleBg;
        public GameObject NoTitleBg;

		public static CommonUI Show(string title, string text)
		{
			return Show(title, text, null, null, false);
		}

		public static CommonUI ShowOnlyNegative(string title, string text)
		{
			return Show(title, text, null, null, true);
		}

		public static CommonUI Show(string title, string text, EventDelegate ok)
		{
			return Show(title, text, ok, null, false);
		}

		public static CommonUI ShowOnlyPositive(string title, string text, EventDelegate ok)
		{
			CommonUI tr = UIManager.Instance.Open<CommonUI>();
			if(tr != null) {
				tr.InitOnlyPositive(title, text, ok);
			}
			return tr;
		}

		/// <summary>
		/// The other Show overloads and ShowOnlyNegative call this one. It returns null if
		/// UIManager did not open a popup.
		/// </summary>
		public static CommonUI Show(string title, string text, EventDelegate ok, EventDelegate no, bool onlyNegative)
		{
			CommonUI tr = UIManager.Instance.Open<CommonUI>();
			if(tr != null) {
				tr.Init(title, text, ok, no, onlyNegative);
			}
			return tr;
		}

		protected void Init(string title, string text, EventDelegate ok, EventDelegate no, bool onlyNegative)
		{
			labelTitle.text = title;
			labelText.text = text;
			labelBtnOk.text = L.Get("Btn.Ok");
			labelBtnNo.text = L.Get("Btn.Cancel");

            bool isTitleEmpty = string.IsNullOrEmpty(title);
            if (TitleBg != null) TitleBg.SetActive(!isTitleEmpty);
            if (NoTitleBg != null) NoTitleBg.SetActive(isTitleEmpty);

			// With no ok delegate, only one button shows: OK normally, or Cancel when onlyNegative
			// is true. With an ok delegate, both buttons show, whatever onlyNegative says.
			if(ok == null) {
				btnOK.gameObject.SetActive(!onlyNegative);
				btnNO.gameObject.SetActive(onlyNegative);
			} else {
				btnOK.gameObject.SetActive(true);
				btnNO.gameObject.SetActive(true);
			}

			if(btnOK.gameObject.activeSelf) {
				btnOK.onClick.Clear();
				if(ok != null) {
					btnOK.onClick.Add(ok);
				}
				// Close is added after the caller's delegate, so the delegate runs before the
				// popup starts closing.
				btnOK.onClick.Add(new EventDelegate(Close));
			}

			if(btnNO.gameObject.activeSelf) {
				btnNO.onClick.Clear();
				if(no != null) {
					btnNO.onClick.Add(no);
				}
				btnNO.onClick.Add(new EventDelegate(Close));
			}
			// Repositions the grid so the visible buttons are laid out again after some were
			// hidden.
			grid.Reposition();
		}
		
		/// <summary>
		/// Sets neither the button labels nor the grid layout, so they keep their values from the
		/// prefab or from an earlier use.
		/// </summary>
		protected void InitOnlyPositive(string title, string text, EventDelegate ok) {
			labelTitle.text = title;
			labelText.text = text;
			btnOK.gameObject.SetActive(true);
			btnNO.gameObject.SetActive(false);
            
            bool isTitleEmpty = string.IsNullOrEmpty(title);
            if (TitleBg != null) TitleBg.SetActive(!isTitleEmpty);
            if (NoTitleBg != null) NoTitleBg.SetActive(isTitleEmpty);

			btnOK.onClick.Clear();
			if(ok != null) {
				btnOK.onClick.Add(ok);
			}
			btnOK.onClick.Add(new EventDelegate(Close));
		}

		/// <summary>
		/// Call this after Show, because Init writes the default OK and Cancel labels. Null or
		/// empty arguments keep the current label.
		/// </summary>
		public void SetText(string ok, string no)
		{
			if(!string.IsNullOrEmpty(ok)) {
				labelBtnOk.text = ok;
			}
			if(!string.IsNullOrEmpty(no)) {
				labelBtnNo.text = no;
			}
		}

		public override void OnBackBtn()
		{
			Close();
		}

		/// <summary>
		/// Stops a second click or back press from starting another fade while the first is
		/// running.
		/// </summary>
		bool isClosed = false;
		public void Close()
		{
			if(isClosed) {
				return;
			}
			isClosed = true;

			// Clears the buttons' handlers so callbacks cannot fire again during the fade.
			btnOK.onClick.Clear();
			btnNO.onClick.Clear();

			StartCoroutine(OnCloseCoroutine());
		}

		IEnumerator OnCloseCoroutine()
		{
			GetComponent<TweenScale>().PlayForward();
			Holoville.HOTween.HOTween.To(gameObject.GetComponent<UIPanel>(), 0.2f, "alpha", 0f);
			yield return new WaitForSeconds(0.2f);
			// Resets the network error-popup flag before the popup is handed back to UIManager.
			NetworkBehaviour.Instance.IsShowErrorPopup = false;
			UIManager.Instance.Close(this);
		}
	}
}
