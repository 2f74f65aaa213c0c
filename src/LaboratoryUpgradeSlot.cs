/*
 * One effect row in the upgrade list: it shows the effect's current value and either an upgrade
 * button or the total level at which the effect opens. Coin and experience effects can always be
 * upgraded, while time and slot effects open one step at a time as the facility's total level
 * rises. The button closes the list and opens the confirm screen for this facility and effect.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Model;
using Melvator.Types;

public class LaboratoryUpgradeSlot : MonoBehaviour
{
	public UISprite SpriteIcon;
	public UILabel LabelEffect;
	public UIButton BtnUpgrade;
	public UILabel LabelOpenCondition;
	public UILabel LabelOpenLevel;

	FacilityModel facility;
	FacilityUpgradeType upgradeType;

	/// <summary>
	/// Used by OnUpgradeClicked to close the list; Init does not set it.
	/// </summary>
	public Melvator.UI.Middle.LaboratoryUpgradeUI ParentUI;

	// 初期化.
	public void Init(FacilityModel facility, FacilityUpgradeType upgradeType)
	{
		this.facility = facility;
		this.upgradeType = upgradeType;

		// アップグレードのボタンを表示できる条件.
		bool canUpgrade = false;

		switch (upgradeType)
		{
			case FacilityUpgradeType.IncreaseGameMoneyReward:
				Melvator.UI.UIHelper.SetIcon(SpriteIcon, "10100000", 1.6f);
				SettingData setting;
				if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeGameMoneyEffect", out setting))
				{
					LabelEffect.text = string.Format("{0}%", (int.Parse(setting.Value) * facility.UpgradeInfo.IncreaseGameMoneyRewardLevel).ToString());
				}
				else
				{
					LabelEffect.text = "DATA_NOT_EXIST";
				}
				canUpgrade = true;
				break;

			case FacilityUpgradeType.IncreaseExpReward:
				Melvator.UI.UIHelper.SetIcon(SpriteIcon, "clover", 1.6f);
				if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeExpEffect", out setting))
				{
					LabelEffect.text = string.Format("{0}%", (int.Parse(setting.Value) * facility.UpgradeInfo.IncreaseExpRewardLevel).ToString());
				}
				else
				{
					LabelEffect.text = "DATA_NOT_EXIST";
				}
				canUpgrade = true;
				break;

			case FacilityUpgradeType.ReduceTime:
				Melvator.UI.UIHelper.SetIcon(SpriteIcon, "special_discount_clock", 1.1f);
				if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceEffect", out setting))
				{
					LabelEffect.text = string.Format("{0}%", (int.Parse(setting.Value) * facility.UpgradeInfo.ReduceTimeLevel).ToString());
				}
				else
				{
					LabelEffect.text = "DATA_NOT_EXIST";
				}

				// 強化可能かの確認.
				if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceUnlockLevel", out setting))
				{
					var totalLevel = facility.UpgradeInfo.TotalLevel;
					// Each full unlock step above total level 1 allows one more level of this
					// effect. With a setting of 5 and TotalLevel 11, (11 - 1) / 5 = 2, so the
					// effect can be raised while its level is 0 or 1. int.Parse throws on text
					// that is not an integer.
					var totalLevelUnitCount = (totalLevel - 1) / int.Parse(setting.Value);

					if (totalLevelUnitCount > facility.UpgradeInfo.ReduceTimeLevel)
					{
						canUpgrade = true;
					}
					else
					{
						// Total level that opens the next step. With a setting of 5 and an effect
						// level of 2 this shows 5 * 3 + 1 = 16, the first total at which (16 - 1)
						// / 5 reaches 3.
						LabelOpenLevel.text = (int.Parse(setting.Value) * (facility.UpgradeInfo.ReduceTimeLevel + 1) + 1).ToString();
					}
				}
				break;

			case FacilityUpgradeType.IncreaseSlot:
				Melvator.UI.UIHelper.SetIcon(SpriteIcon, "slot_plus_icon", 1.0f);
				if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotEffect", out setting))
				{
					// Slot values have no percent sign, as on the confirm screen.
					LabelEffect.text = string.Format("{0}", (int.Parse(setting.Value) * facility.UpgradeInfo.IncreaseSlotLevel).ToString());
				}
				else
				{
					LabelEffect.text = "DATA_NOT_EXIST";
				}

				// 強化可能かの確認.
				if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotUnlockLevel", out setting))
				{
					var totalLevel = facility.UpgradeInfo.TotalLevel;
					var totalLevelUnitCount = (totalLevel - 1) / int.Parse(setting.Value);
					
					if (totalLevelUnitCount > facility.UpgradeInfo.IncreaseSlotLevel)
					{
						canUpgrade = true;
					}
					else
					{
						LabelOpenLevel.text = (int.Parse(setting.Value) * (facility.UpgradeInfo.IncreaseSlotLevel + 1) + 1).ToString();
					}
				}
				break;
		}

		// Exactly one of the two is shown: the upgrade button or the open condition label.
		BtnUpgrade.gameObject.SetActive(canUpgrade);
		LabelOpenCondition.gameObject.SetActive(!canUpgrade);
	}

	public void OnUpgradeClicked()
	{
		// The list closes before the confirm screen opens; closing that screen later reopens a
		// fresh list.
		ParentUI.OnClose();

		var laboratoryUpgradeConfirmUI = Melvator.UI.UIManager.Instance.Open<Melvator.UI.Middle.LaboratoryUpgradeConfirmUI>();
		laboratoryUpgradeConfirmUI.Init(facility, upgradeType);
	}
}
