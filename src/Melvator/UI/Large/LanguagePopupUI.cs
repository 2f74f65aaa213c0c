/*
 * Language picker that shows only the flag objects whose names appear in SystemOption.LocaleList.
 * Tapping one sets GameSettings.Locale and closes the popup a frame later. Closing runs the
 * callback given to Init and destroys the GameObject directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
	public class LanguagePopupUI : UIBase
	{
		public UIGrid   Grid;
		public List<GameObject> Flags;

		List<string> locales;
		EventDelegate callback;

		public void OnClose()
		{
			if ( callback != null ) {
				callback.Execute();
			}
			Destroy(gameObject);
		}

		public void Init(EventDelegate callback)
		{
			this.callback = callback;
			locales = new List<string>();
			StartCoroutine(InitCoroutine());
		}

		IEnumerator InitCoroutine()
		{
			if ( Flags == null || Flags.Count <= 0
			  || Grid == null || string.IsNullOrEmpty(SystemOption.LocaleList) ) {
				OnClose();
				yield break;
			}

			// Entries are trimmed, so a list such as "a, b" matches flags named a and b.
			string[] list = SystemOption.LocaleList.Split(',');
			if ( list == null || list.Length <= 0 ) {
				OnClose();
				yield break;
			}
			for ( int i = 0 ; i < list.Length ; ++i ) {
				locales.Add(list[i].Trim());
			}

			for ( int i = 0 ; i < Flags.Count ; ++i ) {
				if ( Flags[i] == null || string.IsNullOrEmpty(Flags[i].name) ) {
					continue;
				}

				string name = Flags[i].name.Trim();
				Flags[i].SetActive(locales.Contains(name));
			}

			// Waits a frame so the grid repositions after the flag visibility changes.
			yield return null;
			Grid.Reposition();
			yield return null;
		}

		public void OnSelect(GameObject obj)
		{
			if ( obj == null || string.IsNullOrEmpty(obj.name) ) {
				return;
			}

			string name = obj.name.Trim();
			if ( !locales.Contains(name) ) {
				return;
			}

			GameSettings.Locale = name;

			StartCoroutine(OnCloseCoroutine());
		}

		IEnumerator OnCloseCoroutine()
		{
			yield return null;

			OnClose();
		}
	}
}
