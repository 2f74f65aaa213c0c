/*
 * Shows a roadside shop as a grid of slots and lets the player jump to the previous or next
 * followed friend's shop. Show picks a helper: the friend variant when visiting or using a fake
 * user, otherwise the own-shop variant. The helper sets the title and loads data, and
 * ShowDataCommon fills the grid by reusing or creating slot objects. A list of per-slot touched
 * flags marks slots with an action in progress, and while any flag is set, closing and friend
 * navigation are refused.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.Model;
using Melvator.Response;
using System;
using Melvator.Struct;
using System.Collections;
using Melvator.Tutorial;
using Melvator.UI.Slot;
using Melvator.Data;
using Melvator.Farm;

namespace Melvator.UI.Screen
{
	public class RoadSideShopUI : ReusableUI
	{
		public UILabel LabelTitle;
		public UIGrid Grid;
		public GameObject Slot;
		public GameObject SlotAddByFollow;
		public GameObject SlotAdd;

		public UISprite spriteLeftFriend;
		public UIButton btnLeftFriend;
		public UILabel labelLeftFriend;
		public UILabel labelLeftFriendLevel;

		public UISprite spriteRightFriend;
		public UIButton btnRightFriend;
		public UILabel labelRightFriend;
		public UILabel labelRightFriendLevel;

		public GameObject buyCountObject;
		public UILabel buyCount;

		public FarmShopBalloon toolTip;

		public UIButton btnReturnHome;

		//data
		public List<RoadSideShopSlot> userShopSlot;

		/// <summary>
		/// Filled only by UpdateBuyingUserInfo, which keeps the first entry seen for each key;
		/// Close clears it and sets it back to null.
		/// </summary>
		public Dictionary<string, UserPartInfo> buyingUserInfo;

		/// <summary>
		/// Holds one flag per slot index, true while that slot is busy. ShowDataCommon resets it to
		/// the data count, and AddSlotTouched grows it.
		/// </summary>
		private List<bool> isSlotTouched;

		/// <summary>
		/// Set by UpdateFriends and read by the left and right friend buttons.
		/// </summary>
		private string prevUid;
		private string nextUid;

		/// <summary>
		/// Passed only to the friend helper, so SetFakeData must run before Show to have any
		/// effect.
		/// </summary>
		private UserShopModel fakeData;
		private RoadsideShopUIHelper helper;

		public void Show()
		{
			// A new helper is built on every Show, so the mode follows the user state at that
			// moment.
			if ((User.Instance.IsVisiting == true) || (User.Instance.IsFakeUser == true))
				helper = new RoadSideShopUIFriend(this, fakeData);
			else
				helper = new RoadSideShopUIMine(this);

			// Buttons and grid stay hidden until data arrives; ShowDataCommon turns the friend
			// buttons and the grid back on.
			btnLeftFriend.gameObject.SetActive(false);
			btnRightFriend.gameObject.SetActive(false);
			btnReturnHome.gameObject.SetActive(false);
			Grid.gameObject.SetActive(false);

			if (userShopSlot == null)
				userShopSlot = new List<RoadSideShopSlot>();

			helper.SetTitle();
			helper.Load();
		}

		public override void OnBackBtn()
		{
			Close();
		}

		/// <summary>
		/// A normal close is refused when the tutorial disallows it. Both normal and forced closes
		/// are refused while any slot is in progress.
		/// </summary>
		public void Close(bool isForced = false)
		{
			if (isForced == false)
			{
				if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
					return;
			}

			if (HasProgressingSlot() == true)
				return;

			if (Grid != null)
			{
				if (Grid.transform != null)
				{
					// The slot objects are destroyed here, and userShopSlot is cleared below, so
					// the next ShowDataCommon creates fresh slots instead of reusing destroyed
					// ones.
					for (int i = 0; i < Grid.transform.childCount; i++)
					{
						UnityEngine.GameObject.Destroy(Grid.transform.GetChild(i).gameObject);
					}
				}
			}

			if (userShopSlot != null)
				userShopSlot.Clear();

			if (buyingUserInfo != null)
				buyingUserInfo.Clear();

			buyingUserInfo = null;

			if (helper != null)
				helper.Clear();
			helper = null;

			if (buyCountObject != null)
				buyCountObject.gameObject.SetActive(false);

			UIManager.Instance.Close(this);
		}

		/// <summary>
		/// Reads the dictionary by keys 0 to Count-1, resets every touched flag, and reuses
		/// existing slots in order. For example, with 3 existing slots and 5 entries, slots 0 to 2
		/// are updated and two new slots are created with indexes 3 and 4. If there are fewer
		/// entries than slots, the extra slots are left as they are.
		/// </summary>
		public void ShowDataCommon(Dictionary<int, UserShopModel> userShopData)
		{
			btnLeftFriend.gameObject.SetActive(true);
			btnRightFriend.gameObject.SetActive(true);

			if (isSlotTouched == null)
				isSlotTouched = new List<bool>();

			isSlotTouched.Clear();

			for (int i = 0; i < userShopData.Count; i++)
				isSlotTouched.Add(false);

			Grid.gameObject.SetActive(true);

			if (userShopSlot == null)
				userShopSlot = new List<RoadSideShopSlot>();

			//업데이트.
			for (int i = 0; i < userShopData.Count; i++)
			{
				RoadSideShopSlot shopSlot = null;
				if (userShopSlot.Count > i)
				{
					shopSlot = userShopSlot[i];
				}
				else
				{
					GameObject go = NGUITools.AddChild(Grid.gameObject, Slot);
					go.SetActive(true);
					shopSlot = go.GetComponent<RoadSideShopSlot>();
					shopSlot.Init(this, i);
					userShopSlot.Add(shopSlot);
				}

				shopSlot.UpdateSlot(userShopData[i]);
			}
		}

		/// <summary>
		/// Grid layout runs after a frame, and the scroll view is reset one frame later, so the
		/// friend buttons are filled in only after the grid has settled.
		/// </summary>
		public IEnumerator ShowDataCoroutine()
		{
			// 드로우콜 한번 더 불러야지 Pivot Position이 바뀜 ㅅ-;  UIWidget.UpdateVisibility 를 다시 부르니 바뀌는 것 같음.
			yield return null;
			Grid.Reposition();
			yield return null;

			UIScrollView scrollView = Grid.GetComponentInParent<UIScrollView>();
			if (scrollView != null)
				scrollView.ResetPosition();

			UpdateFriends();
		}

		private void UpdateFriends()
		{
			// Friend buttons are hidden when nobody is followed or when the only follow is the
			// user being visited.
			if ((User.Instance.Follows.Count == 0) ||
				((User.Instance.Follows.Count == 1) &&
				(User.Instance.Follows[0] == User.Instance.VisitingUserId)))
			{
				btnLeftFriend.gameObject.SetActive(false);
				btnRightFriend.gameObject.SetActive(false);
				return;
			}

			Dictionary<string, UserPartInfo> userInfo = User.Instance.UserInfo;
			List<string> follows = new List<string>(User.Instance.Follows);
			// This entry is removed so that it is never offered as a previous or next friend.
			follows.Remove("FarmNpcCoco");
			if (follows.Count == 0)
			{
				btnLeftFriend.gameObject.SetActive(false);
				btnRightFriend.gameObject.SetActive(false);
				return;
			}
			int index = follows.IndexOf(User.Instance.VisitingUserId);
			int prevIndex = 0;
			int nextIndex = 0;
			// Example: with follows [A,B,C] and B being visited, previous is A and next is C. When
			// visiting A, the previous index -1 wraps to C and next is B. When the visited id is
			// not in the list, previous is A and next is C.
			if (index == -1)
			{
				prevIndex = 0;
				nextIndex = follows.Count - 1;
			}
			else
			{
				prevIndex = index - 1;
				nextIndex = index + 1;
			}
			if (prevIndex < 0)
				prevIndex = follows.Count - 1;
			if (nextIndex >= follows.Count)
				nextIndex = 0;

			prevUid = follows[prevIndex];
			var prevUser = userInfo.ContainsKey(prevUid) ? userInfo[prevUid] : null;
			// With no cached info, the button shows the localized "Unknown" text with level "0",
			// and the profile image is left unchanged.
			labelLeftFriend.text = prevUser != null ? prevUser.Name : L.Get("Unknown");
			labelLeftFriendLevel.text = prevUser != null ? prevUser.Level.ToString() : "0";
			if (prevUser != null)
			{
				Profile.SetProfile(this, spriteLeftFriend.gameObject, prevUser.ProfileUrl, prevUser.UserId, prevUser.IsProvideUserInfo);
			}

			nextUid = follows[nextIndex];
			var nextUser = userInfo.ContainsKey(nextUid) ? userInfo[nextUid] : null;
			labelRightFriend.text = nextUser != null ? userInfo[nextUid].Name : L.Get("Unknown");
			labelRightFriendLevel.text = nextUser != null ? nextUser.Level.ToString() : "0";
			if (nextUser != null)
			{
				Profile.SetProfile(this, spriteRightFriend.gameObject, nextUser.ProfileUrl, nextUser.UserId, nextUser.IsProvideUserInfo);
			}
		}

		/// <summary>
		/// Repeated taps on a busy slot are ignored. The flag stays set until something calls
		/// SetSlotTouched with false.
		/// </summary>
		public void OnSelectSlot(int slotIdx)
		{
			if (isSlotTouched[slotIdx] == true)
				return;

			SetSlotTouched(slotIdx, true);

			helper.OnSelectSlot(slotIdx);
		}

		public void SetSlotTouched(int slotIdx, bool flag)
		{
			isSlotTouched[slotIdx] = flag;
		}

		/// <summary>
		/// Adds a flag for one more slot. It does not create the slot object itself.
		/// </summary>
		public void AddSlotTouched()
		{
			isSlotTouched.Add(false);
		}

		/// <summary>
		/// Before the first data load the list is null, so closing is allowed.
		/// </summary>
		public bool HasProgressingSlot()
		{
			if (isSlotTouched == null)
				return false;

			for (int i = 0; i < isSlotTouched.Count; i++)
				if (isSlotTouched[i] == true)
					return true;

			return false;
		}

		/// <summary>
		/// Runs on the shared CoroutineManager rather than on this component.
		/// </summary>
		public void ShopSellAnimation(int slotIdx, UserShopModel data)
		{
			CoroutineManager.Instance.StartCoroutine(ShopSellAnimationAsync(slotIdx, data));
		}

		private IEnumerator ShopSellAnimationAsync(int slotIdx, UserShopModel data)
		{
			if (User.Instance.UserShop.Count <= slotIdx ||
				userShopSlot.Count <= slotIdx)
				yield break;

			if (data == null)
				yield break;
			
			// Locks the slot for the drop animation, so taps, close and navigation are blocked
			// until the lock is released at the end.
			SetSlotTouched(slotIdx, true);

			helper.UpdateData(slotIdx, data);

			RoadSideShopSlot slot = userShopSlot[slotIdx];

			// 아이템이 비어 있지 않으면 drop-item.
			if (data.IsEmpty == false)
			{
				// The quantity is cast to int for the drop effect.
				DropItem.SpendItem(data.ItemID, slot.gameObject, (int)data.Quantity, 0);
				yield return new WaitForSeconds(0.4f);
			}

			slot.UpdateSlot(data);
			slot.Tweens();

			SetSlotTouched(slotIdx, false);
		}

		/// <summary>
		/// Unlike ShopSellAnimation, this redraws at once, with no animation and no touched flag.
		/// </summary>
		public void UpdateSlot(int slotIdx, UserShopModel updateData)
		{
			if (userShopSlot.Count <= slotIdx)
				return;

			helper.UpdateData(slotIdx, updateData);

			RoadSideShopSlot slot = userShopSlot[slotIdx];
			slot.UpdateSlot(updateData);
		}

		public void SetSlotLoading(int slotIdx, bool flag)
		{
			if (userShopSlot.Count <= slotIdx)
				return;

			RoadSideShopSlot slot = userShopSlot[slotIdx];
			if (slot.LoadingSpin != null)
				slot.LoadingSpin.SetActive(flag);
		}

		/// <summary>
		/// Merges new entries in; keys already present keep their earlier value.
		/// </summary>
		public void UpdateBuyingUserInfo(Dictionary<string, UserPartInfo> addBuyingUserInfo)
		{
			if (addBuyingUserInfo == null)
				return;

			if (buyingUserInfo == null)
				buyingUserInfo = new Dictionary<string, UserPartInfo>();

			foreach(KeyValuePair<string, UserPartInfo> i in addBuyingUserInfo)
			{
				if (buyingUserInfo.ContainsKey(i.Key) == false)
					buyingUserInfo.Add(i.Key, i.Value);
			}
		}

		public void ShowFloatingMessage(string msg, int slotIndex)
		{
			FloatingMessage.Create(msg, userShopSlot[slotIndex].gameObject);
		}

		/// <summary>
		/// Leaving is refused while a slot is in progress; otherwise the shop closes first and then
		/// the farm goes home.
		/// </summary>
		public void OnClickReturn()
		{
			if (this.HasProgressingSlot() == true)
				return;

			Close();

			if (FarmUI.Instance != null)
				FarmUI.Instance.OnClickHome();
		}

		/// <summary>
		/// The visit is requested before Close, and Close then removes the shop screen.
		/// </summary>
		public void OnClickLeftFriend()
		{
			if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
				return;

			if (HasProgressingSlot() == true)
				return;

			FriendVisitHelper.Visit(prevUid);

			Close();
		}

		public void OnClickRightFriend()
		{
			if (Tutorial.Tutorial.Instance.IsEnable(this) == false)
				return;

			if (HasProgressingSlot() == true)
				return;

			FriendVisitHelper.Visit(nextUid);

			Close();
		}

		public void OnPressBuyCountObject()
		{
			if (toolTip == null)
				return;

			// A press shows the tooltip anchored to the buy count object, and a release hides it.
			toolTip.SetTarget(this.buyCountObject, L.Get("RoadsideShop.Info"), string.Empty, false);
			toolTip.SetOffsetX(0.45f);
		}

		public void OnReleaseBuyCountObject()
		{
			if (toolTip == null)
				return;

			toolTip.SetTarget(null, null, string.Empty, true);
		}

		public void SetFakeData(UserShopModel data)
		{
			fakeData = data;
		}
	}
}
