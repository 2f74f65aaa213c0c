/*
 * Shows the cost and the before and after value of one upgrade effect on one facility, and sends
 * the upgrade request when the player confirms. Init fills the labels from a setting multiplied by
 * the effect's level, then looks up the cost row for the facility's total level. It adds one price
 * entry for each positive jewel amount and starts a coroutine that lays those entries out in one
 * or two rows. Clicking upgrade checks the jewels against the same cost row: if some are short, a
 * purchase popup opens and receives Upgrade, and otherwise Upgrade runs at once. Closing returns
 * to the effect list for the same facility.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Facility;
using Melvator.Action;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Response;
using Melvator.UI.small;
using Melvator.GameEvent;

namespace Melvator.UI.Middle
{
	public class LaboratoryUpgradeConfirmUI : UIBase
	{
		public UILabel LabelTitle;
		public UISprite SpriteLevel;
		public UILabel LabelLevel;
		public UISprite SpriteIcon;
		public UISprite SpriteEffect;
		public UILabel LabelEffectBefore;
		public UILabel LabelEffectAfter;
		public UILabel LabelDescription;
		public UIGrid PriceGrid;
		public GameObject PricePrefab;
		public Transform LabelUpgrade;
		public UIGrid PriceGridTop;
		public UIGrid PriceGridBottom;

		/// <summary>
		/// Kept from Init so that closing can reopen the list for this facility and Upgrade can
		/// rebuild the screen and send the request.
		/// </summary>
		FacilityModel facility;
		FacilityUpgradeType upgradeType;
		/// <summary>
		/// Cost row matched in Init. It is null when no row exists for the facility at its current
		/// total level, and then the upgrade button does nothing.
		/// </summary>
		FacilityUpgradeCostData upgradeCost;

		// 初期化.
		public void Init(FacilityModel facility, FacilityUpgradeType upgradeType)
		{
			this.facility = facility;
			this.upgradeType = upgradeType;

			LabelTitle.text = L.Facility(facility.DataId);
			LabelLevel.text = facility.UpgradeInfo.TotalLevel.ToString();
			// Places the level badge at the title's left edge: the title's centre moved left by
			// half its width, so a title 200 units wide puts the badge 100 units to the left.
			SpriteLevel.transform.localPosition = LabelTitle.transform.localPosition + new Vector3(-LabelTitle.width / 2, 0, 0);
			UIHelper.SetFacilityIcon(SpriteIcon, facility.DataId, 0.9f);

			switch (upgradeType)
			{
				case FacilityUpgradeType.IncreaseGameMoneyReward:
					UIHelper.SetIcon(SpriteEffect, "10100000", 1.3f);
					SettingData setting;
					if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeGameMoneyEffect", out setting))
					{
						// Values shown are the setting's integer times the level, before and after
						// one more level. With a setting of 5 and level 2, the labels read 10% and
						// 15%. int.Parse throws if the setting text is not an integer.
						LabelEffectBefore.text = string.Format("{0}%", (int.Parse(setting.Value) * facility.UpgradeInfo.IncreaseGameMoneyRewardLevel).ToString());
						LabelEffectAfter.text = string.Format("{0}%", (int.Parse(setting.Value) * (facility.UpgradeInfo.IncreaseGameMoneyRewardLevel + 1)).ToString());
						LabelDescription.text = string.Format(L.Get("Laboratory.IncreaseGameMoney"), LabelEffectAfter.text);
					}
					else
					{
						// Without a setting row only the description changes, and the before and
						// after labels keep whatever text they held.
						LabelDescription.text = "DATA_NOT_EXIST";
					}
					break;

				case FacilityUpgradeType.IncreaseExpReward:
					UIHelper.SetIcon(SpriteEffect, "clover", 1.3f);
					if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeExpEffect", out setting))
					{
						LabelEffectBefore.text = string.Format("{0}%", (int.Parse(setting.Value) * facility.UpgradeInfo.IncreaseExpRewardLevel).ToString());
						LabelEffectAfter.text = string.Format("{0}%", (int.Parse(setting.Value) * (facility.UpgradeInfo.IncreaseExpRewardLevel + 1)).ToString());
						LabelDescription.text = string.Format(L.Get("Laboratory.IncreaseExp"), LabelEffectAfter.text);
					}
					else
					{
						LabelDescription.text = "DATA_NOT_EXIST";
					}
					break;

				case FacilityUpgradeType.ReduceTime:
					UIHelper.SetIcon(SpriteEffect, "special_discount_clock", 0.89374995f);
					if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeTimeReduceEffect", out setting))
					{
						LabelEffectBefore.text = string.Format("{0}%", (int.Parse(setting.Value) * facility.UpgradeInfo.ReduceTimeLevel).ToString());
						LabelEffectAfter.text = string.Format("{0}%", (int.Parse(setting.Value) * (facility.UpgradeInfo.ReduceTimeLevel + 1)).ToString());
						LabelDescription.text = string.Format(L.Get("Laboratory.ReduceTime"), LabelEffectAfter.text);
					}
					else
					{
						LabelDescription.text = "DATA_NOT_EXIST";
					}
					break;

				case FacilityUpgradeType.IncreaseSlot:
					UIHelper.SetIcon(SpriteEffect, "slot_plus_icon", 0.81249994f);
					if (ConstData.Instance.Setting.TryGetValue("FacilityUpgradeSlotEffect", out setting))
					{
						// Slot counts are shown without a percent sign, unlike the other three
						// effects.
						LabelEffectBefore.text = (int.Parse(setting.Value) * facility.UpgradeInfo.IncreaseSlotLevel).ToString();
						LabelEffectAfter.text = (int.Parse(setting.Value) * (facility.UpgradeInfo.IncreaseSlotLevel + 1)).ToString();
						LabelDescription.text = string.Format(L.Get("Laboratory.IncreaseSlot"), LabelEffectAfter.text);
					}
					else
					{
						LabelDescription.text = "DATA_NOT_EXIST";
					}
					break;
			}

			// コスト.
			ClearPrices();
			upgradeCost = ConstData.Instance.FacilityUpgradeCost
				.Where(x => x.Value.DataId == facility.DataId && x.Value.Level == facility.UpgradeInfo.TotalLevel)
				.Select(x => x.Value)
				.FirstOrDefault();

			// The cost row is the first FacilityUpgradeCost entry whose facility and level equal
			// this facility's DataId and current TotalLevel. Without one, no prices are added and
			// no layout runs.
			if (upgradeCost != null)
			{
				// Each jewel amount becomes a price entry only when it is at least 1, so between
				// zero and five entries are added to PriceGrid.
				AddPrice("20602000", upgradeCost.Jewel1);
				AddPrice("20602010", upgradeCost.Jewel2);
				AddPrice("20602020", upgradeCost.Jewel3);
				AddPrice("20602030", upgradeCost.Jewel4);
				AddPrice("20602040", upgradeCost.Jewel5);
				StartCoroutine(RepositionPriceGrid());
			}
		}

		// 閉じるボタン▲.
		public void OnClose()
		{
			// Backing out returns to the effect list instead of only closing, and that list is
			// rebuilt from the same facility.
			UIManager.Instance.Close(this);

			var laboratoryUpgradeUI = UIManager.Instance.Open<LaboratoryUpgradeUI>();
			laboratoryUpgradeUI.Init(facility);
		}

		// 戻るボタン.
		public override void OnBackBtn()
		{
			OnClose();
		}

		// Removes price entries added by an earlier Init, including those moved to the row grids.
		void ClearPrices()
		{
			foreach (var grid in new[] { PriceGrid, PriceGridTop, PriceGridBottom })
			{
				if (grid == null)
				{
					continue;
				}
				foreach (var child in grid.GetChildList())
				{
					if ((PriceGridTop != null && child == PriceGridTop.transform) || (PriceGridBottom != null && child == PriceGridBottom.transform))
					{
						continue;
					}
					NGUITools.Destroy(child.gameObject);
				}
			}
		}

		// 価格追加.
		void AddPrice(string jewelId, int amount)
		{
			// Zero or negative amounts are skipped, matching CheckAndShowPopup, which also charges
			// only positive amounts.
			if (amount < 1)
			{
				return;
			}

			var price = NGUITools.AddChild(PriceGrid.gameObject, PricePrefab);
			price.SetActive(true);

			UIHelper.SetItemIcon(price.GetComponentInChildren<UISprite>(), jewelId, 0.36f);

			var amountLabel = price.GetComponentInChildren<UILabel>();
			// The amount text uses NGUI colour markup: one colour when the user can spend that
			// many of the item, the other colour when not.
			amountLabel.text = string.Format("[{0}]{1}[-]", User.Instance.CheckSpendItem(jewelId, amount) ? "093C51FF" : "FF0000FF", amount);
		}
		IEnumerator RepositionPriceGrid()
		{
			// 子要素の生成が間に合わず取れない事があるのでyield.
			yield return null;

			// Without both row grids, the price entries keep PriceGrid's current layout and no
			// reposition is done here.
			if (PriceGridTop == null || PriceGridBottom == null)
			{
				yield break;
			}

			// The two row grids are taken out of the list so that only price entries are counted
			// and moved.
			var gridChild = PriceGrid.GetChildList();
			gridChild.Remove(PriceGridTop.transform);
			gridChild.Remove(PriceGridBottom.transform);
			var childCount = gridChild.Count;

			// 子要素の数で分岐.
			if (childCount >= 4)
			{
				// 4以上ならGridを2つデータ分割して2段で表示.
				LabelUpgrade.transform.localPosition = new Vector3(0, 30, 0);

				PriceGrid.arrangement = UIGrid.Arrangement.Vertical;
				PriceGrid.maxPerLine = 2;
				PriceGrid.transform.localPosition = new Vector3(0, -14.8f, 0);
				PriceGridTop.gameObject.SetActive(true);
				PriceGridBottom.gameObject.SetActive(true);

				// The first half, rounded down, goes to the top row and the rest to the bottom.
				// With 5 entries, indices 0 and 1 go to the top and 2 to 4 go to the bottom; with
				// 4 entries the split is two and two.
				for (var i = 0; i < childCount; i++)
				{
					if (childCount / 2 > i)
					{
						PriceGridTop.AddChild(gridChild[i]);
					}
					else
					{
						PriceGridBottom.AddChild(gridChild[i]);
					}
				}
			}
			else
			{
				// 4未満だったら通常通り表示.
				PriceGridTop.gameObject.SetActive(false);
				PriceGridBottom.gameObject.SetActive(false);

				// With fewer than four entries, everything stays in PriceGrid as one horizontal
				// line. In NGUI's UIGrid, a maxPerLine of 0 means there is no limit per line.
				PriceGrid.arrangement = UIGrid.Arrangement.Horizontal;
				PriceGrid.maxPerLine = 0;
				PriceGrid.transform.localPosition = new Vector3(0, -19.5f, 0);
			}

			// All three grids are repositioned in either case, so the moved entries and the active
			// layout take effect.
			PriceGridTop.Reposition();
			PriceGridBottom.Reposition();
			PriceGrid.Reposition();
		}

		IEnumerator DelayedReposition(UIGrid grid)
		{
			yield return null;

			grid.Reposition();
		}

		// 強化ボタン.
		public void OnUpgradeClicked()
		{
			// With no cost row there is nothing to charge, so the click is ignored.
			if (upgradeCost == null)
			{
				return;
			}

			// Upgrade runs now only when the user already holds every jewel. Otherwise it is left
			// to the purchase popup, which receives it in CheckAndShowPopup.
			if (CheckAndShowPopup() == true)
			{
				Upgrade();
			}
		}

		bool CheckAndShowPopup()
		{
			// Builds the charge list from the same cost row and jewel IDs that AddPrice used,
			// skipping amounts of zero or less.
			var consumeMaterial = new List<CountData>();

			if (upgradeCost.Jewel1 > 0)
			{
				consumeMaterial.Add(new CountData
				    {
						DataId = "20602000",
						Count = upgradeCost.Jewel1,
				    });
			}
			if (upgradeCost.Jewel2 > 0)
			{
				consumeMaterial.Add(new CountData
				    {
						DataId = "20602010",
						Count = upgradeCost.Jewel2,
				    });
			}
			if (upgradeCost.Jewel3 > 0)
			{
				consumeMaterial.Add(new CountData
				    {
						DataId = "20602020",
						Count = upgradeCost.Jewel3,
				    });
			}
			if (upgradeCost.Jewel4 > 0)
			{
				consumeMaterial.Add(new CountData
				    {
						DataId = "20602030",
						Count = upgradeCost.Jewel4,
				    });
			}
			if (upgradeCost.Jewel5 > 0)
			{
				consumeMaterial.Add(new CountData
				    {
						DataId = "20602040",
						Count = upgradeCost.Jewel5,
				    });
			}

			if (User.Instance.CheckMaterials(consumeMaterial) == false)
			{
				// The shortfall for each item that falls short is the amount needed minus the
				// amount held: needing 3 with 1 held lists 2. The jewel IDs are distinct
				// constants, so Add never meets a duplicate key.
				var shortfallMaterial = new Dictionary<string, int>();
				foreach (var material in consumeMaterial)
				{
					var count = User.Instance.GetItemCount(material.DataId);
					if (count < material.Count)
					{
						shortfallMaterial.Add(material.DataId, material.Count - count);
					}
				}

				var buyResource = UIManager.Instance.Open<BuyResourceUI>();
				if (buyResource != null)
				{
					// Upgrade is handed to the purchase popup through SetInfo. Returning false
					// keeps OnUpgradeClicked from calling it now.
					buyResource.SetInfo(Upgrade);
					buyResource.Show(shortfallMaterial, string.Empty, string.Empty);
				}
				return false;
			}

			return true;
		}

		void Upgrade()
		{
			// The indicator shown here is hidden again in both response callbacks below.
			UIManager.Instance.ShowIndicator();

			// 強化する前にデータが消えるので保存しておく.
			Init(facility, upgradeType);

			// The four level values are copied into a new object before the request. The event
			// therefore gets the levels as they stood when the request was sent, whatever later
			// happens to facility.UpgradeInfo.
			var beforeInfo = facility.UpgradeInfo;
			var upgradeBefore = new FacilityUpgradeInfo
			{
				IncreaseGameMoneyRewardLevel = beforeInfo.IncreaseGameMoneyRewardLevel,
				IncreaseExpRewardLevel = beforeInfo.IncreaseExpRewardLevel,
				ReduceTimeLevel = beforeInfo.ReduceTimeLevel,
				IncreaseSlotLevel = beforeInfo.IncreaseSlotLevel,
			};

			// The action is bound to this screen's game object and started with two callbacks.
			// Both hide the indicator, close this screen and raise the facility upgrade event;
			// they differ only in the true or false flag the event carries.
			var action = new ActionHelper<ResponseBase>(new FacilityUpgradeAction(User.Instance.Context, facility.DataId, upgradeType){GameObject = gameObject}, false);
			action.StartCoroutine
			(
				(response) => 
				{
					UIManager.Instance.HideIndicator();
					UIManager.Instance.Close(this);

					GameEvent.GameEvent.OnFacilityUpgrade(this, new FacilityUpgradeEventArgs(facility.DataId, upgradeBefore, true));
					return true;
				}, 
				(response) =>
				{
					UIManager.Instance.HideIndicator();
					UIManager.Instance.Close(this);

					GameEvent.GameEvent.OnFacilityUpgrade(this, new FacilityUpgradeEventArgs(facility.DataId, upgradeBefore, false));
					return false;
				}
			);
		}
	}
}
