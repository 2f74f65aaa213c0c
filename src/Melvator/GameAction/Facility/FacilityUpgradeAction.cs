/*
 * Raises one upgrade kind for a factory, paying jewel materials from a cost table keyed by the
 * facility's DataId and its UpgradeInfo.TotalLevel. Execute resolves the user's facility for
 * DataId and excludes non-factories and FishFarmId. It forbids slot upgrades on FeedFactoryId and
 * FishFeedMillId, and gates ReduceTime and IncreaseSlot behind unlock settings. After checking and
 * spending the materials, it increments the chosen level on every facility with the same DataId,
 * so all copies of that factory share one upgrade state.
 */
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.GameAction.Facility
{
	[ActionInfo(RequestType.Facility_Upgrade, typeof(ResponseBase))]
	public class FacilityUpgradeAction : ActionBase
	{
		public FacilityUpgradeAction(BaseSessionContext context, string dataId, FacilityUpgradeType upgradeType)
			: base(context)
		{
			DataId = dataId;
			UpgradeType = upgradeType;
		}

		public string DataId { get; set; }
		public FacilityUpgradeType UpgradeType { get; set; }

		public override ResponseBase Execute()
		{
			var response = new ResponseBase();

			UserSchema user = Context.User;

			string objectId = user.GetFacilityObjectId(DataId);
			if (objectId == null)
			{
				return ResultType.NotExistsModel;
			}

			FacilityModel facility;
			if (!user.Facility.TryGetValue(objectId, out facility))
			{
				return ResultType.NotExistsModel;
			}

			// A missing UpgradeInfo is created here, before the gates below read TotalLevel and
			// the per-kind levels.
			if (facility.UpgradeInfo == null)
			{
				facility.UpgradeInfo = new FacilityUpgradeInfo();
			}

			FacilityData facilityData;
			if (!ConstData.Instance.Facility.TryGetValue(DataId, out facilityData))
			{
				return ResultType.NotExistsData;
			}

			if (facilityData.Type != FacilityType.Factory
				|| DataId == Define.FishFarmId)
			{
				return ResultType.Invalid;
			}

			if (DataId == Define.FeedFactoryId || DataId == Define.FishFeedMillId)
			{
				if (UpgradeType == FacilityUpgradeType.IncreaseSlot)
				{
					return ResultType.Invalid;
				}
			}

			if (UpgradeType == FacilityUpgradeType.ReduceTime)
			{
				SettingData setting;
				if (!ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceUnlockLevel", out setting))
				{
					return ResultType.NotExistsData;
				}
				// Unlocks come every N total levels. With setting value 5 and TotalLevel 11,
				// (11-1)/5 = 2, so ReduceTime can be raised only while ReduceTimeLevel is 0 or 1.
				if ((facility.UpgradeInfo.TotalLevel - 1) / int.Parse(setting.Value) <= facility.UpgradeInfo.ReduceTimeLevel)
				{
					return ResultType.Invalid;
				}
			}
			else if (UpgradeType == FacilityUpgradeType.IncreaseSlot)
			{
				SettingData setting;
				if (!ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotUnlockLevel", out setting))
				{
					return ResultType.NotExistsData;
				}

				// This uses the same rule as ReduceTime, with its own setting and
				// IncreaseSlotLevel.
				if ((facility.UpgradeInfo.TotalLevel - 1) / int.Parse(setting.Value) <= facility.UpgradeInfo.IncreaseSlotLevel)
				{
					return ResultType.Invalid;
				}
			}

			var spendMaterials = new List<CountData>();
			// The cost row is the one whose DataId and Level match the facility's current
			// TotalLevel. Each Jewel1 to Jewel5 count above zero becomes one material entry with
			// its fixed item id.
			FacilityUpgradeCostData cost =
				ConstData.Instance.FacilityUpgradeCost.Where(
					x => x.Value.DataId == facility.DataId && x.Value.Level == facility.UpgradeInfo.TotalLevel)
						.Select(x => x.Value)
						.FirstOrDefault();
			if (cost.Jewel1 > 0)
			{
				spendMaterials.Add(new CountData { DataId = "20602000", Count = cost.Jewel1 });
			}
			if (cost.Jewel2 > 0)
			{
				spendMaterials.Add(new CountData { DataId = "20602010", Count = cost.Jewel2 });
			}
			if (cost.Jewel3 > 0)
			{
				spendMaterials.Add(new CountData { DataId = "20602020", Count = cost.Jewel3 });
			}
			if (cost.Jewel4 > 0)
			{
				spendMaterials.Add(new CountData { DataId = "20602030", Count = cost.Jewel4 });
			}
			if (cost.Jewel5 > 0)
			{
				spendMaterials.Add(new CountData { DataId = "20602040", Count = cost.Jewel5 });
			}

			// All materials are checked before any is spent, so a short stack leaves both the
			// inventory and the upgrade levels unchanged.
			if (!user.CheckMaterials(spendMaterials))
			{
				return ResultType.NotEnoughItem;
			}

			user.SpendMaterials(spendMaterials, null, null);
			user.EventSpendMaterials(this.GameObject, spendMaterials);

			// The copies are collected with ToList before the loop. The loop changes only
			// UpgradeInfo values, never the dictionary itself.
			List<KeyValuePair<string, FacilityModel>> sameFacilityList
				= user.Facility.Where(x => x.Value.DataId == DataId).ToList();

			foreach (var item in sameFacilityList)
			{
				// 원래 데이터는 null 이 없지만 55595 대응
				if (item.Value.UpgradeInfo == null)
				{
					item.Value.UpgradeInfo = new FacilityUpgradeInfo();
				}

				FacilityUpgradeInfo upgradeInfo = item.Value.UpgradeInfo;

				switch (UpgradeType)
				{
					case FacilityUpgradeType.IncreaseGameMoneyReward:
						upgradeInfo.IncreaseGameMoneyRewardLevel++;
						break;
					case FacilityUpgradeType.IncreaseExpReward:
						upgradeInfo.IncreaseExpRewardLevel++;
						break;
					case FacilityUpgradeType.ReduceTime:
						upgradeInfo.ReduceTimeLevel++;
						break;
					case FacilityUpgradeType.IncreaseSlot:
						upgradeInfo.IncreaseSlotLevel++;
						break;
				}
			}

			response.Result = ResultType.OK;

			return response;
		}
	}
}
