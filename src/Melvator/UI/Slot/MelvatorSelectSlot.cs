/*
 * One row of the creature picker: level, name, energy and the icon of the skill being looked for.
 * Selecting the row hands its object id back to the picker.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.UI.Large;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class MelvatorSelectSlot : ScrollListItem
    {
        public UILabel LabelLevel;
        public UILabel LabelName;
        public UISprite IconMelvator;
        public Transform IconSkill;
        public UIProgressBar ProgressEnergy;
        public UILabel LabelEnergy;

        private MelvatorSelectUI ui;
        private string objectId;

        public void SetSlot(MelvatorSelectUI ui, int index, string objectId, SkillType targetType)
        {
            this.ui = ui;
            this.objectId = objectId;
            Index = index;

            MelvatorModel melvator = User.Instance.Qltons[objectId];
            // Finds the data row that matches both the creature's DataId and its Level; the energy
            // cap comes from that row.
            QltonsData data = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);

            LabelLevel.text = melvator.Level.ToString();
            LabelName.text = melvator.Name;
            UIHelper.SetFacilityIcon(IconMelvator, melvator.DataId, 0.666f);
            // The skill icons are children of IconSkill named after SkillType values, and only the
            // child whose name equals targetType's name stays visible.
            for (int i = 0, n = IconSkill.childCount; i < n; i++)
            {
                GameObject go = IconSkill.GetChild(i).gameObject;
                go.SetActive(go.name == targetType.ToString());
            }
            // The bar is the creature's energy over its level's cap; e.g. 30 of 120 gives 0.25.
            ProgressEnergy.value = (float)melvator.Energy / (float)data.Energy;
            LabelEnergy.text = string.Format("{0}/{1}", melvator.Energy, data.Energy);
        }

        public void OnSelect()
        {
            // This hands back the objectId from the last SetSlot call.
            ui.OnSelect(objectId);
        }
    }
}
