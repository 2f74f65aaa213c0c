/*
 * Drives the quest panel on the player's own farm. OnSelectBox stores the chosen quest, box and
 * GameObject in the inherited selected fields. It opens either the help-request popup for an open
 * box or the helper's profile for a box a friend filled. The later actions read those fields:
 * OnHelp asks friends for help, OnPartlyCompleteStart completes the box with the given lack
 * materials, and OnReceiveHelp claims a friend's help. Each action runs as a coroutine on MainUI
 * behind the loading indicator.
 */
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using UnityEngine;
using Melvator.UI.Screen;
using Melvator.UI.FloatingUI;
 
namespace Melvator.UI.Large
{
	public class NpcQuestUIMine : NpcQuestUIHelper
	{
		/// <summary>
		/// Set while a help claim is in flight, so repeated taps are ignored until the request
		/// coroutine ends.
		/// </summary>
		private bool IsReceiveHelp;

		public NpcQuestUIMine(NpcQuestUI ui, List<NpcQuestModel> npcQuest) : base (ui, npcQuest)
		{
		}

		public override void OnStart()
		{
			if (MainUI == null || MainUI.Slot == null)
			{
				return;
			}
			// Every slot receives the quest count, or 0 when the list is null, including slots
			// past the end of the list.
			var npcQuestNum = NpcQuest != null ? NpcQuest.Count : 0;
			for (var i = 0; i < MainUI.Slot.Count; i++)
			{
				MainUI.Slot[i].Init(MainUI, this, i, npcQuestNum);
			}
			MainUI.UpdateStorageLabel();
		}

		public override void OnStart(int questIdx)
		{
			if (MainUI == null || MainUI.Slot == null)
			{
				return;
			}
			// A negative or out-of-range index, such as -1, falls through to rebuilding every
			// slot.
			if (questIdx >= 0 && questIdx < MainUI.Slot.Count)
			{
				var npcQuestNum = NpcQuest != null ? NpcQuest.Count : 0;
				MainUI.Slot[questIdx].Init(MainUI, this, questIdx, npcQuestNum);
			}
			else
			{
				OnStart();
			}
			MainUI.UpdateStorageLabel();
		}

		public override void OnSelectBox(int questIdx, int boxIdx, GameObject obj)
		{
			MainUI.Popup.SetActive(false);
			MainUI.PopupHelpedInfo.SetActive(false);
			
			if (NpcQuest == null || questIdx >= NpcQuest.Count || obj == null)
			{
				return;
			}
			
			var npcQuestModel = NpcQuest[questIdx];
			if (npcQuestModel == null || npcQuestModel.Box == null || boxIdx >= npcQuestModel.Box.Count)
			{
				return;
			}
			
			var boxInfo = npcQuestModel.Box[boxIdx];
			var helpedInfo = npcQuestModel.GetHelpedSlot(questIdx, boxIdx);
			// A completed box with no helper has nothing to show, so both popups stay hidden and
			// the previous selection is kept.
			if (boxInfo.Completed && helpedInfo == null)
			{
				return;
			}

			// Quests 0 and 1 open their popups below the box with an unrotated arrow; others open
			// above with the arrow turned 180 degrees.
			var isUpSide = questIdx < 2;
			
			if (!boxInfo.Completed)
			{
				MainUI.Popup.SetActive(true);
				MainUI.Popup.transform.parent = obj.transform;
				MainUI.Popup.transform.localScale = new Vector3(1, 1, 1);
				MainUI.Popup.transform.localPosition = isUpSide ? new Vector3(0, -52, 0) : new Vector3(0, 345, 0);
				
				var arrowY = isUpSide ? -17 : -265;
				var arrowRotation = isUpSide ? 0 : 180;
				MainUI.PopupArrow.transform.localPosition = new Vector3(0, arrowY, 0);
				MainUI.PopupArrow.transform.localRotation = Quaternion.Euler(0, 0, arrowRotation);

				var cnt = User.Instance.GetItemCount(boxInfo.DataId);
				var color = cnt >= boxInfo.Count ? "714432" : "FF5753";
				MainUI.LabelCountPopup.text = $"[{color}]{cnt}[714432]/{boxInfo.Count}";
				UIHelper.SetItemIcon(MainUI.IconPopup, boxInfo.DataId, 0.7f);

				// Once HasHelpedSlot reports a helped box for this quest, only the disabled help
				// button shows, so each quest gets one request.
				var alreadyHelped = npcQuestModel.HasHelpedSlot(questIdx);
				MainUI.BtnHelpEnabled.SetActive(!alreadyHelped);
				MainUI.BtnHelpDisabled.SetActive(alreadyHelped);
			}
			else
			{
				MainUI.PopupHelpedInfo.SetActive(true);
				MainUI.PopupHelpedInfo.transform.parent = obj.transform;
				MainUI.PopupHelpedInfo.transform.localScale = new Vector3(1, 1, 1);
				MainUI.PopupHelpedInfo.transform.localPosition = isUpSide ? new Vector3(0, -120, 0) : new Vector3(0, 270, 0);

				var arrowY = isUpSide ? 44 : -153;
				var arrowRotation = isUpSide ? 0 : 180;
				MainUI.PopupHelpedInfoArrow.transform.localPosition = new Vector3(0, arrowY, 0);
				MainUI.PopupHelpedInfoArrow.transform.localRotation = Quaternion.Euler(0, 0, arrowRotation);
				
				Profile.SetProfile(MainUI, MainUI.HelpedProfileObj, helpedInfo.UserProfileUrl);
				MainUI.LabelHelpedLevel.text = helpedInfo.UserLevel.ToString();
				MainUI.LabelHelpedName.text = helpedInfo.UserName;
				// Cleared again, along with the rest of the selection, after a partial completion
				// finishes.
				selectedHelpedUserId = helpedInfo.UserId;
			}
			
			selectedId = npcQuestModel.Id;
			selectedQuestIdx = questIdx;
			selectedBoxIdx = boxIdx;
			selectedBox = obj;
		}

		public override void OnHelp()
		{
			if (NpcQuest == null || selectedQuestIdx >= NpcQuest.Count)
			{
				return;
			}
			var npcQuestModel = NpcQuest[selectedQuestIdx];
			if (npcQuestModel == null || npcQuestModel.Box == null || selectedBoxIdx >= npcQuestModel.Box.Count)
			{
				return;
			}
			// HasHelpedSlot blocks a second help request for the same quest.
			if (npcQuestModel.HasHelpedSlot(selectedQuestIdx))
			{
				return;
			}
			// Joins quest id, quest index and box index with colons; for example, id 7, quest 1,
			// box 2 give "7:1:2".
			var helpParamValue = $"{npcQuestModel.Id}:{selectedQuestIdx}:{selectedBoxIdx}";
			MainUI.StartCoroutine(OnHelpCoroutine(helpParamValue));
		}

		private IEnumerator OnHelpCoroutine(string helpParamValue)
		{
			MainUI.Popup.SetActive(false);
			UIManager.Instance.ShowIndicator();

			var action = new NpcQuestHelpRequestAction(User.Instance.Context, helpParamValue, selectedQuestIdx, selectedBoxIdx)
			{GameObject = MainUI.gameObject};

			var helper = new ActionHelper<ResponseBase>(action);
			yield return helper.StartCoroutine(response =>
			{
				UIManager.Instance.HideIndicator();
				UpdateBox(selectedQuestIdx, selectedBoxIdx);
				return true;
			}, response =>
			{
				UIManager.Instance.HideIndicator();
				// AlreadyHelped is treated like success: the box is updated the same way and the
				// error is consumed.
				if (response.Result == ResultType.AlreadyHelped)
				{
					UpdateBox(selectedQuestIdx, selectedBoxIdx);
					return true;
				}
				return false;
			}, false);
		}

		public override void OnPartlyCompleteStart(Dictionary<string, int> lackMaterial)
		{
			MainUI.StartCoroutine(OnPartlyCompleteCoroutine(lackMaterial));
		}
		
		private IEnumerator OnPartlyCompleteCoroutine(Dictionary<string, int> lackMaterial)
		{
			UIManager.Instance.ShowIndicator();
			
			// An empty friend id marks the completion as the player's own, where the visiting
			// version passes the visited user's id.
			var action = new NpcQuestPartlyCompleteAction(User.Instance.Context, selectedId, selectedQuestIdx, selectedBoxIdx, string.Empty, lackMaterial)
			{GameObject = MainUI.gameObject};

			var helper = new ActionHelper<ResponseNpcQuest>(action);
			yield return helper.StartCoroutine(response =>
			{
				UIManager.Instance.HideIndicator();
				AfterPartlyComplete(response.NpcQuest, response.UserInfo);
				FarmUI.Instance.questList.UpdateNpcQuest();
				
				// A success can still carry IsAlreadyCompleted; the state is synced anyway and the
				// message shown.
				if (response.IsAlreadyCompleted)
				{
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);
				}
				return true;
			}, response =>
			{
				UIManager.Instance.HideIndicator();
				if (response.Result == ResultType.AlreadyCompleted)
				{
					AfterPartlyComplete(response.NpcQuest, response.UserInfo);
					FarmUI.Instance.questList.UpdateNpcQuest();
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);
					return true;
				}
				return false;
			}, false);
			
			// Cleared only after the request finishes, since both callbacks read the selection.
			selectedBox = null;
			selectedId = -1;
			selectedBoxIdx = -1;
			selectedQuestIdx = -1;
			selectedHelpedUserId = string.Empty;
		}

		public override void OnReceiveHelp(int questIdx, int boxIdx)
		{
			if (IsReceiveHelp)
			{
				return;
			}
			IsReceiveHelp = true;
			
			// questIdx is not bounds-checked and must be valid. selectedBox is not set, so it
			// keeps whatever the last box selection left.
			var npcQuestModel = NpcQuest[questIdx];
			selectedId = npcQuestModel.Id;
			selectedQuestIdx = questIdx;
			selectedBoxIdx = boxIdx;
			
			MainUI.StartCoroutine(OnReceiveHelpCoroutine());
		}

		private IEnumerator OnReceiveHelpCoroutine()
		{
			UIManager.Instance.ShowIndicator();

			var action = new NpcQuestHelpReceivedAction(User.Instance.Context, selectedId, selectedQuestIdx, selectedBoxIdx)
			{GameObject = MainUI.gameObject};

			var helper = new ActionHelper<ResponseBase>(action);
			// Only a success callback is passed; IsReceiveHelp is cleared once the helper
			// coroutine finishes.
			yield return helper.StartCoroutine(response =>
			{
				UIManager.Instance.HideIndicator();
				UpdateBox(selectedQuestIdx, selectedBoxIdx);

				var npcQuestModel = User.Instance.NpcQuest[selectedQuestIdx];
				var slot = MainUI.Slot[selectedQuestIdx];
				
				// The farm basket's indicator follows SomeoneHelped for this quest, and a quest
				// whose boxes are all done completes its slot.
				Farm.Farm.Instance.NpcQuestManager.BasketControllers[selectedQuestIdx].SetIndicator(npcQuestModel.SomeoneHelped());
				if (npcQuestModel.IsCompletedAll())
				{
					slot.OnComplete();
				}
				return true;
			});
			
			IsReceiveHelp = false;
		}

		/// <summary>
		/// Marks the box completed in the response model, the panel's list and the user's own
		/// quests. It then rebuilds the panel, completes the slot when every box is done and
		/// reinitializes all farm baskets. selectedQuestIdx must be a valid index.
		/// </summary>
		private void AfterPartlyComplete(NpcQuestModel quest, UserPartInfo userInfo)
		{
			if (quest.Box != null && selectedBoxIdx < quest.Box.Count)
			{
				quest.Box[selectedBoxIdx].Completed = true;
			}
			if (selectedBoxIdx < NpcQuest[selectedQuestIdx].Box.Count)
			{
				NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
			}
			if (selectedBoxIdx < User.Instance.NpcQuest[selectedQuestIdx].Box.Count)
			{
				User.Instance.NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
			}

			UpdateReceivedHelpRequest(userInfo);
			MainUI.Restart(-1);
			var slot = MainUI.Slot[selectedQuestIdx];
			if (quest.IsCompletedAll())
			{
				slot.OnComplete();
			}
			var npcQuestManager = Farm.Farm.Instance.NpcQuestManager;
			if (npcQuestManager != null)
			{
				npcQuestManager.InitAll();
			}
		}
	}
}
