/*
 * Switches the game language. If the requested locale is already current, the panel just closes.
 * Otherwise it downloads the locale's font while filling the progress bar, loads it, stores the
 * locale and rebuilds the main UI roots. The panel closes itself only at the end, once the quest
 * list reports it has loaded.
 */
using System.Collections;
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UnityUtils;
using UnityEngine;
 
namespace Melvator.UI.Large
{
	public class LanguageLoadUI : UIBase
	{
		public UIProgressBar ProgressBar;

		private void OnClose()
		{
			UIManager.Instance.Close(this);
		}

		public void Init(string locale)
		{
			StartCoroutine(LoadFont(locale));
		}

		private IEnumerator LoadFont(string locale)
		{
			if (GameSettings.Locale == locale)
			{
				OnClose();
				yield break;
			}
			
			yield return Assets.DownloadFont(locale, value =>
			{
				ProgressBar.value = value;
			});
			yield return UIHelper.LoadFont(locale);
			
			GameSettings.Locale = locale;
			UIManager.Instance.Preload();
			Destroy(FarmUI.Instance.gameObject);
			Destroy(FloatingUI.FloatingUI.Instance.gameObject);
			Destroy(MelvatorUI.Instance.gameObject);
			// Destroy takes effect at the end of the frame, so one frame passes before FarmUI is
			// set up again.
			yield return null;
			FarmUI.Instance.Init();
			
			if (FarmUI.Instance.userState != null)
			{
				FarmUI.Instance.userState.SettingUserStateUIPos();
			}
			
			FarmUI.Instance.InitRecommend();
			FarmUI.Instance.InitCashShopEvent();
			FarmUI.Instance.InitCashDiscount();

			while (!FarmUI.Instance.questList.IsLoaded)
			{
				yield return null;
			}
			
			FarmUI.Instance.questList.Init();
			FloatingUI.FloatingUI.Instance.HideAll();

			Farm.User.Instance.CheckNpcInfo();
			OnClose();
		}
	}
}
