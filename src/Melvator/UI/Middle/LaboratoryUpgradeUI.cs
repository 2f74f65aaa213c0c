/*
 * Fills the upgrade list screen for one facility with its title, its total level and one slot per
 * effect that can be upgraded. Each slot is created from EffectPrefab under EffectGrid and
 * initialised with the facility and its effect.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Data;
using Melvator.Types;

namespace Melvator.UI.Middle
{
	public class LaboratoryUpgradeUI : UIBase
	{
		public UILabel LabelTitle;
		public UISprite SpriteLevel;
		public UILabel LabelLevel;
		public UIGrid EffectGrid;
		public GameObject EffectPrefab;

		// 初期化.
		public void Init(FacilityModel facility)
		{
			LabelTitle.text = L.Facility(facility.DataId);
			LabelLevel.text = facility.UpgradeInfo.TotalLevel.ToString();
			// The level badge moves to the title's left edge on x but keeps its own y, whereas the
			// confirm screen also takes the title's y.
			SpriteLevel.transform.localPosition = new Vector3(LabelTitle.transform.localPosition.x + -LabelTitle.width / 2, 
			                                                  SpriteLevel.transform.localPosition.y, 
			                                                  0.0f);

			List<FacilityUpgradeType> effectList = null;
			// The two feed facilities get no coin reward slot. All other facilities get all four
			// effects, in this order.
			if (facility.DataId == Define.FeedFactoryId || facility.DataId == Define.FishFeedMillId)
			{
				effectList = new List<FacilityUpgradeType>
				{
					FacilityUpgradeType.IncreaseExpReward, 
					FacilityUpgradeType.ReduceTime, 
					FacilityUpgradeType.IncreaseSlot
				};
			}
			else
			{
				effectList = new List<FacilityUpgradeType>
				{
					FacilityUpgradeType.IncreaseGameMoneyReward, 
					FacilityUpgradeType.IncreaseExpReward, 
					FacilityUpgradeType.ReduceTime, 
					FacilityUpgradeType.IncreaseSlot
				};
			}

			for (var i = 0; i < effectList.Count; i++)
			{
				var upgradeType = effectList[i];

				var child = NGUITools.AddChild(EffectGrid.gameObject, EffectPrefab);
				child.SetActive(true);

				var script = child.GetComponent<LaboratoryUpgradeSlot>();
				script.Init(facility, upgradeType);
			}
		}

		// 閉じるボタン▲.
		public void OnClose()
		{
			UIManager.Instance.Close(this);
		}
	}
}
