/*
 * A visited friend's roadside shop: a listed slot that is not sold yet can be bought. The fake
 * user's shop shows the one given slot without asking the server.
 */
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.GameAction.UserShop;
using Melvator.Model;

namespace Melvator.UI.Screen
{
	/// <summary>
	/// Buying goes through OnSelectSlot; Load fills the slots from the server, or from fakeData for
	/// the fake user.
	/// </summary>
	public class RoadSideShopUIFriend : RoadsideShopUIHelper
	{
		private readonly UserShopModel fakeData;

		public RoadSideShopUIFriend(RoadSideShopUI ui, UserShopModel fakeData) : base(ui)
		{
			this.fakeData = fakeData;
		}

		public override void SetTitle()
		{
			// An empty name goes into the title when no visiting user is set.
			string name = User.Instance.VisitingUser != null ? User.Instance.VisitingUser.Info.Name : string.Empty;
			ui.LabelTitle.text = L.Format("Title.RoadsideShop.Friend", name);
		}

		public override void Load()
		{
			ui.btnReturnHome.gameObject.SetActive(true);
			ui.SlotAdd.SetActive(false);

			// The fake user sees fakeData in slot 0, or no slots at all when it is null; no buyer
			// info is shown and the buy count object is left untouched.
			if (User.Instance.IsFakeUser)
			{
				var data = new Dictionary<int, UserShopModel>();
				if (fakeData != null)
					data.Add(0, fakeData);
				ShowData(data, null);
				return;
			}

			Request(new UserShopListAction(User.Instance.Context, User.Instance.VisitingUserId), -1, response =>
			{
				User.Instance.VisitingUserShop = response.UserShop;
				ShowData(response.UserShop, response.buyingUserInfo);

				// How many times the player bought at this friend's shop today.
				int count = 0;
				// count stays 0 when the per-day table is missing or has no entry for this friend,
				// because TryGetValue sets the out value to 0 on a miss.
				if (response.RoadsideShopCountPerDay != null)
					response.RoadsideShopCountPerDay.TryGetValue(User.Instance.VisitingUserId, out count);
				ui.buyCountObject.SetActive(true);
				ui.buyCount.text = count.ToString();
			});
		}

		public override void UpdateData(int slotIdx, UserShopModel data)
		{
			base.UpdateData(slotIdx, data);
			// Keeps the user's copy of the visited shop equal to the slots after each update.
			User.Instance.VisitingUserShop = shopData;
		}

		public override void OnSelectSlot(int slotIdx)
		{
			UserShopModel data;
			// Fake users, and missing, empty, null or sold slots, only lose their touched state;
			// nothing is bought.
			if (User.Instance.IsFakeUser || !shopData.TryGetValue(slotIdx, out data) || data == null || data.IsEmpty || data.IsSold)
			{
				ui.SetSlotTouched(slotIdx, false);
				return;
			}

			// Checks the game money before sending the request, and shows the message over the
			// slot when it is short.
			if (!User.Instance.CheckCurrency(Define.GameMoneyItem, data.Price))
			{
				ui.ShowFloatingMessage(L.Get("ResultType.NotEnoughGameMoney"), slotIdx);
				ui.SetSlotTouched(slotIdx, false);
				return;
			}

			Request(new UserShopBuyAction(User.Instance.Context, User.Instance.VisitingUserId, slotIdx, data), slotIdx, response =>
			{
				// Only the bought slot is redrawn, from the slot the server sends back.
				ui.UpdateSlot(slotIdx, response.UpdateShopSlot);
				ui.SetSlotTouched(slotIdx, false);
			});
		}
	}
}
