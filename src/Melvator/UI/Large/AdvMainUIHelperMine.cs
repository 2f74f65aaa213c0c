/*
 * Runs the adventure quest screen for the player's own quest: it drives the shared AdvMainUI in
 * response to the slot-select, help, partial-complete and complete callbacks, and it closes the
 * screen when the quest timer runs out. Each server call follows the same steps: set
 * StaticObjects.IsAdvDoingAction, show the indicator, run an ActionHelper request, then clear the
 * flag and hide the indicator. On success, the response quest is copied into
 * User.Instance.AdvQuest and/or the inherited info field. The UI is then refreshed from that copy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator;
using Melvator.Action;
using Melvator.Data;
using Melvator.GameAction;
using Melvator.GameAction.Adv;
using Melvator.Farm;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.UI.Screen;
using Melvator.Util;

namespace Melvator.UI.Large {

	/// <summary>
	/// Owner-side helper; each handler works on the inherited MainUI and the info quest it receives
	/// from the base constructor.
	/// </summary>
	public class AdvMainUIHelperMine : AdvMainUIHelper {
		public AdvMainUIHelperMine(AdvMainUI ui, AdvInfo info) : base(ui, info) {
		}

		/// <summary>
		/// Sets up buttons, reward guide, item slots and completion state before the countdown
		/// starts, then hides the farm's adventure indicator.
		/// </summary>
		public override void onStart () {
			MainUI.SetBtnActive(true);
			MainUI.SetContainerRewardGuideLabel(true);
			MainUI.InitItems();
			MainUI.CheckCompleteStatus();
			
			// The timer runs on MainUI, so it stops when that component is destroyed.
			MainUI.StartCoroutine(QuestTimerCoroutine());

			Farm.Farm.Instance.AdvManager.SetIndicator(false);
		}
		
		/// <summary>
		/// Reads StaticObjects.AdvRemainTime once per second and never changes it itself. If the
		/// value is already zero or less on entry, the screen closes at once, with no time update.
		/// </summary>
		IEnumerator QuestTimerCoroutine() {
			while (StaticObjects.Instance.AdvRemainTime > 0) {
				MainUI.UpdateTime(StaticObjects.Instance.AdvRemainTime);
				yield return new WaitForSeconds(1f);
			}
			
			MainUI.OnClose();//0이되면 종료 시킴
		}

		/// <summary>
		/// With isHelpCompleted, the reward panel shows who helped at this slot. Otherwise a
		/// completed slot only hides the guide label, and an open slot shows its requirement and
		/// rechecks whether help can be asked.
		/// </summary>
		public override void onSelect (int index, bool isHelpCompleted) {
			AdvQuestPartInfo slotInfo = info.Orders[index];

			if (isHelpCompleted) {
				MainUI.InitContainerReward();
				MainUI.SetContainerRewardHelpedInfo(slotInfo, index);
			} else {
				if (slotInfo.IsCompleted) {
					MainUI.SetContainerRewardGuideLabel(false);
				} else {
					MainUI.SetContainerRewardEachInfo(index, slotInfo);
	
					MainUI.CheckHelpStatus();
				}
			}
		}

		/// <summary>
		/// Ignores slots that are already helped, so a repeated tap sends no second request.
		/// </summary>
		public override void onHelp (int selectedIndex) {
			if (info.IsHelpedSlot(selectedIndex)) {
				return;
			}

			StaticObjects.Instance.IsAdvDoingAction = true;

			CoroutineManager.Instance.StartCoroutine(HelpCoroutine(selectedIndex));
		}

		/// <summary>
		/// Both result paths clear IsAdvDoingAction and hide the indicator inside their delegates,
		/// not after the yield.
		/// </summary>
		IEnumerator HelpCoroutine (int index) {
			UIManager.Instance.ShowIndicator();

			// The parameter is "AdvId:slot", so quest 7, slot 2 gives "7:2".
			// PartlyCompleteCoroutine builds the same string to find the matching received help
			// request.
			string helpParamValue = string.Format ("{0}:{1}", info.AdvId, index);

			ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest> (new AdvHelpRequestAction (User.Instance.Context, helpParamValue) {
				GameObject = MainUI.gameObject
			}, false, false);

			yield return helper.StartCoroutine (delegate(ResponseAdvQuest response) {
				User.Instance.AdvQuest = response.AdvQuest;
				// Points info at the refreshed quest, so later handlers read the server's state
				// and not the old copy.
				info = User.Instance.AdvQuest;
				MainUI.SetSlotHelp(index);
				index = -1;
				MainUI.SetContainerRewardGuideLabel(true);

				StaticObjects.Instance.IsAdvDoingAction = false;

				UIManager.Instance.HideIndicator();

				return true;
			}, delegate(ResponseAdvQuest response) {
				StaticObjects.Instance.IsAdvDoingAction = false;

				UIManager.Instance.HideIndicator();

				// When the quest's time limit has passed, the screen closes; other failure results
				// return false.
				if (response.Result == ResultType.ExceedTimeLimit) {
					MainUI.OnClose ();
					return true;
				}

				return false;
			}, false);
		}

		/// <summary>
		/// Blocked with an alert while the airship is moving. Otherwise completed orders are
		/// counted: with zero, the user is offered a rescan (abort); when every order is complete,
		/// completion starts. A count in between starts neither.
		/// </summary>
		public override void onComplete () {
			if (Farm.Farm.Instance.AdvManager.AdvAirship.IsMoving) {
				UIManager.Instance.Open<AlertUI>().Show(L.Get("Adv.Wait.Come"));
			} else {
				int completeRequirCount = 0;
				for (int cnt = 0; cnt < info.Orders.Count; cnt++) {
					if (info.Orders[cnt].IsCompleted) {
						completeRequirCount++;
					}
				}

				if (completeRequirCount <= 0) {
					CommonUI.Show(L.Get("Adv.Rescan.Title"), L.Get("Adv.Rescan.Text"), new EventDelegate(RescanCallback));
				} else if (completeRequirCount >= info.Orders.Count) {
					StaticObjects.Instance.IsAdvDoingAction = true;
					CoroutineManager.Instance.StartCoroutine(CompleteCoroutine());
				}
			}
		}

		public override void onPartlyCompleteCallback (Dictionary<string, int> material) {
			StaticObjects.Instance.IsAdvDoingAction = true;

			CoroutineManager.Instance.StartCoroutine(PartlyCompleteCoroutine(material));
		}

		/// <summary>
		/// Sends the chosen materials for the selected slot with an empty friend uid. The flag and
		/// indicator are cleared after the yield, so this happens whichever way the request ends.
		/// </summary>
		IEnumerator PartlyCompleteCoroutine(Dictionary<string, int> material) {
			UIManager.Instance.ShowIndicator();

			// The index is captured before the request, so the delegates act on the slot that was
			// sent, even if the selection changes meanwhile.
			int selectedIndex = MainUI.SelectedIndex;
			string friendUid = string.Empty;

			ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest>(new AdvPartlyCompleteAction(User.Instance.Context, selectedIndex, friendUid, info.AdvId, material) {
				GameObject = MainUI.gameObject
			}, false, false);

			yield return helper.StartCoroutine(delegate(ResponseAdvQuest response) {
				// The order is copied back only when the response has a non-null order at that
				// index. It is marked completed with the response's user info and stored in both
				// User.Instance.AdvQuest and info.
				if (response.AdvQuest != null && response.AdvQuest.Orders != null && 0 <= selectedIndex && selectedIndex < response.AdvQuest.Orders.Count && response.AdvQuest.Orders[selectedIndex] != null) {
					response.AdvQuest.Orders[selectedIndex].IsCompleted = true;
					response.AdvQuest.Orders[selectedIndex].HelpedUserInfo = response.UserInfo;

					User.Instance.AdvQuest.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
					info.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
				}
				
				if (response.IsAlreadyCompleted) {
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), MainUI.gameObject);
				} else {
					// A received adventure help request whose parameter matches this slot is
					// reassigned to the current user.
					if (User.Instance.ReceivedHelpRequests != null) {
						string helpParamValue = string.Format ("{0}:{1}", info.AdvId, selectedIndex);
						var helpMessage = User.Instance.ReceivedHelpRequests.Find (x => x.HelpRequestType == HelpRequestType.Adventure && x.HelpParamValue == helpParamValue);
						if (helpMessage != null) {
							helpMessage.UserId = User.Instance.UserId;
						}
					}
				}

				// The last argument is false when the server reports the slot as already
				// completed.
				MainUI.SetSlotInfo(selectedIndex, true, !response.IsAlreadyCompleted);

				MainUI.CheckCompleteStatus();
				MainUI.SetContainerRewardGuideLabel(true);

				return true;
			}, delegate(ResponseAdvQuest response) {
				if (response.Result == ResultType.NotEnoughItem) {
					// This local shadows the info field, which is why the field is reached through
					// this.info below.
					AdvQuestPartInfo info = this.info.Orders[selectedIndex];

					// The shortfall is the required count minus the amount owned, so needing 10
					// with 4 owned asks to buy 6.
					var missingMaterial = new Dictionary<string, int>() { { info.DataId, info.Count - User.Instance.GetItemCount(info.DataId) } };
					if (null != UIManager.Instance) {
						var buyResourceUI = UIManager.Instance.Open<BuyResourceUI>();
						if (null != buyResourceUI) {
							// The purchase callback is onPartlyCompleteCallback itself, so a
							// successful purchase resends the partial completion.
							buyResourceUI.SetInfoWithoutAction(missingMaterial, new BuyResourceUI.CallbackDelegateMaterial(onPartlyCompleteCallback), null);
							buyResourceUI.Show(missingMaterial, string.Empty, string.Empty);
						}
					}

					return true;
				} else if (response.Result == ResultType.AlreadyCompleted || response.Result == ResultType.ExpiredPeriod) {
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), MainUI.gameObject);

					// AlreadyCompleted takes the order from the response, under the same bounds
					// check as the success path. ExpiredPeriod only marks the local order.
					if (response.Result == ResultType.AlreadyCompleted) {
						if (response.AdvQuest != null && response.AdvQuest.Orders != null && 0 <= selectedIndex && selectedIndex < response.AdvQuest.Orders.Count && response.AdvQuest.Orders[selectedIndex] != null) {
							response.AdvQuest.Orders[selectedIndex].IsCompleted = true;
							response.AdvQuest.Orders[selectedIndex].HelpedUserInfo = response.UserInfo;

							this.info.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];
							User.Instance.AdvQuest.Orders[selectedIndex] = response.AdvQuest.Orders[selectedIndex];

							MainUI.CheckCompleteStatus();
						}
					} else if (response.Result == ResultType.ExpiredPeriod) {
						this.info.Orders[selectedIndex].IsCompleted = true;
						this.info.Orders[selectedIndex].HelpedUserInfo = response.UserInfo;
					}

					MainUI.SetSlotInfo(selectedIndex, true, false);
					MainUI.SetContainerRewardGuideLabel(true);

					return true;
				}

				return false;
			}, false);

			StaticObjects.Instance.IsAdvDoingAction = false;

			UIManager.Instance.HideIndicator();
		}

		/// <summary>
		/// Completes the whole quest with the selected melvator. Afterwards it plays the completion
		/// tween and asks Farm to show the app review dialog if any slot was helped.
		/// </summary>
		IEnumerator CompleteCoroutine () {
			UIManager.Instance.ShowIndicator();
			
			string melvatorObjectId = MainUI.SelectedMelvator;

			// Reward values are read before the request because the success delegate replaces
			// User.Instance.AdvQuest with the response quest.
			AdvInfo quest = User.Instance.AdvQuest;
			MainUI.SetRewardInfo(quest.RewardExp, quest.RewardGameMoney, quest.RewardMelvatorPoint, 
				new CountData () { DataId = quest.RewardSpecial.DataId, Count = quest.RewardSpecial.Count }, quest.RewardMelvatorPointId);
			
			bool isHelped = false;
			// isHelped is set if at least one slot was helped; the loop does not stop early.
			for (int cnt = 0; cnt < info.Orders.Count; cnt++) {
				if (info.IsHelpedSlot(cnt)) {
					isHelped = true;
				}
			}

			ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest> (new AdvCompleteAction (User.Instance.Context, melvatorObjectId) {
				GameObject = MainUI.gameObject
			}, false, false);

			yield return helper.StartCoroutine (delegate(ResponseAdvQuest response) {
				User.Instance.AdvQuest = response.AdvQuest;

				// The stored melvator is replaced, and its reward is shown, only when an id was
				// selected, the user owns it, and the response includes it.
				if (!string.IsNullOrEmpty(melvatorObjectId) && User.Instance.Qltons.ContainsKey(melvatorObjectId) && response.Melvator != null) {
					User.Instance.Qltons[melvatorObjectId] = response.Melvator;
					
					MainUI.SetMelvatorRewardInfo(response.Exp, response.Energy, response.Reward);
				}

				MainUI.SetEarnedLevel(response.EarnedLevel);
				MainUI.PlayTweenComplete(true);
				
				if (isHelped) {
					Farm.Farm.Instance.TryToShowAppReviewDialogForKakao();
				}

				return true;
			}, delegate(ResponseAdvQuest response) {
				// NotExistsModel shows an alert, and ExceedTimeLimit closes the screen.
				if (response.Result == ResultType.NotExistsModel) {
					AlertUI alert = UIManager.Instance.Open<AlertUI>();
					if (alert != null) {
						alert.Show(L.Get("Need.Melvator.Home"));
					}
					
					return true;
				} else if (response.Result == ResultType.ExceedTimeLimit) {
					MainUI.OnClose();
					
					return true;
				}

				return false;
			}, false);
			
			StaticObjects.Instance.IsAdvDoingAction = false;
			
			UIManager.Instance.HideIndicator();
		}

		/// <summary>
		/// Callback for the rescan confirmation dialog opened by onComplete when no order is
		/// complete.
		/// </summary>
		public void RescanCallback () {
			StaticObjects.Instance.IsAdvDoingAction = true;
			CoroutineManager.Instance.StartCoroutine(RescanCoroutine());
		}

		/// <summary>
		/// Sends an abort for the current quest. On success it stores the returned quest and plays
		/// the tween with false. Both paths clear the flag and indicator inside their delegates.
		/// </summary>
		IEnumerator RescanCoroutine () {
			UIManager.Instance.ShowIndicator();

			ActionHelper<ResponseAdvQuest> helper = new ActionHelper<ResponseAdvQuest> (new AdvAbortAction (User.Instance.Context) {
				GameObject = MainUI.gameObject
			}, false, false);
			
			yield return helper.StartCoroutine(delegate(ResponseAdvQuest response) {
				User.Instance.AdvQuest = response.AdvQuest;

				MainUI.PlayTweenComplete(false);
				
				StaticObjects.Instance.IsAdvDoingAction = false;
				
				UIManager.Instance.HideIndicator();
				
				return true;
			}, delegate(ResponseAdvQuest response) {
				StaticObjects.Instance.IsAdvDoingAction = false;
				UIManager.Instance.HideIndicator();

				return false;
			}, false);
		}
	}
}
