/*
 * Shows the skill of one creature as a name with its level and two lines of description. The level
 * comes from the user's Qltons entry for objectId, or is 1 when there is none. It selects the
 * Qltons data row for dataId at that level, and with no such row the popup closes at once.
 */
using UnityEngine;
using System;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;

namespace Melvator.UI.Medium
{
	public class MelvatorSkillInfoUI : UIBase
	{
		public Transform IconSkill;
		[Obsolete("Deprecated. DO NOT Remove this.")]
		public UILabel LabelSkillLevel; // do not remove.
		public UILabel LabelSkillName;
		public UILabel LabelSkillDesc;
		public UILabel LabelSkillDesc2;

		// 閉じるボタン▲.
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
		public void Init(string objectId, string dataId)
		{
			var level = 1;
			if (User.Instance.Qltons != null && User.Instance.Qltons.ContainsKey(objectId))
			{
				level = (int) User.Instance.Qltons[objectId].Level;
			}

			var qltonsData = ConstData.Instance.Qltons.Find(x => x.DataId == dataId && x.Level == level);
			if (qltonsData == null)
			{
				OnClose();
				return;
			}

			// Only the icon child whose name equals the skill type's text is shown and all others
			// are hidden, so if none matches, no icon is visible.
			for (int i = 0, max = IconSkill.childCount; i < max; i++)
			{
				var icon = IconSkill.GetChild(i).gameObject;
				icon.SetActive(icon.name == qltonsData.Type.ToString());
			}
			
			LabelSkillName.text = string.Format("{0} {1}", L.Get(string.Format("Melvator.Skill.{0}", qltonsData.Type.ToString())), L.Format("Unit.Progress", level));
			LabelSkillDesc.text = L.Get(string.Format("Melvator.Skill.{0}.Desc", qltonsData.Type.ToString()));
			LabelSkillDesc2.text = L.Get(string.Format("Melvator.Skill.{0}.Desc2", qltonsData.Type.ToString()));
		}
	}
}
