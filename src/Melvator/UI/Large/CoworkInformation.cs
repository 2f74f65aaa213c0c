/*
 * Fills the current cowork event's information panel. LoadData reads the event and its settings
 * once and loads the main banner image. When the image callback fires, Callback shows the story
 * button if allowed and lays out the tables again over the next frames.
 */
using UnityEngine;
using System.Collections;
using Melvator.Farm;

namespace Melvator.UI.Large
{
    public class CoworkInformation : MonoBehaviour
    {
        public UITable TableMain;
        public GameObject MainImage;
        public GameObject BtnStory;
        public UISprite BgDynamic;
        public UITable TableSub;

        private bool isLoaded;

        private Struct.EventInfo eventInfo;
        private Data.CoworkSettingData eventData;

        public void LoadData()
        {
            if (isLoaded)
                return;

            // The flag is set before loading, so any later call returns at once, even while the
            // image is still loading.
            isLoaded = true;

            eventInfo = User.Instance.EventCoworkInfo;
            eventData = Data.EventConstData.Instance.CoworkSetting[eventInfo.Number];

            Util.Profile.SetImageByMapping(this, MainImage, Util.KeyCombineHelper.GetKeyCoworkBannerMain(eventData.Id), new EventDelegate(Callback));
        }

        private void Callback()
        {
            // The story button is shown only in the Main event state and only when the setting has
            // a story.
            BtnStory.SetActive(eventInfo.State == Struct.EventState.Main && eventData.HasStory());
            
            StartCoroutine(TableReposition());
        }

        private System.Collections.IEnumerator TableReposition()
        {
            yield return null;
            TableSub.Reposition();

            // The background height follows the sub table. Bounds 300.6 tall are truncated to 300,
            // and adding 50 gives 350.
            BgDynamic.height = (int)NGUIMath.CalculateRelativeWidgetBounds(TableSub.transform).size.y + 50;

            yield return null;
            // The main table is repositioned one frame later, after the background height has
            // changed.
            TableMain.Reposition();
        }
    }
}
