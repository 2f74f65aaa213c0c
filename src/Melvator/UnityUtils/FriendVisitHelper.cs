/*
 * Moves the player to a friend's farm. A static Visit call starts the move by creating a temporary
 * GameObject that carries this component and survives scene loads. Visiting fetches the friend's
 * data in parallel while showing the cloud transition, then waits on the static isFriendFetched
 * flag. After that it rebuilds the farm, or, if the fetch failed, restores touch input. The static
 * isTryingVisit flag allows only one visit at a time. The temporary object destroys itself when
 * either path ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator;
using Melvator.GameAction;
using Melvator.Action;
using Melvator.GameEvent;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.UI.Medium;
using Melvator.UI.small;
using Melvator.UnityUtils;

namespace Melvator.UnityUtils {
	public class FriendVisitHelper : MonoBehaviour {
		/// <summary>
		/// The three flags are static, so every helper instance and both coroutines share them.
		/// </summary>
		static bool isFriendFetched = false;

		static bool isFriendFetchFailed = false;

		static bool isTryingVisit = false;

		/// <summary>
		/// Steps backward through Follows with wraparound. For example, with [A, B, C]: visiting A
		/// gives C, visiting B gives A, and a uid not in the list gives A. A single friend returns
		/// that friend.
		/// </summary>
		public static string PrevUid {
			get {
				List<string> friends = User.Instance.Follows;
				int friendCount = friends.Count;
				int index = friends.IndexOf(User.Instance.VisitingUserId);
				if (friends.Count == 1) {
					return friends[0];
				} else if (index == -1) {
					return friends[0];
				} else if (index == 0) {
					return friends[friendCount - 1];
				} else if (index == friendCount - 1) {
					return friends[index - 1];
				} else {
					return friends[index - 1];
				}
			}
		}

		/// <summary>
		/// Steps forward with wraparound. With [A, B, C]: visiting C gives A, and a uid not in the
		/// list gives B.
		/// </summary>
		public static string NextUid {
			get {
				List<string> friends = User.Instance.Follows;
				int friendCount = friends.Count;
				int index = friends.IndexOf(User.Instance.VisitingUserId);
				if (friends.Count == 1) {
					return friends[0];
				} else if (index == -1) {
					return friends[1];
				} else if (index == 0) {
					return friends[index + 1];
				} else if (index == friendCount - 1) {
					return friends[0];
				} else {
					return friends[index + 1];
				}
			}
		}

		public static void Visit(string friendUid) {
			Visit(friendUid, false);
		}

		/// <summary>
		/// Returns false without doing anything when the uid is the player's own or a visit is
		/// already running. Otherwise it disables farm and camera touch and starts the visit.
		/// </summary>
		public static bool Visit(string friendUid,bool openRoadSideShop) {
			if (friendUid == User.Instance.UserId) {
				return false;
			}

			if (isTryingVisit) {
				return false;
			}

			isTryingVisit = true;

			Farm.Farm.Instance.IsTouchable = false;
			MainCamera.Instance.IsTouchable = false;

			GameObject obj = new GameObject("FriendVisitHelper");
			FriendVisitHelper instance = obj.AddComponent<FriendVisitHelper>();
			instance.VisitFriend(friendUid, openRoadSideShop);

			return true;
		}

		void Awake() {
			// Keeps the helper alive across scene loads until Visiting destroys it.
			DontDestroyOnLoad(gameObject);
		}

		protected void VisitFriend(string friendUid, bool openRoadSideShop) {
			Farm.Farm.Instance.IsMovingToOtherFarm = true;

			StartCoroutine(Visiting(friendUid, openRoadSideShop));
		}

		protected IEnumerator Visiting(string friendUid, bool openRoadSideShop) {
			UIManager.Instance.CloseAll();

			// FetchFriendAsync runs up to its first yield at this call, so both flags are reset
			// before the loop below checks them.
			StartCoroutine(FetchFriendAsync(friendUid));

			VisitClouds.Create(false);
			VisitClouds.Close(true);

			VisitClouds.ShowTip();
			VisitClouds.SetActiveLoadingPercent(true);

			yield return new WaitForSeconds(1f);

			VisitClouds.ProgressLoadingPercent(10);

			// Polls once per frame. Both delegates of the fetch set isFriendFetched, so the loop
			// ends on success and on failure.
			while (!isFriendFetched) {// Wait until VisitingUserId is set
				yield return null;
			}

			// On failure, touch and the visit lock are restored here. The failure delegate has
			// already reopened the clouds.
			if (isFriendFetchFailed) {
				Farm.Farm.Instance.IsMovingToOtherFarm = false;
				Farm.Farm.Instance.IsTouchable = true;
				MainCamera.Instance.IsTouchable = true;
				isTryingVisit = false;
				Destroy(gameObject);
				yield break;
			}

			VisitClouds.ProgressLoadingPercent(30);

			// Order matters: the current farm's objects are removed, the switch event fires, the
			// visited farm is rendered, and only then is it loaded.
			Farm.Farm.Instance.RemoveObjects();

			VisitClouds.ProgressLoadingPercent(35);

			GameEvent.GameEvent.OnSwitchFarm(null, null);

			VisitClouds.ProgressLoadingPercent(50);

			yield return StartCoroutine(Farm.Farm.Instance.RenderObjects(false, null));

			VisitClouds.ProgressLoadingPercent(100);
			
			Farm.Farm.Instance.Load(openRoadSideShop);

			if (openRoadSideShop) {
				RoadSideShopUI ui = UIManager.Instance.Open<RoadSideShopUI>();
				if (null != ui) {
					ui.Show();
				}
			}

			isTryingVisit = false;

			Destroy(gameObject);
		}

		/// <summary>
		/// Fills User.Instance with the friend's farm data. The UserSchema is built from the
		/// response, and VisitingUserId is set to the requested uid.
		/// </summary>
		IEnumerator FetchFriendAsync(string friendUid) {
			isFriendFetched = false;
			isFriendFetchFailed = false;

			User user = User.Instance;
			FetchFriendAction action = new FetchFriendAction(user.Context, friendUid);

			ActionHelper<ResponseFriend> helper = new ActionHelper<ResponseFriend>(action, false, false);
			yield return helper.StartCoroutine(
				delegate(ResponseFriend response) {
					user.VisitingUser = new UserSchema() {
						UserId = action.FriendUserId,
						Achievement = response.Achievement,
						Area = response.area,
						BoardQuest = response.boardQuest,
						Facility = response.facility,
						NpcQuest = response.NpcQuest,
						Obstacles = response.Obstacles,
						Qltons = response.Qltons,
						Info = response.userInfo,
						Warehouse = response.warehouse,
						AdvQuest = response.AdvQuest,
						LastLoginTime = response.LastLoginTime,
						AdvDockRepiarIsComplete = response.AdvDockRepiarIsComplete
					};

					user.VisitingUserId = friendUid;
					user.VisitingUserReceivedHappySeconds = response.ReceivedHappySeconds;

					if(user.VisitingUserShop == null) {
						user.VisitingUserShop = new Dictionary<int, UserShopModel>();
					}

					// The shop dictionary is created once and then cleared on each visit.
					user.VisitingUserShop.Clear();

					user.VisitingHelpRequest(response.HelpRequests);
					user.UpdateUserShopIndicator(response.UserShop);
					user.UpdateHappySecondsReceived(response.MyHappySeconds);

					if(user.VisitingUserInfo != null) {
						user.VisitingUserInfo.Clear();
					}

					user.VisitingUserInfo = response.VisitingUserInfo;

					UIManager.Instance.HideIndicator();

					// The flag is set before the NPC override below, but the waiting loop cannot
					// resume until this delegate returns.
					isFriendFetched = true;

					// For an NPC, the level, name, comment and profile URL from the cached
					// UserInfo entry replace those in the fetched info.
					if (user.IsVisitingNpc && user.UserInfo.ContainsKey(user.VisitingUserId)) {
						Struct.UserPartInfo friendUserInfo = user.UserInfo[user.VisitingUserId];
						UserInfoModel info = user.VisitingUser.Info;	
						info.Level = friendUserInfo.Level;
						info.Name = friendUserInfo.Name;
						info.Comment = friendUserInfo.Comment;
						info.ProfileUrl = friendUserInfo.ProfileUrl;
					}

					return true;
				},
				delegate(ResponseFriend response) {
					UIManager.Instance.HideIndicator();
			
					isFriendFetched = true;
			
					isFriendFetchFailed = true;
					VisitClouds.Create(true);
					VisitClouds.Open(false, true);

					return false;
				}, false);
	
		}
	}
}
