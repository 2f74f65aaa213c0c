/*
 * Shows the current harvest event's group and world rankings in a recycled scroll list once the
 * owning HarvestInfoUI has loaded them. Init supplies that owner, whose GroupRankInfo and
 * WorldRankInfo lists back every row. LoadData requests the load only while the event is in its
 * main state, and ShowData sizes the list when the load completes. A tab click only changes which
 * list the row callback reads and how many rows there are.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Slot;

namespace Melvator.UI.Large
{
    public class HarvestRanking : MonoBehaviour
    {
        public UILabel LabelTeaser;
        public UILabel LabelLoadError;
        public GameObject Container;

        public ScrollList ListUser;

        private HarvestInfoUI infoUI;
        private bool isLoaded = false;
        
        private EventInfo eventInfo;
        private string currentTab;
        
        public void Init(HarvestInfoUI ui)
        {
            infoUI = ui;
        }

        private void Start()
        {
            // Starts with zero rows and registers SetGroupUser to fill them; the container stays
            // hidden until ranking data arrives.
            ListUser.Init(0, SetGroupUser, new Vector3(0, 0, 0));
            Container.SetActive(false);
        }

        public void LoadData()
        {
            eventInfo = User.Instance.HarvestInfo;
            // Defaults to the group tab only on the first load, so a later reload keeps the tab
            // the player chose.
            if (string.IsNullOrEmpty(currentTab))
            {
                currentTab = "TabGroup";
            }
            LabelTeaser.gameObject.SetActive(eventInfo.State == EventState.Teaser);
            if (eventInfo.State == EventState.Main)
            {
                StartCoroutine(infoUI.LoadRank(new EventDelegate(ShowData)));
            }
        }

        private void ShowData()
        {
            // Runs its body once; after the first load the list is not rebuilt here.
            if (infoUI == null || isLoaded)
            {
                return;
            }
            isLoaded = true;
            
            // Visibility depends on the group list alone: an empty or null list shows the load
            // error instead of the container.
            int cnt = infoUI.GroupRankInfo != null ? infoUI.GroupRankInfo.Count : 0;
            if (Container != null)
            {
                Container.SetActive(cnt > 0);
            }
            if (LabelLoadError != null)
            {
                LabelLoadError.gameObject.SetActive(cnt <= 0);
            }
            if (ListUser != null)
            {
                ListUser.UpdateData(cnt);
            }
        }

        public void OnToggleTab(GameObject go)
        {
			if (currentTab.Equals(go.name))
			{
				return;
			}
			
			currentTab = go.name;

			int cnt = currentTab.Equals("TabGroup") ? infoUI.GroupRankInfo.Count : infoUI.WorldRankInfo.Count;
	        ListUser.UpdateData(cnt);
        }

	    /// <summary>
	    /// Fills one row from the active tab's list; an index past the end of that list leaves the
	    /// row as it is.
	    /// </summary>
	    private void SetGroupUser(ScrollListItem item, int index)
		{
            HarvestRankingSlot slot = item as HarvestRankingSlot;
            if (null == slot || string.IsNullOrEmpty(currentTab))
		    {
		        return;
		    }
            if (currentTab.Equals("TabGroup"))
		    {
		        if (index < infoUI.GroupRankInfo.Count)
		        {
    				slot.SetSlot(infoUI.GroupRankInfo[index]);
		        }
            }
	        else
		    {
		        if (index < infoUI.WorldRankInfo.Count)
		        {
					slot.SetSlot(infoUI.WorldRankInfo[index]);
		        }
		    }
		}
    }
}
