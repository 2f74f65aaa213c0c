/*
 * Fills a Melvator description card from its facility data and its level-1 Melvator data, and opens the
 * skill details for the shown Melvator. If either data lookup fails, SetSlot returns early and leaves
 * the card and the stored id as they were, so OnShowSkill then opens the previously shown Melvator.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.UI.Screen;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.Farm;

namespace Melvator.UI.Slot
{
  public class MelvatorDescSlot : MonoBehaviour
  {
    public UILabel LabelName;
    public UISprite Icon;
    public UILabel LabelDesc;

    public UILabel LabelEnergy;
    public UILabel LabelSkill;
    public Transform IconSkill;
    public UILabel LabelDP1;

    private string dataId;

    public void SetSlot(string dataId)
    {
      FacilityData facility;
      if (!ConstData.Instance.Facility.TryGetValue(dataId, out facility))
        return;
      // Stats shown are always the level-1 row, whatever level the player's Melvator has.
      QltonsData qltons = ConstData.Instance.Qltons.Find(x => x.DataId == dataId && x.Level == 1);
      if (qltons == null)
        return;

      this.dataId = dataId;

      // 도슨트 재활용을 위해 facility id로 이름 설정 (from. FacilityGuideDesc)
      this.LabelName.text = L.Facility(dataId);
      this.LabelDesc.text = L.Get(string.Format("Melvator.Desc.{0}", dataId), true);

      UIHelper.SetFacilityIcon(Icon, dataId, 0.6f);

      LabelEnergy.text = qltons.Energy.ToString();
      LabelSkill.text = L.Get(string.Format("Melvator.Skill.{0}", qltons.Type.ToString()));

      // Skill icons are children named after the skill type; only the child whose name matches is
      // shown.
      int count = IconSkill.childCount;
      for (int i = 0; i < count; i++)
      {
        GameObject icon = IconSkill.GetChild(i).gameObject;
        icon.SetActive(icon.name == qltons.Type.ToString());
      }

      // Green points appear only from the player level given by this setting, read with 7 as the
      // fallback value.
      int minValue = SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);

      LabelDP1.gameObject.SetActive((int)User.Instance.Info.Level >= minValue);
      // Shown as an absolute value, so a negative GreenPoint displays without its sign.
      LabelDP1.text = Mathf.Abs(facility.GreenPoint).ToString();
    }

    public void OnShowSkill()
    {
      MelvatorSkillInfoUI ui = UIManager.Instance.Open<MelvatorSkillInfoUI>();
      if (ui != null)
        ui.Init(string.Empty, dataId);
    }
  }
}
