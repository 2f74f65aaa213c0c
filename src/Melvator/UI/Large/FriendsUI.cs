/*
 * Runs a tabbed friends screen in which each FriendsUITab value is used directly as an index into
 * the tab toggles, the ScrollList per tab and the child panels under contents. Start builds those
 * lists and binds slot callbacks, then Init refreshes the titles and the new-follower badge and
 * calls SelectTab. Init runs once after Start and again on each later OnEnable. SelectTab shows
 * one panel and fills it from User.Instance caches or from server requests made through
 * ActionHelper; rows are kept in CurrentList and drawn two per row by InitSlotPairCoroutine.
 * Follow and Unfollow update User.Instance.Follows, while invite filtering, friend search and
 * buying Happy Seconds visits share the same panels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melvator;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Response;
using Melvator.Social;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;

namespace Melvator.UI.Large
{
	public class FriendsUI : ReusableUI
	{
		public GameObject normalTitle;
		public GameObject unfollowModeTitle;
		public UILabel FollowerNum;
		public UILabel FollowNum;
		public UIGrid tabGrid;
		public GameObject contents;
		public UILabel labelNewFollowerCount;
		public UILabel labelSearch;
		public UILabel LabelSearchCode;

		public UILabel labelHappySeconds;
		public UIButton btnHappySecondsBuy;

		public GameObject	TabSocialInvite;
		public GameObject	ContainerSocial;
		public UILabel		LabelNoSocialList;
		public List<InviteRewardSlot> SocialInviteRewards;
		public UIGrid		SocialInviteRewardGrid;
		public UILabel		LabelSocialInviteRewardTitle;
		public UILabel		LabelSocialInviteRewardDesc;
		public UISprite		SocialProgressBorder;
		public UISprite		SocialProgressbar;
		public UIInput		SocialInputKeyword;
		public GameObject	SocialTabConnectedContainer;
		public GameObject	SocialTabDisconnectedContainer;

		/// <summary>
		/// Captured in Start from the label's original tint, so UpdateHappySecondsLabel can restore
		/// it or embed it as an inline hex color.
		/// </summary>
		Color							labelColor;
		/// <summary>
		/// Toggles in grid order; a toggle's position must equal its FriendsUITab value, because
		/// OnToggleTab converts the index straight to the enum.
		/// </summary>
		List<UIToggle>					tabs;
		FriendsUITab					currentTab;
		/// <summary>
		/// One ScrollList per content panel, indexed by FriendsUITab; Start and ClearList address
		/// entries 0 to 6, so at least seven are expected.
		/// </summary>
		List<ScrollList>				lists;
		public List<UserPartInfo>		CurrentList { get; private set; }
		public List<UserPartInfo>		RecommendList { get; private set; }
		/// <summary>
		/// Static, so it is shared by every instance; SelectTab clears it when the follower tab
		/// opens while the new-follower badge is already hidden.
		/// </summary>
		public static List<UserPartInfo> NewUserFollowerList = new List<UserPartInfo>(); // 새로운 친구요청
		public List<UserPartInfo>		SearchList { get; private set; }
		/// <summary>
		/// Filtered view of SocialFriends.Instance.friends that FindByKeyword rebuilds;
		/// InitSocialSlot reads it by row index and UpdateSocialInviteList uses its count as the
		/// row total.
		/// </summary>
		List<SocialFriends.Friend>		socialFriends;

		/// <summary>
		/// Set at the end of the first Init. Until then OnEnable does nothing, SelectTab only
		/// records startTab, and OnBackBtn ignores the back button.
		/// </summary>
		bool							isAllocComplete;
		/// <summary>
		/// Last row count passed to the list by ShowPairList; in the Recommend tab the row at
		/// rowCount - 1 is reserved for the More button.
		/// </summary>
		int								rowCount;
		GameObject						currentContent;
		/// <summary>
		/// True while Init is running; TapAllHide polls it so that it hides tabs only after Init
		/// has finished.
		/// </summary>
		bool							InitLock;
		FriendsUITab					startTab;
		/// <summary>
		/// Stays null until the social SDK friend list has been fetched once; LoadRecommendList
		/// sends it with every recommend request.
		/// </summary>
		List<string>					friendUids;
		bool							loadFriendFinished;
		/// <summary>
		/// Set by ShowUnfollowMode and reset on each OnEnable; it switches the title and sorts the
		/// follow list by oldest login instead of by social score.
		/// </summary>
		public bool						UnfollowMode { get; private set; }

		/// <summary>
		/// Hides every tab button and forces the Follow tab. If the screen is not yet allocated,
		/// SelectTab only stores Follow as the start tab.
		/// </summary>
		public void ShowUnfollowMode()
		{
			StartCoroutine( TapAllHide() );
			UnfollowMode = true;
			SelectTab( FriendsUITab.Follow );
		}

		IEnumerator TapAllHide()
		{
			// Waits until any running Init has finished, so the hidden state is applied after
			// Init's own grid reposition and tab selection.
			while(InitLock)
				yield return null;

			var count = tabGrid.transform.childCount;
			for( var i = 0; i < count ; i++ )
			{
				var child = tabGrid.transform.GetChild( i );
				if (child != null)
					child.gameObject.SetActive( false );
			}

			tabGrid.Reposition();
		}

		/// <summary>
		/// Each tab child's GameObject name must be the exact name of a FriendsUITab value, because
		/// Enum.Parse throws on any other name. For example, TabFilter(Follow, Search) leaves only
		/// the children named "Follow" and "Search" active. With no arguments, every tab is shown
		/// again.
		/// </summary>
		public void TabFilter( params FriendsUITab[] enableTabs )
		{
			if (enableTabs.Length > 0 )
			{
				var list = new List<FriendsUITab>( enableTabs );
				for (int i = 0, size = tabGrid.transform.childCount; i < size ; ++i )
				{
					var child = tabGrid.transform.GetChild( i );
					child.gameObject.SetActive( list.Contains( (FriendsUITab)Enum.Parse( typeof(FriendsUITab), child.name ) ) );
				}
			}
			else
			{
				for( var i = 0; i < tabGrid.transform.childCount; ++i )
				{
					var child = tabGrid.transform.GetChild( i );
					child.gameObject.SetActive( true );
				}
			}

			tabGrid.Reposition();
		}

		/// <summary>
		/// The first enable happens before Start has allocated anything, so it is skipped. Later
		/// re-enables reset the tab filter and unfollow mode, then rerun Init to reload the current
		/// tab.
		/// </summary>
		void OnEnable()
		{
			if (!isAllocComplete)
				return;

			TabFilter();
			UnfollowMode = false;
			StartCoroutine( Init() );
		}

		public void Close()
		{
			UIManager.Instance.Close(this, string.Empty);
		}

		/// <summary>
		/// Gathers the toggles and lists, binds a slot initializer for each tab index, then waits
		/// one frame before running Init.
		/// </summary>
		IEnumerator Start()
		{
			tabs = new List<UIToggle>( tabGrid.GetComponentsInChildren<UIToggle>( false ) );
			lists = new List< ScrollList>( contents.GetComponentsInChildren<ScrollList>( true ) );
			labelColor = labelHappySeconds.color;
			
			// Every panel is made active here; SelectTab later leaves only the current panel
			// active.
			for( int i = 0; i < contents.transform.childCount; ++i )
			{
				var content = contents.transform.GetChild( i );
				content.gameObject.SetActive( true );
			}
			
			// Indexes follow FriendsUITab: index 2 (Help) uses help slots, index 5 (social invite)
			// uses social slots and is bound only when the invite feature is open, and the rest
			// use two-user pair slots.
			lists[0].Init( 0, InitSlotPair );
			lists[1].Init( 0, InitSlotPair );
			lists[2].Init( 0, InitHelpSlot );
			lists[3].Init( 0, InitSlotPair );
			lists[4].Init( 0, InitSlotPair );
			if (SystemOption.OpenInviteFeature)
				lists[5].Init( 0, InitSocialSlot );
			lists[6].Init( 0, InitSlotPair );
			
			// Marks that nothing is selected yet, so the first Init selects startTab rather than
			// reselecting.
			currentTab = FriendsUITab.None;
			
			yield return null;
			
			StartCoroutine( Init() );
		}
		
		/// <summary>
		/// The new-follower badge compares the server follower count with the count PlayerPrefs
		/// stored under "&lt;UserId&gt;.FollowersCount" on the previous open. For example, a stored
		/// 5 and a current 8 show 3. The stored value is then overwritten, so each increase is
		/// badged only once.
		/// </summary>
		IEnumerator Init()
		{
			InitLock = true;
			// Defers one frame so the tab and panel setup from Start or OnEnable is in place
			// first.
			yield return null;
			
			normalTitle.SetActive( !UnfollowMode );
			unfollowModeTitle.SetActive( UnfollowMode );
			if (TabSocialInvite != null)
				TabSocialInvite.SetActive( SystemOption.OpenInviteFeature );
			
			tabGrid.Reposition();
			
			var followersCount = PlayerPrefs.GetInt(string.Format("{0}.FollowersCount", User.Instance.UserId), 0);
			if (User.Instance.FollowerCount > followersCount)
			{
				labelNewFollowerCount.text = string.Format("{0}", User.Instance.FollowerCount - followersCount );
				labelNewFollowerCount.gameObject.SetActive( true );
			}
			else
			{
				FarmUI.Instance.newFriend.SetActive( false );
				labelNewFollowerCount.gameObject.SetActive( false );
			}
			

			PlayerPrefs.SetInt( string.Format("{0}.FollowersCount", User.Instance.UserId), User.Instance.FollowerCount );
			PlayerPrefs.Save();

			Tutorial.Tutorial.Instance.CheckFollowTutorial();

			isAllocComplete = true;

			// The first run applies any tab requested before allocation; later runs reselect the
			// same tab, which reloads its data.
			if (currentTab == FriendsUITab.None)
				SelectTab( startTab );
			else
				SelectTab( currentTab );
			
			InitLock = false;
		}

		/// <summary>
		/// Empties all seven lists; used before showing search results so that no other tab's rows
		/// remain.
		/// </summary>
		public void ClearList()
		{
			for( int i = 0; i <= 6; ++i )
			{
				lists[ i ].UpdateData( 0 );
			}
		}

		/// <summary>
		/// Before allocation the tab is only remembered. On a change, the enum value picks the
		/// toggle and the panel; values past the toggle count are ignored. The data switch below
		/// runs even when the tab is unchanged, so reselecting a tab refreshes it.
		/// </summary>
		public void SelectTab( FriendsUITab tab )
		{
			if (!isAllocComplete)
			{
				startTab = tab;
				return;
			}

			if (tab != currentTab)
			{
				if (tabs.Count <= (int)tab)
					return;

				currentTab = tab;
				tabs[(int)tab].value = true;
				
				for( var i = 0; i < contents.transform.childCount; i++ )
				{
					var content = contents.transform.GetChild( i );
					content.gameObject.SetActive( i == (int)tab );
					
					if (i == (int)tab)
					{
						currentContent = content.gameObject;
						
						// "Default" is the panel's empty-state view; it is hidden here, and each
						// loader shows it again when there is nothing to list.
						var indicator = currentContent.transform.Find("Default");
						if (null != indicator)
							indicator.gameObject.SetActive( false );
					}
				}
			}
			
			switch( currentTab )
			{
				case FriendsUITab.Follow:
					UpdateFollowCount();
					ShowPairList( User.Instance.Follows );
					break;
				case FriendsUITab.Follower:
					FarmUI.Instance.newFriend.SetActive(false);
					FollowerNum.text = string.Format("{0}", L.Format("FriendsUITab.Follower", User.Instance.FollowerCount ) );
					ShowFollowerList();
					
					// Cleared only when Init found no new followers, that is, when the badge was
					// already hidden before this tab was opened.
					if (NewUserFollowerList != null && labelNewFollowerCount.gameObject.activeSelf == false)
						NewUserFollowerList.Clear();

					// Uses a separate key, "<UserId>:FollowerNewCount", written as zero here and
					// not the ".FollowersCount" key that Init uses.
					var followerNewCountKey = string.Format("{0}:FollowerNewCount", User.Instance.UserId);
					PlayerPrefs.SetInt( followerNewCountKey, 0 );
					PlayerPrefs.Save();

					labelNewFollowerCount.gameObject.SetActive(false);
					break;
				case FriendsUITab.Help:
					LoadHelpList();
					break;
				case FriendsUITab.VisitedUser:
					LoadVisitedUserList();
					break;
				case FriendsUITab.Recommend:
					StartCoroutine(LoadRecommendList(false));
					break;
				// Nothing is loaded here; the invite list is filled by UpdateSocialInviteList and
				// FindByKeyword.
				case FriendsUITab.SocialInvite:
					break;
				case FriendsUITab.Search:
					ShowSearch();
					break;
			}
		}

		/// <summary>
		/// Only updates while the Follow tab is current. The limit comes from the
		/// "SocialMaxFollowCount" setting, with 10 as the default, and int.Parse throws on a
		/// non-numeric value. For example, 7 follows and a limit of 30 show the localized 7
		/// followed by "/30".
		/// </summary>
		void UpdateFollowCount()
		{
			if (FriendsUITab.Follow != currentTab)
				return;

			SettingData pair;
			var maxFollowCount = 10;
			if (ConstData.Instance.Setting.TryGetValue( "SocialMaxFollowCount", out pair ))
			{
				maxFollowCount = int.Parse( pair.Value );
			}
			
			FollowNum.text = string.Format( "{0}/{1}", L.Format("FriendsUITab.Follow", User.Instance.Follows.Count), maxFollowCount );
			UpdateHappySecondsLabel();
		}

		/// <summary>
		/// Calls UpdateVisitCount first so that VisitRemains is current. The label is hidden below
		/// the "HappySecondsUnlockLevel" setting (default 5), and the buy button appears only once
		/// no visits remain.
		/// </summary>
		public void UpdateHappySecondsLabel()
		{
			var hsObj = HappySecondsObject.Instance;
			hsObj.UpdateVisitCount();

			if (null != labelHappySeconds)
			{
				if (hsObj.VisitRemains > 0)
				{
					labelHappySeconds.text = L.Format("FriendsUI.HappySecondsCount", hsObj.VisitRemains, hsObj.VisitLimit);
					labelHappySeconds.color = labelColor;
				}
				else
				{
					// With no visits left, the zero is wrapped in an NGUI red tag and the whole
					// text in the original color as hex. The label tint is set to white so the
					// inline tags decide the colors, for example "[RRGGBB]... [FF0000]0[-] ...
					// 5[-]".
					var format = L.Format("FriendsUI.HappySecondsCount", "[FF0000]0[-]", hsObj.VisitLimit);
					var color = ColorUtility.ToHtmlStringRGB(labelColor);
					format = string.Format("[{0}]{1}[-]", color, format);
					labelHappySeconds.text = format;
					labelHappySeconds.color = Color.white;
				}
			
				var needLevel = SettingData.GetSettingValueAsInteger("HappySecondsUnlockLevel", 5);
				labelHappySeconds.gameObject.SetActive(needLevel <= User.Instance.Info.Level);
			}

			if (null != btnHappySecondsBuy)
			{
				btnHappySecondsBuy.gameObject.SetActive( hsObj.VisitRemains <= 0 );
			}
		}

		/// <summary>
		/// Plays the tab sound and maps the toggle's position in tabs to the FriendsUITab value.
		/// </summary>
		public void OnToggleTab( GameObject go )
		{
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (null == toggle)
				return;

			SoundManager.Instance.PlaySound( "tab_change.ogg", SoundType.E_EFFECT_TYPE );

			SelectTab( (FriendsUITab)tabs.IndexOf( toggle ) );
		}

		public void OnToggleTabToFollow()
		{
			SelectTab( FriendsUITab.Follow );
		}

		public void OnToggleTabToRecommend()
		{
			SelectTab( FriendsUITab.Recommend );
		}

		public void OnToggleTabToSearch()
		{
			SelectTab( FriendsUITab.Search );
		}

		/// <summary>
		/// Only Recommend handles More: it drops the cached list so LoadRecommendList fetches a new
		/// batch, sending the ids already recommended.
		/// </summary>
		public void OnClickMoreView()
		{
			switch( currentTab )
			{
				case FriendsUITab.Recommend:
					RecommendList.Clear();
					StartCoroutine(LoadRecommendList(true));
					break;
			}
		}

//------------------------------------------------------------------------------
		public IEnumerator Follow(string userId, EventDelegate onSuccess)
		{
			SettingData pair;
			var maxFollowCount = 10;
			if (ConstData.Instance.Setting.TryGetValue( "SocialMaxFollowCount", out pair ))
			{
				maxFollowCount = int.Parse( pair.Value );
			}
			
			if (maxFollowCount <= User.Instance.Follows.Count)
			{
				var ui = UIManager.Instance.Open<AlertUI>();
				if (ui != null)
				{
					ui.Show(
						L.Get( "FollowMaxError", true ),
						new EventDelegate(OnToggleTabToFollow) );
				}
				yield break;
			}
			
			var loader = new ActionHelper<ResponseFollowChange>(new GameAction.Friend.FriendFollowAction(User.Instance.Context, userId) { GameObject = gameObject }, false, false);
			yield return loader.StartCoroutine( response =>
			{
				 
				var a_user = User.Instance; 
				var updateFriendUserId = response.UpdateFriendUserId;
				if (!string.IsNullOrEmpty(updateFriendUserId))
				{
					if (a_user.Follows == null)
					{
						a_user.Follows = new List<string>();
					}
					if (!a_user.Follows.Contains(updateFriendUserId))
					{
						a_user.Follows.Add(updateFriendUserId);
					}
					if (response.UpdateUserPartInfo != null)
					{
						a_user.UserInfo[updateFriendUserId] = response.UpdateUserPartInfo;
					}
				}
				 
				var row = CurrentList.Find( x => x.UserId == userId );
				if (row != null) 
				{ 
					User.Instance.UserInfo[row.UserId] = row; 
				} 
				UpdateFollowCount();
						
				if (onSuccess != null)
					onSuccess.Execute();
					
				return true;
			},
			response =>{
				// A FollowCountMax result shows the same alert as the local check and returns
				// true; any other failure returns false.
				if (response.Result == ResultType.FollowCountMax)
				{
					var ui = UIManager.Instance.Open<AlertUI>();
					if (ui != null)
					{
						ui.Show(
							L.Get( "FollowMaxError", true ),
							new EventDelegate(OnToggleTabToFollow) );
					}
						
					return true;
				}
				return false;
			});
			
		}
		
		/// <summary>
		/// A friend linked to any entry in User.Instance.HappySeconds cannot be unfollowed. An
		/// error is shown, but onSuccess still runs after one frame so the caller can continue.
		/// </summary>
		public IEnumerator Unfollow(string uid, EventDelegate onSuccess)
		{
			var didHappySeconds = false;
			foreach(var pair in User.Instance.HappySeconds)
			{
				if (pair.Value.FriendUserId == uid)
				{
					didHappySeconds = true;
					break;
				}
			}

			if (didHappySeconds)
			{
				CommonUI.Show( string.Empty, L.Get( "Error.UnfollowHappySeconds", true ) );
				yield return null;

				if (onSuccess != null)
					onSuccess.Execute();

				yield break;
			}


			var helper = new ActionHelper<ResponseFollowChange>(new GameAction.Friend.FriendUnfollowAction(User.Instance.Context, uid) { GameObject = gameObject }, false, false);
			yield return helper.StartCoroutine(response =>
			{
				var user = User.Instance;
				var updateFriendUserId = response.UpdateFriendUserId;
				if (!string.IsNullOrEmpty(updateFriendUserId)
					&& user.Follows != null
					&& user.Follows.Contains(updateFriendUserId))
				{
					user.Follows.Remove(updateFriendUserId);
				}
				// If the user is not in CurrentList, the handler returns false without refreshing
				// the count or running onSuccess, although Follows has already been updated.
				var row = CurrentList.Find( x => x.UserId == uid );
				if (row == null)
					return false;
				
				UpdateFollowCount();
				
				if (onSuccess != null)
					onSuccess.Execute();
				
				return true;
			}
			, response =>
			{
				if (response.Result == ResultType.NotClearedHappySeconds)
				{
					CommonUI.Show( string.Empty, L.Get( "Error.UnfollowHappySeconds", true ) );
				}
				else
				{
					CommonUI.Show("Error", response.Result.ToString());
				}

				// onSuccess runs on failure as well, so callers are always called back.
				if (onSuccess != null)
					onSuccess.Execute();

				return false;
			});
		}

		/// <summary>
		/// Builds the follower list from cached UserInfo, skipping ids with no cached entry, and
		/// sorts it by LastLoginTime descending, most recent first.
		/// </summary>
		void ShowFollowerList()
		{
			var temp = User.Instance.UserInfo;
			var list = new List<UserPartInfo>();
			
			for(int i = 0, size = User.Instance.Followers.Count; i < size; ++i)
			{
				if (temp.ContainsKey(User.Instance.Followers[i]))
				{
					list.Add(temp[User.Instance.Followers[i]]);
				}
			}
			list.Sort((x, y) => y.LastLoginTime.CompareTo(x.LastLoginTime) );
			ShowPairList( list );
		}
		
		/// <summary>
		/// Resolves ids through User.Instance.UserInfo and silently drops unknown ones. Unfollow
		/// mode sorts by oldest login first; otherwise the list is sorted by social score.
		/// </summary>
		public void ShowPairList( List<string> list )
		{
			var temp = User.Instance.UserInfo;
			if (list == null || temp == null)
				return;
			
			var listUsr = new List<UserPartInfo>();
			for(int i = 0, size = list.Count; i < size; ++i)
			{
				if (temp.ContainsKey(list[i]))
					listUsr.Add(temp[list[i]]);
			}

			if (UnfollowMode)
			{
				listUsr.Sort( SortByLoginTime );
			}
			else
			{
				listUsr.Sort( SortBySocialScore );
			}

			ShowPairList( listUsr );
		}


		/// <summary>
		/// An empty or null list shows the empty view and clears the tab's list but leaves
		/// CurrentList unchanged. In Recommend, one extra slot is added when there is no Facebook
		/// login or the account is a guest, and one extra row is added for More. For example, 5
		/// users with no login give 6 slots, Ceil(6/2) = 3 rows, plus 1, for 4 rows.
		/// </summary>
		public void ShowPairList( List<UserPartInfo> list, bool isSearched = false )
		{
			var hasItem = (null != list && list.Count > 0);

			var indicator = currentContent.transform.Find("Default");
			if (null != indicator)
			{
				indicator.gameObject.SetActive( false == hasItem );
				if (isSearched && !hasItem)
				{
					var label = indicator.GetComponentInChildren<UILabel>();
					if (null != label)
						label.text = L.Get("NoSearchResult", true);
				}
			}

			if (!hasItem)
			{
				lists[(int)currentTab].UpdateData(0);
				return;
			}
			
			CurrentList = list;
			var slotCount = list.Count;
			if (currentTab == FriendsUITab.Recommend && !(SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn() && User.Instance.SocialInfo.SocialType != SocialType.GUEST))
				slotCount++;
			rowCount = (int)Mathf.Ceil( (float)slotCount / 2f );
			if (currentTab == FriendsUITab.Recommend)
				rowCount++;
			
			lists[(int)currentTab].UpdateData(rowCount);
		}
		
		/// <summary>
		/// Row callback from ScrollList; the fill is deferred to a coroutine so the row is first
		/// cleared and then filled a frame later.
		/// </summary>
		void InitSlotPair(ScrollListItem item, int index)
		{
			StartCoroutine(InitSlotPairCoroutine(item, index));
		}
		
		/// <summary>
		/// Each row shows list[index*2] on the left and the next entry on the right. Without a
		/// Facebook login, Recommend shifts by -1 so that row 0's left side holds the connect slot.
		/// For example, row 0 shows entry 0 on the right, and row 1 shows entries 1 and 2. Null
		/// entries or entries out of range leave that side hidden.
		/// </summary>
		IEnumerator InitSlotPairCoroutine(ScrollListItem item, int index)
		{
			var slot = item as FriendsSlotPair;
			if (item == null || slot == null)
			{
				Log.Logger.Instance.LogWarningFormat("InitSlotPairCoroutine", "item == null || slot == null index: {0}", index);
				yield break;
			}
			var list = CurrentList;
			if (list == null)
			{
				slot.gameObject.SetActive(false);
				Log.Logger.Instance.LogWarningFormat("InitSlotPairCoroutine", "list == null index: {0}", index);
				yield break;
			}
			
			slot.Left.gameObject.SetActive(false);
			slot.Right.gameObject.SetActive(false);
			slot.BtnMore.gameObject.SetActive(false);
			if (slot.LeftFacebook != null)
				slot.LeftFacebook.SetActive(false);
			
			yield return null;
			
			// The last Recommend row, the extra row added by ShowPairList, holds only the More
			// button.
			if (currentTab == FriendsUITab.Recommend && rowCount - 1 == index)
			{
				slot.BtnMore.gameObject.SetActive(true);
				yield break;
			}
			
			var indexOffset = 0;
			var facebookLogin = (SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn()) && (User.Instance.SocialInfo.SocialType != SocialType.GUEST);
			
			if (currentTab == FriendsUITab.Recommend && !facebookLogin && slot.LeftFacebook != null)
			{
				indexOffset = -1;
				if (index == 0)
				{
					slot.LeftFacebook.SetActive(true);
				}
			}
			
			var leftIndex = index * 2 + indexOffset;
			var left = (0 <= leftIndex) && list.Count > leftIndex && null!=list[leftIndex];
			slot.Left.gameObject.SetActive(left);
			if (left)
			{
				slot.Left.Init(this, list[leftIndex], currentTab);
			}
			
			var rightIndex = leftIndex + 1;
			var right = (0 <= rightIndex) && list.Count > rightIndex && null != list[rightIndex];
			slot.Right.gameObject.SetActive(right);
			if (right)
			{
				slot.Right.Init(this, list[rightIndex], currentTab);
			}
		}

		/// <summary>
		/// Row index maps directly into socialFriends, whose count was given to the list.
		/// </summary>
		void InitSocialSlot( ScrollListItem item, int index )
		{
			var slot = item as FriendsFacebookSlot;
			SocialFriends.Friend friend = socialFriends[index];
			slot.Init( this, friend );
		}
//------------------------------------------------------------------------------

		int SortBySocialScore(UserPartInfo x, UserPartInfo y)
		{
			if (ConstData.Instance.FarmNpc.ContainsKey(x.UserId) || ConstData.Instance.FarmNpc.ContainsKey(y.UserId))
				return SortByLoginTime(x, y);

			SocialScore xScore = null, yScore = null;

			if (!string.IsNullOrEmpty(x.UserId))
				User.Instance.SocialScores.TryGetValue(x.UserId, out xScore);

			if (!string.IsNullOrEmpty(y.UserId))
				User.Instance.SocialScores.TryGetValue(y.UserId, out yScore);

			var xNum = (xScore != null) ? xScore.Score : 0;
			var yNum = (yScore != null) ? yScore.Score : 0;

			if (xNum == yNum)
				return SortByLoginTime(x, y);

			return (xNum > yNum) ? -1 : 1;
		}

		/// <summary>
		/// Ascending order: the earlier LastLoginTime sorts first.
		/// </summary>
		int SortByLoginTime(UserPartInfo x, UserPartInfo y)
		{
			return x.LastLoginTime.CompareTo(y.LastLoginTime);
		}

		void ShowRecordList()
		{
		}
		
		void InitRecordSlot(ScrollListItem item, int index)
		{
		}

		/// <summary>
		/// First trims the cached help list to users whose FriendNeedHelpRequest flag is still
		/// true. A non-empty cache is reused if it was fetched within
		/// "RefreshFriendFetchHelpRequest" seconds (default 300); for example, a fetch at 1000 and
		/// now 1200 give 200 &lt; 300, so it is reused. An empty cache always triggers a fetch.
		/// </summary>
		void LoadHelpList()
		{
			var defaultView = currentContent.transform.Find("Default");
			if (null != User.Instance.FriendHelpList && User.Instance.FriendHelpList.Count > 0)
			{
				var stillNeedHelpList = User.Instance.FriendNeedHelpRequest
					.Where(x => x.Value)
					.ToDictionary(y => y.Key, y => y.Value)
					.Keys.ToList();

				User.Instance.FriendHelpList = User.Instance.FriendHelpList.Where(x => stillNeedHelpList.Contains(x.UserId)).ToList();
			}

			// cache first. if it is valid...
			if (null != User.Instance.FriendHelpList && User.Instance.FriendHelpList.Count > 0)
			{
				var timestamp = Timer.GetTimestamp();

				long lastFetchHelpRequest = 0;
				var lastFetchHelpRequestString = PlayerPrefs.GetString(string.Format("{0}.FetchHelpRequest", User.Instance.UserId), "0");
				if (long.TryParse(lastFetchHelpRequestString, out lastFetchHelpRequest))
				{
					var limitSeconds = SettingData.GetSettingValueAsInteger("RefreshFriendFetchHelpRequest", 300);
					if (timestamp - lastFetchHelpRequest < limitSeconds)
					{
						lists[(int)currentTab].UpdateData(User.Instance.FriendHelpList.Count);
						if (null != defaultView)
							defaultView.gameObject.SetActive(User.Instance.FriendHelpList.Count == 0);
					
						return;
					}
				}
			}

			UIManager.Instance.ShowIndicator();
			
			var loader = new ActionHelper<ResponseHelpUserPartInfoList>(new GameAction.Friend.FriendFetchHelpRequestAction(User.Instance.Context) { GameObject = gameObject }, false, false);
			loader.StartCoroutine(response => 
			{
				UIManager.Instance.HideIndicator();
				
				// If the user switched tabs during the request, the result is discarded and
				// neither the cache nor the timestamp is updated.
				if (currentTab != FriendsUITab.Help)
					return true;
				
				var list = response.FollowList;
				if (list == null)
					list = new List<UserPartInfo>();
				
				list.Sort(SortBySocialScore);
				
				User.Instance.FriendHelpList = new List<UserPartInfo>();
				User.Instance.FriendHelpList.AddRange( list );
				
				
				if (null == User.Instance.FriendNeedHelpRequest)
				{
					User.Instance.FriendNeedHelpRequest = new Dictionary<string, bool>();
				}
				else
				{
					// Keeps only flags for users still followed or following, then marks each
					// fetched helper true, so the next cache pass keeps them.
					var temp = new Dictionary<string, bool>(User.Instance.FriendNeedHelpRequest);
					User.Instance.FriendNeedHelpRequest = temp
						.Where( x => User.Instance.Follows.Contains(x.Key) || User.Instance.Followers.Contains(x.Key) )
						.ToDictionary(item=>item.Key, item=>item.Value);
				}
				
				foreach(var pair in User.Instance.FriendHelpList)
				{
					User.Instance.FriendNeedHelpRequest[pair.UserId] = true;
				}
				
				lists[(int)currentTab].UpdateData(User.Instance.FriendHelpList.Count);
				if (null != defaultView)
					defaultView.gameObject.SetActive(User.Instance.FriendHelpList.Count == 0);
					
				// cache
				var timestamp = Timer.GetTimestamp();
				// The fetch time is written only on success, which starts the reuse window checked
				// above.
				PlayerPrefs.SetString(string.Format("{0}.FetchHelpRequest", User.Instance.UserId), timestamp.ToString());
				
				return true;
			},
			response => 
			{
				// On failure the cache is emptied, so the next visit fetches again.
				User.Instance.FriendHelpList = new List<UserPartInfo>();
				UIManager.Instance.HideIndicator();
				CommonUI.Show("Error", response.Result.ToString());
				return false;
			});
		}
		
		/// <summary>
		/// Reads the cached help list by row index; the row count given to the list equals that
		/// list's count.
		/// </summary>
		void InitHelpSlot(ScrollListItem item, int index)
		{
			var slot = item as FriendsHelpSlot;
			
			var info = User.Instance.FriendHelpList[index];
			Profile.SetProfile(this, slot.ProfileObject, info.ProfileUrl, info.UserId, info.IsProvideUserInfo);
			slot.LabelLevel.text = User.Instance.FriendHelpList[index].Level.ToString();
			slot.LabelName.text = User.Instance.FriendHelpList[index].Name;
			
			slot.TargetUid = User.Instance.FriendHelpList[index].UserId;
			
			if (null != slot.FollowingBanner)
			{
				slot.FollowingBanner.SetActive(User.Instance.Follows.Contains(User.Instance.FriendHelpList[index].UserId));
			}
		}

		
		/// <summary>
		/// Interleaves the two server lists so that each row pairs a Happy Seconds visitor on the
		/// left with a help visitor on the right, padding with null. For example, 3 Happy Seconds
		/// visitors and 1 helper give [h0, p0, h1, null, h2, null], shown as 3 rows.
		/// </summary>
		void LoadVisitedUserList()
		{
			var defaultView = currentContent.transform.Find("Default");
			
			UIManager.Instance.ShowIndicator();
			
			var loader = new ActionHelper<ResponseVisitedUserList>(new GameAction.Friend.FriendFetchVisitedUserAction(User.Instance.Context) { GameObject = gameObject }, false, false);
			loader.StartCoroutine(response => 
			{
				UIManager.Instance.HideIndicator();
				
				if (currentTab != FriendsUITab.VisitedUser)
					return true;

				if (null == response.HappySecondsList)
					response.HappySecondsList = new List<UserPartInfo>();
				if (null == response.HelpList)
					response.HelpList = new List<UserPartInfo>();

				var temp = new List<UserPartInfo>();
				var iterCount = Mathf.Max(response.HappySecondsList.Count, response.HelpList.Count);
				for(var i=0; i<iterCount; ++i)
				{
					// add as a pair
					if (response.HappySecondsList.Count > i)
					{
						temp.Add( response.HappySecondsList[i] );
					}
					else
					{
						temp.Add( null );
					}

					if (response.HelpList.Count > i)
					{
						temp.Add( response.HelpList[i] );
					}
					else
					{
						temp.Add( null );
					}
				}

				// show
				lists[(int)currentTab].UpdateData(temp.Count);
				if (null != defaultView)
					defaultView.gameObject.SetActive(temp.Count == 0);

				// ShowPairList recomputes rows as Ceil(count/2) and calls UpdateData again,
				// replacing the entry count set just above.
				ShowPairList(temp);
				return true;
			},
			response => 
			{
				UIManager.Instance.HideIndicator();
				CommonUI.Show("Error", response.Result.ToString());
				return false;
			});
		}

		/// <summary>
		/// Without a refresh, the cached list is reused after removing users now followed; if none
		/// remain, it falls through to a refresh. The SDK friend ids are fetched once and reused
		/// afterwards.
		/// </summary>
		IEnumerator LoadRecommendList(bool isRefresh)
		{
			if (!isRefresh)
			{
				if (null != RecommendList && RecommendList.Count > 0)
				{
					for (int i = RecommendList.Count - 1; i >= 0; --i)
					{
						if (User.Instance.Follows.Contains(RecommendList[i].UserId))
							RecommendList.RemoveAt(i);
					}

					if (RecommendList.Count > 0)
					{
						ShowPairList(RecommendList);
						yield break;
					}
					else
						isRefresh = true;
				}
				else
				{
					isRefresh = true;
				}
			}

			UIManager.Instance.ShowIndicator();
			
			if (null == friendUids)
			{
				LoadSdkFriendList();
				while(!loadFriendFinished)
					yield return null;
			}

			// Drops out if the user left the Recommend tab while the SDK friend list was loading.
			if (currentTab != FriendsUITab.Recommend)
			{
				UIManager.Instance.HideIndicator();
				yield break;
			}

			if (null != RecommendList)
				RecommendList.Clear();

			// Every path that reaches this point has isRefresh true, so the stored previously
			// recommended ids are sent whenever any exist.
			var recommendedList = GetRecommendedList(isRefresh);

			var helper = new ActionHelper<ResponseUserPartInfoList>(new GameAction.Friend.FriendRecommendAction(User.Instance.Context, User.Instance.SocialInfo.SocialType, friendUids, recommendedList) { GameObject = gameObject }, false, false);
			yield return helper.StartCoroutine(response => 
			{
				// The list is sorted and the ids are saved before the tab check, so they are
				// remembered even if the user has left the tab.
				RecommendList = response.InfoList;
				RecommendList.Sort(SortBySocialScore);
				// 추천된 아이템 셋팅, 중복방지
				SetRecommendedList(RecommendList, recommendedList);

				// 자신 유저는 빼준다.
				for (int i = RecommendList.Count - 1; i >= 0; --i)
				{
					if (User.Instance.UserId.Equals(RecommendList[i].UserId))
						RecommendList.RemoveAt(i);
				}

				if (currentTab != FriendsUITab.Recommend)
					return true;

				ShowPairList(RecommendList);
				return true;
			}, response => 
			{
				RecommendList = new List<UserPartInfo>();
				return false;
			}, false);
			UIManager.Instance.HideIndicator();
		}

		/// <summary>
		/// Saves the new ids followed by the previously sent ones as one comma-joined string under
		/// "RecommendedList" plus the social type; for example, earlier "a,b" and new c, d give
		/// "c,d,a,b". Duplicates are kept, and nothing is written for an empty response.
		/// </summary>
		private void SetRecommendedList(ICollection<UserPartInfo> recommendList, string[] recommendedList)
		{
			if (recommendList == null || recommendList.Count == 0)
				return;

			var list = recommendList.Select( x => x.UserId ).ToList();
			if (recommendedList != null)
				list.AddRange(recommendedList);
			if (list.Count == 0)
				return;

			var ids = string.Join(",", list.ToArray());
			PlayerPrefs.SetString("RecommendedList" + User.Instance.SocialInfo.SocialType.ToString(), ids);
		}

		/// <summary>
		/// Returns null when not refreshing or when nothing is stored; otherwise returns the
		/// comma-separated ids saved by SetRecommendedList.
		/// </summary>
		private string[] GetRecommendedList(bool isRefresh)
		{
			if (!isRefresh)
				return null;

			var recommendedListStr = PlayerPrefs.GetString("RecommendedList" + User.Instance.SocialInfo.SocialType.ToString(), null);
			if (string.IsNullOrEmpty(recommendedListStr))
				return null;

			return recommendedListStr.Split(new char[] { ',' });
		}

		/// <summary>
		/// Clears the flag before the request; LoadRecommendList polls it each frame until the SDK
		/// callback stores the ids.
		/// </summary>
		private void LoadSdkFriendList()
		{
			loadFriendFinished = false;
			SocialPlugin.GetInstance(User.Instance.SocialInfo.SocialType).GetFriendList( list =>
 			{
				friendUids = list;
				loadFriendFinished = true;
			});
		}
//------------------------------------------------------------------------------
		public void UpdateSocialInviteList()
		{
			LabelSocialInviteRewardTitle.text = L.Format( "Invite.InvitedCount", User.Instance.InvitedKakaoUser.Count );

			SortSocialFriend();
			lists[(int)currentTab].UpdateData( socialFriends.Count, false );

			StartCoroutine( SetInviteRewardInfo() );

			var maxCount = SettingData.GetSettingValueAsInteger("InviteMaxCount", 40);
			var singleWidth = (int)((float)SocialProgressBorder.width / (float)maxCount);
			SocialProgressbar.width = singleWidth * User.Instance.InvitedKakaoUser.Count;
			SocialProgressbar.gameObject.SetActive( User.Instance.InvitedKakaoUser.Count > 0 );
		}
		
		/// <summary>
		/// Walks the rewards in dictionary enumeration order. Only the first reward whose
		/// InviteCount exceeds the invited count is flagged as the next target; for example,
		/// thresholds 5, 10 and 20 with 7 invited flag 10. SocialInviteRewards needs at least as
		/// many entries as there are rewards, and the surplus entries are hidden.
		/// </summary>
		IEnumerator SetInviteRewardInfo()
		{
			var count = 0;
			bool findNext = true;
			
			foreach( var reward in ConstData.Instance.InviteReward )
			{
				SocialInviteRewards[count].gameObject.SetActive( true );
				
				if (findNext && User.Instance.InvitedKakaoUser.Count < reward.Value.InviteCount)
				{
					SocialInviteRewards[count++].Init( reward.Key, true );
					findNext = false;
				}
				else
				{
					SocialInviteRewards[count++].Init( reward.Key, false );
				}
			}
			
			for( int i = count; i < SocialInviteRewards.Count; i++ )
			{
				SocialInviteRewards[i].gameObject.SetActive( false );
			}
			
			SocialInviteRewardGrid.Reposition();
			yield return null;
		}

		/// <summary>
		/// Sorts the shared SocialFriends list in place, with uninvited friends first and then by
		/// nickname using string.CompareTo. An empty invited dictionary is created if the user has
		/// none.
		/// </summary>
		void SortSocialFriend()
		{
			if (null == SocialFriends.Instance.friends)
				return;

			var invited = User.Instance.InvitedKakaoUser;
			if (null == invited)
				invited = User.Instance.InvitedKakaoUser = new Dictionary<string, long>();

			SocialFriends.Instance.friends.Sort( (x, y) => {
					if (invited.ContainsKey(x.userid) && !invited.ContainsKey(y.userid) )
						return 1;
					else if (!invited.ContainsKey(x.userid) && invited.ContainsKey(y.userid) )
						return -1;
					return x.nickname.CompareTo(y.nickname);
				});
		}

		/// <summary>
		/// Strips newlines typed into the input field.
		/// </summary>
		public void OnChangeKeyword()
		{
			SocialInputKeyword.value = SocialInputKeyword.value.Replace( "\n", string.Empty );
		}
		
		/// <summary>
		/// An empty keyword when the filtered list already holds every friend changes nothing. An
		/// empty keyword otherwise restores all friends. Any other keyword is lowercased, turned
		/// into a regex by StringHelper.GetInitialConsonantPattern and matched against each
		/// lowercased nickname.
		/// </summary>
		public void FindByKeyword()
		{
			var keyword = SocialInputKeyword.value.Replace( "\n", string.Empty );
			
			if ((string.IsNullOrEmpty( keyword )) && (null != socialFriends && socialFriends.Count == SocialFriends.Instance.friends.Count))
				return;
			
			socialFriends.Clear();
			
			if (string.IsNullOrEmpty( keyword ))
			{
				for( int i = 0, size = SocialFriends.Instance.friends.Count; i < size; ++i )
					socialFriends.Add( SocialFriends.Instance.friends[i] );
			}
			else
			{
				var pattern = StringHelper.GetInitialConsonantPattern( keyword.ToLower() );
				for (int i = 0, size = SocialFriends.Instance.friends.Count; i < size; ++i)
				{
					var friend = SocialFriends.Instance.friends[i];
					if (Regex.IsMatch(friend.nickname.ToLower(), pattern))
					{
						socialFriends.Add( friend );
					}
				}
			}

			lists[(int)currentTab].UpdateData( socialFriends.Count );
			LabelNoSocialList.gameObject.SetActive( socialFriends.Count <= 0 );
			if (socialFriends.Count <=0)
			{
				LabelNoSocialList.text = L.Get( "NoKakaoFriend.Search", true );
			}
		}
//------------------------------------------------------------------------------
		void ShowSearch()
		{
			LabelSearchCode.text = L.Format("Friend.Search.Code", User.Instance.SearchCode);
			ShowPairList(SearchList);
		}
		/// <summary>
		/// Reads the label text rather than an input value, strips newlines and ignores an empty
		/// id. On success, all lists are cleared before the results are shown, with the no-result
		/// text used when nothing is found.
		/// </summary>
		public void OnSearchFriends()
		{
			var friendId = labelSearch.text.Replace("\n", string.Empty);
			if (string.IsNullOrEmpty(friendId))
				return;

			UIManager.Instance.ShowIndicator();

			var loader = new ActionHelper<ResponseUserPartInfoList>(new GameAction.Friend.FriendSearchAction(User.Instance.Context, friendId) { GameObject = gameObject }, false, false);
			loader.StartCoroutine(response =>
			{
				UIManager.Instance.HideIndicator();

				if (currentTab != FriendsUITab.Search)
					return true;

				SearchList = response.InfoList;
				ClearList();
				ShowPairList(SearchList, true);

				return true;
			},
			response =>
			{
				SearchList = new List<UserPartInfo>();
				UIManager.Instance.HideIndicator();
				CommonUI.Show("Error", response.Result.ToString());
				return false;
			});
		}

//------------------------------------------------------------------------------

		public void OnHappySecondsBuy()
		{
			var limitCount = SettingData.GetSettingValueAsInteger("HappySecondsCashBuyCount", 5);

			var ui = UIManager.Instance.Open<CostUI>();
			if (null != ui)
			{
				int cash = Melvator.Helper.HappySecondsHelper.CountBuyCashPrice(User.Instance.HappySecondsBuyCountOnToday);
				ui.Show( L.Format("Title.HappySecondsBuy", limitCount), string.Empty, L.Get("Msg.HappySecondsBuy"), L.Get("Btn.Buy"), 0, CurrencyType.Cash, cash);
				ui.labelDesc.alignment = NGUIText.Alignment.Left;
				ui.Callback = new EventDelegate(BuyHappySecondsProcess);
			}
		}

		/// <summary>
		/// No failure handler is passed. After a purchase made while visiting a farm, the touch
		/// count, friend state and Happy Seconds decorations for that farm are refreshed before the
		/// label is updated.
		/// </summary>
		void BuyHappySecondsProcess()
		{
			var user = User.Instance;

			var helper = new ActionHelper<ResponseBase>(new GameAction.HappySeconds.HappySecondsBuyAction(user.Context) { GameObject = gameObject }, false, false);
			helper.StartCoroutine(response =>
				{
					// 무료 얻은 이후 얻어진 구매 횟수를 계산한다.
					HappySecondsObject.Instance.OnBuyHappySeconds( User.Instance.HappySecondsBuyCountOnToday );
			
					if (user.IsVisiting)
					{
						HappySecondsObject.Instance.UpdateTouchCount( user.VisitingUserId );
						FarmUI.Instance.friendState.OnHappySecondsAdded( null, null );
						StaticObjects.Instance.HappySecondsObject.ResetHappySecondsInfo();

						HappySecondsRecommendIndicator.Instance.InitHappySecondsDecos();
					}

					UpdateHappySecondsLabel();
					return true;
				}
				, null
				, false);
		}

//------------------------------------------------------------------------------
		public void ConnectFacebook()
		{
			SocialPlugin.GetInstance(SocialType.FACEBOOK).ConnectSocial( this, () =>
			{
				Close();
			});
		}

		/// <summary>
		/// Back is ignored until the first Init has completed.
		/// </summary>
		public override void OnBackBtn()
		{
			if (!isAllocComplete)
				return;
				
			Close();
		}
	}
}
