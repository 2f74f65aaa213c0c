/*
 * Drives the quest panel while visiting a friend's farm, letting the visitor fill boxes the owner
 * asked help for. OnSelectBox stores the chosen quest, box and GameObject in the inherited
 * selected fields and shows the help popup with the visitor's item count and reward.
 * OnPartlyCompleteStart then sends the completion with the visited user's id, and
 * AfterPartlyComplete copies the finished box into the local list and the visited user's cached
 * quests before refreshing. OnHelp and OnReceiveHelp do nothing here.
 */
using System;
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
using Melvator.UI.FloatingUI;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;
using UnityEngine;
 
namespace Melvator.UI.Large
{
	public class NpcQuestUIFriend : NpcQuestUIHelper
	{
		public NpcQuestUIFriend(NpcQuestUI ui, List<NpcQuestModel> npcQuest) : base (ui, npcQuest)
		{
		}
		
		public override void OnStart()
		{
			for (var i = 0; i < MainUI.Slot.Count; i++)
			{
				MainUI.Slot[i].InitFriend(MainUI, this, i);
			}
			MainUI.UpdateStorageLabel();
		}

		/// <summary>
		/// A negative or out-of-range index, such as -1, rebuilds every slot through OnStart
		/// instead of one.
		/// </summary>
		public override void OnStart(int questIdx)
		{
			if (MainUI == null || MainUI.Slot == null)
			{
				return;
			}
			if (questIdx >= 0 && questIdx < MainUI.Slot.Count)
			{
				MainUI.Slot[questIdx].InitFriend(MainUI, this, questIdx);
			}
			else
			{
				OnStart();
			}
			MainUI.UpdateStorageLabel();
		}

		public override void OnSelectBox(int questIdx, int boxIdx, GameObject obj)
		{
			MainUI.PopupHelp.SetActive(false);
			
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
			// Only boxes the owner asked help for that are still open get the popup; otherwise the
			// previous selection is kept.
			if (!npcQuestModel.IsHelpedSlot(questIdx, boxIdx) || boxInfo.Completed)
			{
				return;
			}

			// Quests 0 and 1 place the popup below the box with an unrotated arrow; all others
			// place it above with the arrow turned 180 degrees.
			var isUpSide = questIdx < 2;

			MainUI.PopupHelp.SetActive(true);
			MainUI.PopupHelp.transform.parent = obj.transform;
			MainUI.PopupHelp.transform.localScale = new Vector3(1, 1, 1);
			MainUI.PopupHelp.transform.localPosition = isUpSide ? new Vector3(0, -120, 0) : new Vector3(0, 285, 0);

			var arrowY = isUpSide ? 45 : -186;
			var arrowRotation = isUpSide ? 0 : 180;
			MainUI.PopupHelpArrow.transform.localPosition = new Vector3(0, arrowY, 0);
			MainUI.PopupHelpArrow.transform.localRotation = Quaternion.Euler(0, 0, arrowRotation);

			var cnt = User.Instance.GetItemCount(boxInfo.DataId);
			// The owned count uses the first colour when the visitor holds enough items and the
			// second when short.
			var color = cnt >= boxInfo.Count ? "714432" : "FF5753";
			MainUI.LabelCountPopupHelp.text = $"[{color}]{cnt}[714432]/{boxInfo.Count}";
			UIHelper.SetItemIcon(MainUI.IconPopupHelp, boxInfo.DataId, 0.7f);

			ItemData itemData;
			if (ConstData.Instance.Item.TryGetValue(boxInfo.DataId, out itemData))
			{
				var cashProductionExchangeRate = SettingData.GetSettingValueAsFloat("cashProductionExchangeRate", 5.4f);
				// 5.4 is passed as the default rate. Example: Cash 10, Count 3 give salePrice 162,
				// exp (int)32.4 = 32 and money 130, so truncation favours money.
				var salePrice = (int)((float)itemData.Cash * (float)boxInfo.Count * cashProductionExchangeRate);
				var exp = (int)(salePrice * 0.20f);
				var money = salePrice - exp;
					
				MainUI.LabelExp.text = exp.ToString();
				MainUI.LabelGameMoney.text = money.ToString();
			}
			
			selectedId = npcQuestModel.Id;
			selectedQuestIdx = questIdx;
			selectedBoxIdx = boxIdx;
			selectedBox = obj;
		}

		public override void OnHelp()
		{
		}

		public override void OnPartlyCompleteStart(Dictionary<string, int> lackMaterial)
		{
			MainUI.StartCoroutine(OnPartlyCompleteCoroutine(lackMaterial));
		}

		private IEnumerator OnPartlyCompleteCoroutine(Dictionary<string, int> lackMaterial)
		{
			UIManager.Instance.ShowIndicator();
			
			var friendUid = User.Instance.VisitingUserId;
			var action = new NpcQuestPartlyCompleteAction(User.Instance.Context, selectedId, selectedQuestIdx, selectedBoxIdx, friendUid, lackMaterial)
			{GameObject = MainUI.gameObject};

			var helper = new ActionHelper<ResponseNpcQuest>(action);
			// On success the result is synced and, when a gift coin list comes back, a currency
			// event is recorded and the list stored on the user.
			yield return helper.StartCoroutine(response =>
			{
				UIManager.Instance.HideIndicator();
				AfterPartlyComplete(response.NpcQuest, response.UserInfo);

				if (response.GiftCoinList != null)
				{
					User.Instance.EventEarnCurrency(action.GameObject, "10900000", 1, true);
					User.Instance.GiftCoinList = response.GiftCoinList;
				}
				return true;
			}, response =>
			{
				UIManager.Instance.HideIndicator();
				if (response.Result == ResultType.AlreadyCompleted)
				{
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);
					AfterPartlyComplete(response.NpcQuest, response.UserInfo);
					return true;
				}
				// An expired period shows the same message but ignores the response data: the box
				// is marked completed on the visited user's cached quest, bounds-checked, and that
				// model is synced instead.
				if (response.Result == ResultType.ExpiredPeriod)
				{
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);
					var user = User.Instance.VisitingUser;
					if (selectedQuestIdx < user.NpcQuest.Count && selectedBoxIdx < user.NpcQuest[selectedQuestIdx].Box.Count)
					{
						var model = user.NpcQuest[selectedQuestIdx];
						var boxInfo = model.Box[selectedBoxIdx];
						boxInfo.Completed = true;
						AfterPartlyComplete(model, response.UserInfo);
					}
					return true;
				}
				return false;
			}, false);
			
			// Selection is cleared only after the request finishes, because both callbacks still
			// read these fields.
			selectedBox = null;
			selectedId = -1;
			selectedBoxIdx = -1;
			selectedQuestIdx = -1;
			selectedHelpedUserId = string.Empty;
		}

		public override void OnReceiveHelp(int questIdx, int boxIdx)
		{
		}

		/// <summary>
		/// selectedQuestIdx must be a valid index into both NpcQuest and the visited user's quests;
		/// only the box index is checked.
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
			if (selectedBoxIdx < User.Instance.VisitingUser.NpcQuest[selectedQuestIdx].Box.Count)
			{
				User.Instance.VisitingUser.NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
			}

			UpdateReceivedHelpRequest(userInfo);
			User.Instance.RefreshHelpState(User.Instance.VisitingUserId);
			FarmUI.Instance.friendState.CheckBtnHelpNpcQuestAvailable();
				
			// Only the touched quest's slot and farm basket are refreshed, unlike the owner's
			// version, which reinitializes all.
			MainUI.Restart(selectedQuestIdx);
			var npcQuestManager = Farm.Farm.Instance.NpcQuestManager;
			if (npcQuestManager != null)
			{
				npcQuestManager.Refresh(selectedQuestIdx);
			}
		}
	}
}
