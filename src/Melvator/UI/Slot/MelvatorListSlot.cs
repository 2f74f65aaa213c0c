/*
 * Fills one row of the creature list and handles its buttons. SetSlot reads the creature and its
 * facility record under the same object id and looks up static data for the current and next
 * level. It then sets level, name, skill icon, experience, energy, effect points and which action
 * buttons show. SetSlotEmpty instead shows the purchase-capacity row. A per-slot coroutine counts
 * down the creature's reward time each second. Store, install and info hand control to the farm or
 * another popup and return through callbacks that refresh this row and the parent list's counts.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using System.Collections;
using UnityEngine;


namespace Melvator.UI.Slot
{
    /// <summary>
    /// Melvator Slot UI
    /// </summary>
    public class MelvatorListSlot : ScrollListItem
    {
        // ----------------------------------
        // public Prefab Field
        // ----------------------------------
        public GameObject Container = null;

        //  Level
        public UILabel LabelLevel = null;

        //  Name
        public UILabel LabelName = null;

        //  Skill Type
        public Transform IconSkill = null;

        //  Skill Level
        public UILabel LabelSkill = null;

        public GameObject BgNormal = null;
        public GameObject BgStored = null;

        //  Melvator Icon
        public UISprite IconMelvator = null;

        //  Find Melvator button
        public GameObject BtnFindMelvator = null;

        //  Exp
        public UIProgressBar ProgressExp = null;
        public UILabel LabelExp = null;

        //  Energy
        public UIProgressBar ProgressEnergy = null;
        public UILabel LabelEnergy = null;

        //  Effect
        public UILabel LabelDP1 = null;

        //  Action remaining time
        public UILabel LabelAction = null;

        public UILabel LabelActionIdle = null;

        public GameObject BtnInstall = null;

        public GameObject BtnStore = null;
        
        public GameObject LabelCannotStore = null;

        public GameObject ContainerEmpty = null;

        public UILabel LabelMelvatorMax = null;
        public UILabel LabelMelvatorCount = null;

        // Notice exclamation mark
        public GameObject ExclamationMarkObj = null;

        // ----------------------------------
        // private Field
        // ----------------------------------
        private MelvatorListUI ui = null;
        private string objectId = null;

        // ----------------------------------
        // public Logic
        // ----------------------------------
        public void SetSlot(MelvatorListUI ui, string objectId) {
            // Indexes the creature map directly, so objectId must be present; when the static data
            // or the facility record is missing, the row is left unchanged.
            MelvatorModel melvator = User.Instance.Qltons[objectId];
            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);

            if (data == null || !User.Instance.Facility.ContainsKey(objectId))
            {
                return;
            }

            this.ui = ui;
            this.objectId = objectId;

            FacilityModel facility = User.Instance.Facility[objectId];

            Container.SetActive(true);
            ContainerEmpty.SetActive(false);

            LabelLevel.text = melvator.Level.ToString();
            LabelName.text = melvator.Name;

            for (int i = 0, n = IconSkill.childCount; i < n; i++)
            {
                GameObject go = IconSkill.GetChild(i).gameObject;
                go.SetActive(go.name == data.Type.ToString());
            }
            
            LabelSkill.text = melvator.Level.ToString();

            UIHelper.SetFacilityIcon(IconMelvator, melvator.DataId, 0.666f);
            
            // A creature counts as stored only in the Default state with its facility stored; the
            // find button needs an unstored creature in the Idle state.
            bool isStored = melvator.State == MelvatorState.Default && facility.IsStored;
            BtnFindMelvator.SetActive(!isStored && melvator.State == MelvatorState.Idle);
            if (BgNormal != null)
            {
                BgNormal.SetActive(!isStored);
            }
            if (BgStored != null)
            {
                BgStored.SetActive(isStored);
            }

            QltonsData nextData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level + 1);
            // Experience fills toward the current level's Exp value; e.g. 30 of 120 gives 0.25 and
            // "30/120". At the top level no next entry exists, so the bar is full and reads "MAX".
            ProgressExp.value = nextData != null ? (float)melvator.Exp / (float)data.Exp : 1.0f;
            LabelExp.text = nextData != null ? string.Format("{0}/{1}", melvator.Exp, data.Exp) : "MAX";
            // Energy is shown against the level's cap; e.g. 40 of 80 gives 0.5 and "40/80".
            ProgressEnergy.value = (float)melvator.Energy / (float)data.Energy;
            LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, data.Energy);

            FacilityData facData;
            if (ConstData.Instance.Facility.TryGetValue(melvator.DataId, out facData))
            {
                // Shows the facility's green point value without its sign, so -5 shows as 5; if
                // the id is not in the facility table, the label keeps its previous text.
                int dp = Mathf.Abs(facData.GreenPoint);
                LabelDP1.text = dp.ToString();
            }

            if (ExclamationMarkObj != null)
            {
                // The mark shows when experience exactly equals the current level's Exp while a
                // next level exists, i.e. a full bar below the top level.
                ExclamationMarkObj.SetActive(nextData != null && melvator.Exp == data.Exp);
            }

            // Starts the countdown for the objectId set above; it ends on its own once the time
            // reaches zero.
            StartCoroutine(ActionRemainsTime());

            // Store is offered only to an unstored, idle creature; an unstored creature in any
            // other state shows the cannot-store label instead, and install shows only when the
            // facility is stored.
            BtnStore.SetActive(!facility.IsStored && melvator.State == MelvatorState.Idle);
            LabelCannotStore.SetActive(!facility.IsStored && melvator.State != MelvatorState.Idle);
            BtnInstall.SetActive(facility.IsStored);
        }

        /// <summary>
        /// Polls the manager's remaining reward time for this creature once a second. A missing
        /// entry reads as -1 and is treated like a finished timer: the idle label shows, the loop
        /// ends and the notice mark turns on. With no manager or no time map, it stops without
        /// touching the labels.
        /// </summary>
        private IEnumerator ActionRemainsTime()
        {
            var manager = Farm.Farm.Instance.MelvatorManager;
            if (manager == null || manager.RewardRemainTimes == null)
            {
                yield break;
            }

            while(true)
            {
                int remains = -1;
                if (manager.RewardRemainTimes.ContainsKey(this.objectId))
                {
                    remains = manager.RewardRemainTimes[this.objectId];
                }

                if (remains <= 0)
                {
                    LabelAction.gameObject.SetActive(false);
                    LabelActionIdle.gameObject.SetActive(true);
                    break;
                }
                else
                {
                    LabelAction.gameObject.SetActive(true);
                    LabelActionIdle.gameObject.SetActive(false);
                    LabelAction.text = Util.Timer.ToString(remains);

                    yield return new WaitForSeconds(1.0f);
                }
            }

            if (ExclamationMarkObj != null)
            {
                ExclamationMarkObj.SetActive(true);
            }
        }

        public void SetSlotEmpty(MelvatorListUI ui) {
            this.ui = ui;
            Container.SetActive(false);
            ContainerEmpty.SetActive(true);

            // Capacity comes from the MelvatorMaxBuyCount setting, or 10 if unset; with 3 creatures
            // owned and the default, the count reads "3/10".
            int maxSizeOfMelvatorHome = Melvator.Data.SettingData.GetSettingValueAsInteger("MelvatorMaxBuyCount", 10);
            LabelMelvatorMax.text = L.Format("Melvator.MaxBuyCount", maxSizeOfMelvatorHome);
            int curMelvatorHomeSize = User.Instance.Qltons != null ? User.Instance.Qltons.Count : 0;
            LabelMelvatorCount.text = string.Format("{0}/{1}", curMelvatorHomeSize, maxSizeOfMelvatorHome);
        }

        public void OnShowSkill()
        {
            string dataId = User.Instance.Qltons[objectId].DataId;

            MelvatorSkillInfoUI ui = UIManager.Instance.Open<MelvatorSkillInfoUI>();
            if (ui != null)
            {
                ui.Init( objectId, dataId );
            }
        }

        /// <summary>
        /// Does nothing when the creature is not placed on the terrain; otherwise it closes the
        /// list, moves the camera to the creature over 1 second and opens its action UI.
        /// </summary>
        public void OnFindMelvator()
        {
            Facility facility;
            if (!Farm.Farm.Instance.Terrain.Facilities.TryGetValue(objectId, out facility)) {
                return;
            }

            ui.Close();
            MainCamera.Instance.MoveTo(facility.transform.position, 1.0f);
            MelvatorUI.Instance.Show(objectId);
        }

        public void OnShowInfo()
        {
            MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
            if (ui != null)
            {
                ui.Show(objectId);
                // Registers UpdateSlot so the row is rebuilt from current data when the info
                // screen fires its callback.
                ui.SetCallback(new EventDelegate(UpdateSlot));
            }
        }

        private void UpdateSlot()
        {
            SetSlot(ui, objectId);
        }

        public void OnStore()
        {
            if (!Farm.Farm.Instance.Terrain.Facilities.ContainsKey(objectId))
            {
                return;
            }

            Facility facility = Farm.Farm.Instance.Terrain.Facilities[objectId];
            // The store action starts on the farm object, and this row refreshes only when that
            // object's callback fires.
            facility.Store();
            facility.SetCallback(new EventDelegate(OnStoreOrLandCallback));
        }

        public void OnInstall()
        {
            // Without the creature home facility nothing can be installed, so the alert offers to
            // open the creature shop instead.
            if (!User.Instance.IsFacilityExist(Define.MelvatorFactoryId))
            {
                AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                if (alertUI != null)
                {
                    alertUI.Show(L.Get("Msg.Buy.MelvatorHome"), new EventDelegate(() => { FarmUI.Instance.bottom.ShowShop(ShopType.Melvator); }));
                }
                return;
            }

            if (!User.Instance.Qltons.ContainsKey(objectId))
            {
                return;
            }

            string melvatorHomeFacilityObjectId = User.Instance.GetFacilityObjectId(Define.MelvatorFactoryId);

            if ( !User.Instance.Facility.ContainsKey(objectId) || !Farm.Farm.Instance.Terrain.Facilities.ContainsKey(melvatorHomeFacilityObjectId))
            {
                AlertUI alertUi = UIManager.Instance.Open<AlertUI>();
                if(alertUi != null)
                {
                    alertUi.Show(L.Get("ResultType.NotExistsModel"));
                }
                return;
            }

            FacilityModel model = User.Instance.Facility[objectId];
            // Creates the farm object for the stored creature from its facility record; it must
            // carry ShopMelvator to be installed into the home facility.
            Facility facility = Farm.Farm.Instance.CreateFacility(objectId, model);

            ShopMelvator shopMelvator = facility.GetComponent<ShopMelvator>();
            if (shopMelvator == null)
            {
                AlertUI alertUI = UIManager.Instance.Open<AlertUI>();
                if (alertUI != null)
                {
                    alertUI.Show(L.Get("ResultType.Invalid"));
                }
                return;
            }

            shopMelvator.Install(melvatorHomeFacilityObjectId, new EventDelegate(OnStoreOrLandCallback));
        }

        /// <summary>
        /// Refreshes only this row's stored state, backgrounds and store/install buttons, then
        /// calls the parent list's ShowMelvatorRemainCount and ShowDP.
        /// </summary>
        private void OnStoreOrLandCallback()
        {
            MelvatorModel melvator = User.Instance.Qltons[objectId];
            FacilityModel facility = User.Instance.Facility[objectId];

            bool isStored = melvator.State == MelvatorState.Default && facility.IsStored;
            BtnFindMelvator.SetActive(!isStored && melvator.State == MelvatorState.Idle);
            if (BgNormal != null)
            {
                BgNormal.SetActive(!isStored);
            }
            if (BgStored != null)
            {
                BgStored.SetActive(isStored);
            }
            BtnStore.SetActive(!facility.IsStored && melvator.State == MelvatorState.Idle);
            LabelCannotStore.SetActive(!facility.IsStored && melvator.State != MelvatorState.Idle);
            BtnInstall.SetActive(facility.IsStored);

            ui.ShowMelvatorRemainCount();
            ui.ShowDP();
        }

        /// <summary>
        /// Opens the creature tab of the farm shop, then closes the list.
        /// </summary>
        public void OnShowShopMelvator()
        {
            FarmUI.Instance.bottom.ShowShop(ShopType.Melvator);
            ui.Close();
        }
    }
}
