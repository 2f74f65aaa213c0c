/*
 * The part of RoadSideShopUI that differs between the player's own shop and a visited friend's
 * shop. RoadSideShopUI builds one on each Show; the helper loads the slot data, fills the title
 * and decides what a tap on a slot does.
 */
using System;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.GameAction;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;

namespace Melvator.UI.Screen
{
	public abstract class RoadsideShopUIHelper
	{
		protected RoadSideShopUI ui;
		protected Dictionary<int, UserShopModel> shopData;

		protected RoadsideShopUIHelper(RoadSideShopUI ui)
		{
			this.ui = ui;
		}

		public abstract void SetTitle();

		public abstract void Load();

		public abstract void OnSelectSlot(int slotIdx);

		public virtual void UpdateData(int slotIdx, UserShopModel data)
		{
			if (shopData != null && data != null)
				shopData[slotIdx] = data;
		}

		public virtual void Clear()
		{
			shopData = null;
		}

		/// <summary>
		/// Fills the grid from the shop data and lays it out.
		/// </summary>
		protected void ShowData(Dictionary<int, UserShopModel> data, Dictionary<string, UserPartInfo> buyingUserInfo)
		{
			shopData = data ?? new Dictionary<int, UserShopModel>();
			ui.UpdateBuyingUserInfo(buyingUserInfo);
			ui.ShowDataCommon(shopData);
			ui.StartCoroutine(ui.ShowDataCoroutine());
		}

		/// <summary>
		/// Sends a shop action for one slot (or for the whole shop when slotIdx is -1) with the
		/// slot's loading spin shown. The slot's touched flag is released when the request fails;
		/// on success the callback decides.
		/// </summary>
		protected void Request(ActionBase action, int slotIdx, Action<ResponseUserShopList> onSuccess)
		{
			action.GameObject = ui.gameObject;
			if (slotIdx >= 0)
				ui.SetSlotLoading(slotIdx, true);
			var helper = new ActionHelper<ResponseUserShopList>(action);
			helper.StartCoroutine(response =>
			{
				if (slotIdx >= 0)
					ui.SetSlotLoading(slotIdx, false);
				onSuccess(response);
				return true;
			}, response =>
			{
				if (slotIdx >= 0)
				{
					ui.SetSlotLoading(slotIdx, false);
					ui.SetSlotTouched(slotIdx, false);
				}
				return false;
			});
		}
	}
}
