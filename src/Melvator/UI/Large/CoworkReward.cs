/*
 * Builds the cooperative event's reward screen with two tabs. The personal tab lists rewards
 * ordered by needed EP, with a progress bar toward the last one. The group tab lists rewards
 * grouped into rows. LoadData reads the current event from User, splits and sorts that event's
 * reward rows from EventConstData, then shows and fills the personal tab. OnToggleTab switches
 * containers by the clicked object's name and fills the other tab the first time it opens. Each
 * tab's slots are created once, guarded by its own flag, so later toggles only show or hide
 * existing children. LoadData must run before OnToggleTab, because currentTab and both data lists
 * are set there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Melvator;
using Melvator.UI.Slot;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.UI.Large
{
    /// <summary>
    /// 협동 이벤트 보상 UI.
    /// </summary>
    public class CoworkReward : MonoBehaviour
    {
        /// <summary>
        /// 내 보상 탭 오브젝트
        /// </summary>
        public GameObject ContainerPersonal;

        /// <summary>
        /// 내 보상 테이블.
        /// </summary>
        public UITable TablePersonal;

        /// <summary>
        /// EP 프로그레스바.
        /// </summary>
        public UIProgressBar ProgressEP;

        /// <summary>
        /// EP 비율 레이블.
        /// </summary>
        public UILabel LabelEPRate;

        /// <summary>
        /// 최종 보상 아이콘.
        /// </summary>
        public UISprite IconFinalReward;

        /// <summary>
        /// 내 보상 슬롯.
        /// </summary>
        public GameObject SlotPersonal;

        /// <summary>
        /// 전체 보상 탭 오브젝트
        /// </summary>
        public GameObject ContainerGlobal;

        /// <summary>
        /// 전체 보상 테이블.
        /// </summary>
        public UITable TableGlobal;

        /// <summary>
        /// 전체 보상 슬롯.
        /// </summary>
        public GameObject SlotGlobal;

        /// <summary>
        /// 내 보상을 로드했는지에 대한 플래그.
        /// </summary>
        private bool isInitPersonal = false;

        /// <summary>
        /// 전체 보상을 로드했는지에 대한 플래그.
        /// </summary>
        private bool isInitGlobal = false;

        /// <summary>
        /// Name of the active tab's GameObject, compared with the clicked object's name in
        /// OnToggleTab.
        /// </summary>
        private string currentTab;

        private List<CoworkRewardData>                 dataPersonal = null;
        /// <summary>
        /// Each inner list becomes one row in the group tab: consecutive rewards that share reward
        /// type and NeedEP.
        /// </summary>
        private List<List<CoworkRewardData>>           dataGlobal = null;

        private List<HarvestRankRewardInfo> data = null;
        /// <summary>
        /// Event whose rewards are shown, captured in LoadData and used by SetRewardData to filter
        /// the reward table.
        /// </summary>
        private EventInfo eventInfo = null;

        public void LoadData()
        {
            // Returns once the personal tab has been built, so a second call neither reloads the
            // data nor resets the visible tab.
            if (this.isInitPersonal)
            {
                return;
            }

            this.eventInfo = User.Instance.EventCoworkInfo;

            // The lists must be filled before the coroutine starts, because UpdateElementsPersonal
            // reads dataPersonal on its first step.
            this.SetRewardData();

            this.currentTab = "TabPersonal";
            this.ContainerPersonal.SetActive(true);
            this.ContainerGlobal.SetActive(false);

            this.StartCoroutine(this.UpdateElementsPersonal());
        }

        private void SetRewardData()
        {
            // Keeps only reward rows whose EventId matches the current event number.
            List<CoworkRewardData> dataAll = EventConstData.Instance.CoworkReward.FindAll(x => {
                return x.EventId == this.eventInfo.Number;
            });

            this.dataPersonal = dataAll.FindAll(x => {
                return x.EventRewardType == CoworkRewardType.Personal;
            });

            // Ascending NeedEP makes the last entry the highest goal, which the progress bar and
            // final reward icon both rely on.
            this.dataPersonal.Sort((x, y) => {
                return x.NeedEP.CompareTo(y.NeedEP);
            });

            List<CoworkRewardData> tempList = dataAll.FindAll(x => {
                return x.EventRewardType != CoworkRewardType.Personal;
            });

            // Global rows sort before AfterGlobal rows, and within a type rows sort by numeric Id.
            // An Id that does not parse counts as 0. Example: Global ids 3 and 1 and AfterGlobal
            // id 2 sort as 1, 3, 2.
            tempList.Sort((x, y) => {
                if (x.EventRewardType == CoworkRewardType.Global
                    && y.EventRewardType == CoworkRewardType.AfterGlobal)
                {
                    return -1;
                }
                else if (x.EventRewardType == CoworkRewardType.AfterGlobal
                         && y.EventRewardType == CoworkRewardType.Global)
                {
                    return 1;
                }

                int idX = 0;
                int idY = 0;
                int.TryParse(x.Id, out idX);
                int.TryParse(y.Id, out idY);

                return idX.CompareTo(idY);
            });

            this.dataGlobal = new List<List<CoworkRewardData>>();

            for (int i = 0; i < tempList.Count; i++)
            {
                CoworkRewardData before = (i > 0) ? tempList[i - 1] : null;
                CoworkRewardData cur = tempList[i];

                // Starts a new group at the first row, when the reward type changes, or when
                // NeedEP differs from the previous row. Because rows are sorted by Id, equal
                // NeedEP values are merged only when adjacent. Example: Global rows with NeedEP
                // 100, 100, 200 give groups of two and one.
                if (i == 0 || cur.EventRewardType != before.EventRewardType || (cur.EventRewardType == before.EventRewardType && cur.NeedEP != before.NeedEP))
                {
                    this.dataGlobal.Add(new List<CoworkRewardData>());
                }

                this.dataGlobal[this.dataGlobal.Count - 1].Add(cur);
            }
        }

        /// <summary>
        /// 탭을 변경한다.
        /// </summary>
        /// <param name="go"></param>
        public void OnToggleTab(GameObject go)
        {
            // Clicking the tab that is already active does nothing.
            if (this.currentTab.Equals(go.name))
            {
                return;
            }

            this.currentTab = go.name;
            // Any object name other than TabPersonal selects the group tab.
            bool isPersonal = this.currentTab.Equals("TabPersonal");
            this.ContainerPersonal.SetActive(isPersonal);
            this.ContainerGlobal.SetActive(!isPersonal);

            if (isPersonal)
            {
                this.StartCoroutine(this.UpdateElementsPersonal());
            }
            else
            {
                this.StartCoroutine(this.UpdateElementsGlobal());
            }
        }

        private IEnumerator UpdateElementsPersonal()
        {
            if (this.isInitPersonal)
            {
                yield break;
            }

            // EP 프로그레스를 계산한다.
            int countPersonal = this.dataPersonal.Count;
            // Progress is the current cowork EP divided by the largest NeedEP, capped at 1, and 0
            // when there are no personal rewards. Example: 450 EP against a top goal of 600 gives
            // 0.75, shown as 75%.
            float rateEP = (this.dataPersonal.Count > 0) ?
                Mathf.Min(1, (float)User.Instance.CurrentCowork.EP / (float)this.dataPersonal[countPersonal - 1].NeedEP) : 0;

            this.ProgressEP.value = rateEP;
            // The cast truncates, so a rate of 0.999 shows as 99%.
            this.LabelEPRate.text = string.Format("{0}%", (int)(rateEP * 100));
            
            // 최종 보상 아이콘.
            if (this.dataPersonal.Count > 0)
            {
                // The last entry has the largest NeedEP and is shown as the final reward.
                CoworkRewardData reward = this.dataPersonal[countPersonal - 1];

                switch (reward.RewardType)
                {
                    case ObjectType.Facility:
                        UIHelper.SetDecoIcon(this.IconFinalReward, reward.RewardId, 0.7f, false, false);
                        break;

                    case ObjectType.Item:
                    case ObjectType.Currency:
                    {
                        UIHelper.SetItemIcon(this.IconFinalReward, reward.RewardId, 1.0f, false);
                        break;
                    }

                    // 현금은 하드코딩 한다.
                    case ObjectType.Cash:
                    {
                        // RewardId is not used for Cash; a fixed id supplies the icon.
                        UIHelper.SetItemIcon(this.IconFinalReward, "10200000", 1.0f, false);
                        break;
                    }
                }
            }

            // 내 보상 업데이트
            for (int i = 0; i < this.dataPersonal.Count; i++)
            {
                // Each slot is cloned from the SlotPersonal template under the table, and the
                // table lays the clones out on Reposition.
                GameObject slotObject = NGUITools.AddChild(this.TablePersonal.gameObject, this.SlotPersonal);

                slotObject.SetActive(true);
                slotObject.transform.localPosition = new Vector3(0, 0, 0);

                HarvestEPRewardSlot slot = slotObject.GetComponent<HarvestEPRewardSlot>();
                slot.SetSlot(this.dataPersonal[i]);

                if (slot.LineDot != null)
                {
                    // The connector dot is hidden on the last slot so the chain ends at the final
                    // reward.
                    slot.LineDot.SetActive(i < this.dataPersonal.Count - 1);
                }
            }

            // Set after all slots exist, so toggling back to this tab does not add a second set.
            this.isInitPersonal = true;

            this.TablePersonal.Reposition();
            yield return null;
        }

        private IEnumerator UpdateElementsGlobal()
        {
            if (this.isInitGlobal)
            {
                yield break;
            }

            // One slot per group built in SetRewardData, each slot drawing every reward in its
            // group.
            for (int i = 0; i < this.dataGlobal.Count; i++)
            {
                GameObject slotObject = NGUITools.AddChild(this.TableGlobal.gameObject, this.SlotGlobal);

                slotObject.SetActive(true);
                slotObject.transform.localPosition = new Vector3(0, 0, 0);

                CoworkGlobalRewardSlot slot = slotObject.GetComponent<CoworkGlobalRewardSlot>();
                slot.SetSlot(this.dataGlobal[i]);
                // As in the personal tab, the last group's slot has no connector dot.
                slot.LineDot.gameObject.SetActive(i < this.dataGlobal.Count - 1);
            }

            this.isInitGlobal = true;

            this.TableGlobal.Reposition();
            yield return null;
        }
    }
}
