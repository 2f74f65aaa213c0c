/*
 * Status panel for one creature: it shows level, experience and energy bars and offers cash
 * purchases that fill either bar. A lazily created singleton lives under the UI root and is shown
 * with a creature id, which every button handler reads. SetExpEnergy recomputes the bars, buttons
 * and prices from the current and next level data, and runs again after each purchase succeeds.
 * Handlers that open another screen save the id and write it back afterwards.
 */
using System.Collections;
using System.Linq;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.ShopMelvator;
using Melvator.Model;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class MelvatorUI : MonoBehaviour
    {
        private static MelvatorUI _instance;
        /// <summary>
        /// Creates the panel from its prefab on first access and keeps it hidden until Show. If
        /// there is no UI root yet, it returns null and tries again on the next access.
        /// </summary>
        public static MelvatorUI Instance
        {
            get
            {
                if (_instance == null)
                {
                    UIRoot obj = StaticObjects.UIRoot;
                    
                    if (null != obj)
                    {
                        GameObject Prefab = Assets.Load<GameObject>("UI/Prefab/UI/MelvatorUI.prefab");
                        
                        GameObject ui = NGUITools.AddChild(obj.gameObject, Prefab);
                        ui.name = "MelvatorUI";

                        _instance = ui.GetComponent<MelvatorUI>();
                        UIHelper.ChangeFont(ui);

                        _instance.gameObject.SetActive(false);
                    }
                }

                return _instance;
            }
        }

        public UIPanel Panel;
        public TweenAlpha Tween;

        public UILabel LabelLevelName;

        public UIProgressBar ProgressExp;
        public UILabel LabelExp;

        public UIProgressBar ProgressEnergy;
        public UILabel LabelEnergy;

        public GameObject BtnFullExp;
        public GameObject BtnFullEnergy;

        public UILabel LabelCashFullExp;
        public UILabel LabelCashFullEnergy;

        public GameObject BtnLevelUp;
        public GameObject LabelFullEnergy;
        public GameObject BtnShowInfo;

        /// <summary>
        /// objectId is the creature being shown; the cash amounts are the prices last computed by
        /// SetExpEnergy and are what the purchase dialogs display.
        /// </summary>
        private bool isActive;
        private string objectId;
        private int cashAmountFullExp;
        private int cashAmountFullEnergy;

        public void Show(string objectId)
        {
            // An id that is not among the user's creatures leaves the panel as it was.
            if (!User.Instance.Qltons.ContainsKey(objectId))
            {
                return;
            }

            this.objectId = objectId;
            MelvatorModel melvator = User.Instance.Qltons[objectId];

            LabelLevelName.text = string.Format("{0} {1}", melvator.Level, melvator.Name);
            SetExpEnergy();

            // Alpha is reset to full in case an earlier fade left it lower.
            Panel.alpha = 1f;
            isActive = true;
            gameObject.SetActive(true);
        }

        private void SetExpEnergy()
        {
            MelvatorModel melvator = User.Instance.Qltons[objectId];
            ConstData data = ConstData.Instance;

            // The current level's row supplies the bar maxima; the next level's row only tells
            // whether the creature is at max level.
            QltonsData qltonsData = data.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            QltonsData nextLevelQltonsData = data.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level + 1);

            if (qltonsData == null)
            {
                return;
            }

            // Below max level the bar is Exp over the level's requirement, e.g. 30 of 100 gives
            // 0.3 and "30/100". At max level the bar is full and reads "MAX".
            ProgressExp.value = nextLevelQltonsData != null ? (float)melvator.Exp / (float)qltonsData.Exp : 1f;
            LabelExp.text = nextLevelQltonsData != null ? string.Format("{0}/{1}", melvator.Exp, qltonsData.Exp) : "MAX";

            ProgressEnergy.value = (float)melvator.Energy/ (float)qltonsData.Energy;
            LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, qltonsData.Energy);

            BtnFullExp.SetActive(nextLevelQltonsData != null && melvator.Exp < qltonsData.Exp);
            BtnFullEnergy.SetActive(melvator.Energy < qltonsData.Energy);
            
            // The level-up button appears once Exp reaches the requirement below max level, and the
            // full-energy label replaces its button once energy is full.
            BtnLevelUp.SetActive(nextLevelQltonsData != null && melvator.Exp >= qltonsData.Exp);
            LabelFullEnergy.SetActive(melvator.Energy >= qltonsData.Energy);

            if (melvator.Exp < qltonsData.Exp)
            {
                int leftExp = qltonsData.Exp - melvator.Exp;
                float a = SettingData.GetSettingValueAsFloat("MelvatorFullExpA", 10.0F);
                float b = SettingData.GetSettingValueAsFloat("MelvatorFullExpB", 20.0F);

                // Price is a*missing + b, with a and b read from settings and defaulting to 10 and
                // 20, e.g. 15 missing Exp costs 10*15+20 = 170. The cast drops any fraction. When
                // nothing is missing the old price is kept, but its button is hidden.
                cashAmountFullExp = (int) (a*leftExp + b);
                LabelCashFullExp.text = cashAmountFullExp.ToString();
            }

            if (melvator.Energy < qltonsData.Energy)
            {
                int leftEnergy = qltonsData.Energy - melvator.Energy;
                float a = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyA", 10.0F);
                float b = SettingData.GetSettingValueAsFloat("MelvatorFullEnergyB", 20.0F);

                cashAmountFullEnergy = (int) (a*leftEnergy + b);
                LabelCashFullEnergy.text = cashAmountFullEnergy.ToString();
            }
        }

        public void Hide()
        {
            if (isActive == false)
            {
                return;
            }

            // Hide clears the id, so handlers that open another screen keep their own copy and
            // write it back.
            objectId = null;

            isActive = false;
            gameObject.SetActive(false);
        }

        public void HideWithTween()
        {
            if (isActive == false)
            {
                return;
            }

            // Plays the alpha tween from its start; the panel stays active and isActive stays true
            // here.
            Tween.ResetToBeginning();
            Tween.PlayForward();
        }

        public void OnShowInfo()
        {
            // The id is copied before Open and written back after it, so later handlers still see
            // this creature if objectId was cleared in between.
            string currObjectId = objectId;
            MelvatorInfoUI ui = UIManager.Instance.Open<MelvatorInfoUI>();
            objectId = currObjectId;
            if (ui != null)
            {
                ui.Show(currObjectId);
            }
        }

        public void OnShowList()
        {
            FacilityModel model;
            // The factory must exist in the user's data, for its level, and be placed in the
            // scene, for its object; otherwise nothing happens.
            if (!User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out model))
            {
                return;
            }

            Facility facility = Farm.Farm.Instance.Terrain.Facilities.Values
                                             .Where(x => x.DataId == Define.MelvatorFactoryId)
                                             .FirstOrDefault();
            if (facility == null)
            {
                return;
            }

            BasicObj basicObj = facility.GetComponent<BasicObj>();
            if (basicObj == null)
            {
                return;
            }
            // The factory is selected as if clicked. At level 1 or more the creature list then
            // focuses on this creature; below that the camera moves to the factory.
            basicObj.OnClickFromOther();

            if (model.Level >= 1)
            {
                string currObjectId = objectId;

                MelvatorListUI melvatorListUI = UIManager.Instance.GetComponentInChildren<MelvatorListUI>();
                objectId = currObjectId;
                if (melvatorListUI != null)
                {
                    melvatorListUI.FocusSlot(currObjectId);
                }
            }
            else
            {
                MainCamera.Instance.MoveTo(basicObj.transform.position, 1f);
            }
        }

        public void OnLevelUp()
        {
            string currObjectId = objectId;
            MelvatorLevelUI ui = UIManager.Instance.Open<MelvatorLevelUI>();
            objectId = currObjectId;
            if (ui != null)
            {
                // Assumes the id is still one of the user's creatures; the indexer throws
                // otherwise.
                ui.Init(User.Instance.Qltons[currObjectId], currObjectId);
            }
        }

        public void OnFullExp()
        {
            string currObjectId = objectId;
            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();

            // The panel is re-shown with the saved id only when the dialog opened, so the purchase
            // callback still has an id to send.
            if (ui != null)
            {
                objectId = currObjectId;
                isActive = true;
                gameObject.SetActive(true);

                ui.Show(L.Get("Label.Cash.FullExp"), cashAmountFullExp, new EventDelegate(OnFullExpContinueBuy));
            }
        }

        /// <summary>
        /// Runs on confirm from the cash dialog; the request reads objectId when it is built, so
        /// the id must still be set.
        /// </summary>
        private void OnFullExpContinueBuy()
        {
            StartCoroutine(OnFullExpCoroutine());
        }

        IEnumerator OnFullExpCoroutine()
        {
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new MelvatorInstantFullExpAction(User.Instance.Context, objectId)
                {
                    GameObject = gameObject
                },
                false,
                false);
            // On success, the bars, buttons and prices are recomputed from the user's creature
            // data and the creature's farm indicator is refreshed.
            yield return helper.StartCoroutine(delegate
            {
                SetExpEnergy();
                Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);
                return true;
            });
        }

        public void OnFullEnergy()
        {
            string currObjectId = objectId;
            MelvatorCheckCashUI ui = UIManager.Instance.Open<MelvatorCheckCashUI>();
            objectId = currObjectId;
            // Unlike OnFullExp, the id and visibility are restored whether or not the dialog
            // opened.
            isActive = true;
            gameObject.SetActive(true);
            if (ui != null)
            {
                ui.Show(L.Get("Label.Cash.FullEnergy"), cashAmountFullEnergy, new EventDelegate(OnFullEnergyContinueBuy));
            }
        }

        private void OnFullEnergyContinueBuy()
        {
            StartCoroutine(OnFullEnergyCoroutine());
        }

        IEnumerator OnFullEnergyCoroutine()
        {
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new MelvatorInstantFullEnergyAction(User.Instance.Context, objectId)
                {
                    GameObject = gameObject
                },
                false,
                false);
            yield return helper.StartCoroutine(delegate
            {
                SetExpEnergy();
                Farm.Farm.Instance.MelvatorManager.CheckMelvatorIndicator(objectId);
                return true;
            });
        }
    }
}
