/*
 * Help pages about creatures, one page to a tab. SelectTab shows the page of that index and hides
 * the others. When the guide was opened from a creature's info screen, closing it shows that
 * screen again from current data.
 */
using System.Collections.Generic;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.UI.Large
{
    public class MelvatorGuideUI : UIBase
    {
        public List<GameObject> Pages;

        private MelvatorInfoUI parentUI;

        public void Show(MelvatorInfoUI parentUI)
        {
            this.parentUI = parentUI;
        }

        public void SelectTab(int index)
        {
            for (int i = 0; i < Pages.Count; i++)
            {
                Pages[i].SetActive(i == index);
            }
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
            if (parentUI != null)
            {
                parentUI.Refresh();
            }
        }
    }
}
