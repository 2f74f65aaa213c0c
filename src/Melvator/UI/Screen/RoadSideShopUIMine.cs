/*
 * The player's own roadside shop: an empty slot opens the sale screen, a listed slot can be
 * emptied after a confirm, a sold slot is gathered, and the add slot at the end of the grid
 * extends the shop.
 */
using Melvator.Farm;
using Melvator.GameAction.UserShop;
using Melvator.Model;
using Melvator.Response;
using Melvator.UI.small;
using UnityEngine;

namespace Melvator.UI.Screen
{
	public class RoadSideShopUIMine : RoadsideShopUIHelper
	{
		public RoadSideShopUIMine(RoadSideShopUI ui) : base(ui)
		{
		}

		public override void SetTitle()
		{
			ui.LabelTitle.text = L.Get("Title.RoadsideShop");
		}

		public override void Load()
		{
			ui.btnReturnHome.gameObject.SetActive(false);
			ui.SlotAdd.SetActive(false);
			Request(new UserShopListAction(User.Instance.Context, User.Instance.UserId), -1, ShowResponse);
		}

		public override void UpdateData(int slotIdx, UserShopModel data)
		{
			base.UpdateData(slotIdx, data);
			User.Instance.UserShop = shopData;
		}

		public override void OnSelectSlot(int slotIdx)
		{
			UserShopModel data;
			if (!shopData.TryGetValue(slotIdx, out data) || data == null || data.IsEmpty)
			{
				RoadSideShopSelectUI select = UIManager.Instance.Open<RoadSideShopSelectUI>();
				if (select != null)
					select.Init(ui, slotIdx);
				else
					ui.SetSlotTouched(slotIdx, false);
				return;
			}

			if (data.IsSold)
			{
				Request(new UserShopGatherAction(User.Instance.Context, slotIdx), slotIdx, response =>
				{
					ui.UpdateSlot(slotIdx, response.UpdateShopSlot);
					ui.SetSlotTouched(slotIdx, false);
				});
				return;
			}

			ConfirmUI confirm = UIManager.Instance.Open<ConfirmUI>();
			confirm.Text = L.Get("RoadsideShop.Empty.Confirm");
			confirm.okCallback = new EventDelegate(() =>
			{
				Request(new UserShopEmptyAction(User.Instance.Context, slotIdx), slotIdx, response =>
				{
					ui.UpdateSlot(slotIdx, response.UpdateShopSlot);
					ui.SetSlotTouched(slotIdx, false);
				});
			});
			confirm.cancelCallback = new EventDelegate(() => ui.SetSlotTouched(slotIdx, false));
		}

		/// <summary>
		/// Sends the extend request for the add slot; the server answers with the whole shop.
		/// </summary>
		public void OnClickAddSlot()
		{
			if (ui.HasProgressingSlot())
				return;

			var helper = new Action.ActionHelper<ResponseUserShopList>(new UserShopExtendAction(User.Instance.Context) { GameObject = ui.gameObject });
			helper.StartCoroutine(response =>
			{
				ShowResponse(response);
				return true;
			});
		}

		private void ShowResponse(ResponseUserShopList response)
		{
			User.Instance.UserShop = response.UserShop;
			User.Instance.UserShopExpand = response.UserShopExpand;
			User.Instance.UserShopExpandByFollow = response.UserShopExpandByFollow;
			if (response.UserLastAdvertiseAt > User.Instance.Info.LastAdvertiseAt)
				User.Instance.Info.LastAdvertiseAt = response.UserLastAdvertiseAt;

			ShowData(response.UserShop, response.buyingUserInfo);
			User.Instance.UpdateUserShopIndicator(shopData);

			// The add slot always stands after the last shop slot.
			ui.SlotAdd.SetActive(true);
			ui.SlotAdd.transform.SetAsLastSibling();
			UIEventListener.Get(ui.SlotAdd).onClick = go => OnClickAddSlot();
		}
	}
}
