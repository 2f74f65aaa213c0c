/*
 * A hint window shown when no creature can go on an adventure. Start dims the creature-home icon
 * and swaps the move button for a label once the home exists, and it dims the box icon when every
 * adventure quest is done. Closing always goes through the callback stored by Show.
 */
using UnityEngine;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using System.Linq;

namespace Melvator.UI.Medium
{
    using Farm;
    using UnityUtils;

    public class MelvatorNoAdvUI : UIBase
    {
        public UISprite IconMelvatorHome;
        public UISprite IconBox;
        public GameObject BtnMove;
        public GameObject LabelHasMelvatorHome;

        public delegate void CloseUIDelegateCallback(UIBase obj);
        CloseUIDelegateCallback closeUICallback;


        /// <summary>
        /// The back button closes the same way as the close button.
        /// </summary>
        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (closeUICallback != null)
                closeUICallback(this);
        }

        void Start()
        {
            // While visiting another farm, the window closes at once. This only works if Show
            // already stored the close callback, because OnClose does nothing when the callback is
            // null.
            if (User.Instance.IsVisiting)
            {
                OnClose();
                return;
            }

            FacilityModel model;
            bool hasMelvatorHome = (User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out model) && model.Level >= 1);
            // An icon at half alpha marks a goal that is already met. Here that means the home
            // exists at level 1 or higher.
            IconMelvatorHome.alpha = hasMelvatorHome ? 0.5f : 1f;
            BtnMove.SetActive(!hasMelvatorHome);
            LabelHasMelvatorHome.SetActive(hasMelvatorHome);

            IconBox.alpha = User.Instance.AdvQuest.IsCompletedAll() ? 0.5f : 1f;
        }

        public void OnShowMelvatorHouse()
        {
            // Pans to the factory facility after closing all UI, and does nothing if the facility
            // is not on the terrain.
            var facility = Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
            if (facility == null)
                return;

            UIManager.Instance.CloseAll();
            MainCamera.Instance.MoveTo(facility.transform.position);
        }

        public void Show(CloseUIDelegateCallback closeUICallback)
        {
            this.closeUICallback = closeUICallback;
        }
    }
}
