/*
 * A language picker. Start reads the comma-separated locale list, shows only the flag objects
 * whose names appear in it, marks the current locale with its Check sprite and lays out the grid
 * again. OnSelect accepts a flag whose name is in that list, closes every panel and opens
 * LanguageLoadUI with that locale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Melvator.UI.Large
{
	public class OptionLanguageUI : UIBase
	{
        public UIGrid Grid;
        public List<GameObject> Flags;

        private List<string> locales;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            // The panel closes itself when the flags, the grid or the locale list are missing.
            if (Flags == null || Flags.Count <= 0 || Grid == null || string.IsNullOrEmpty(SystemOption.LocaleList))
            {
                OnClose();
                yield break;
            }

            string[] list = SystemOption.LocaleList.Split(',');
            if (list == null || list.Length <= 0)
            {
                OnClose();
                yield break;
            }

            locales = new List<string>();

            for (int i=0; i<list.Length; i++)
            {
                // Entries are trimmed, so "en, ko" gives en and ko.
                locales.Add(list[i].Trim());
            }

            string currentLocale = Melvator.UnityUtils.GameSettings.Locale;

            for (int i=0; i<Flags.Count; i++)
            {
                if (Flags[i] == null || string.IsNullOrEmpty(Flags[i].name))
                {
                    continue;
                }
                // Each flag is matched by its trimmed object name, so a flag object must be named
                // exactly like its locale.
                string name = Flags[i].name.Trim();

                bool active = locales.Contains(name);

                if (active)
                {
                    UISprite[] arrayChild = Flags[i].GetComponentsInChildren<UISprite>();
                    if (arrayChild == null)
                    {
                        continue;
                    }

                    for (int j=0; j<arrayChild.Length; j++)
                    {
                        // Only child sprites named Check are changed. Each one is shown for the
                        // current locale and hidden for every other locale.
                        if (arrayChild[j].name == "Check")
                        {
                            arrayChild[j].gameObject.SetActive(name == currentLocale);
                        }
                    }
                }

                Flags[i].gameObject.SetActive(active);
            }

            yield return null;

            // The grid is repositioned one frame after the flag visibility has changed.
            Grid.Reposition();

            yield return null;
        }

        public void OnSelect(GameObject obj)
        {
            if (obj == null || string.IsNullOrEmpty(obj.name))
            {
                return;
            }
            string name = obj.name.Trim();

            // This checks the locales list built in Start, and names not in that list are ignored.
            if (!locales.Contains(name))
            {
                return;
            }

            // Every panel, this one included, closes before the load panel opens.
            UIManager.Instance.CloseAll();
            LanguageLoadUI language = UIManager.Instance.Open<LanguageLoadUI>();
            if (language != null)
            {
                language.Init(name);
            }

        }
	}
}
