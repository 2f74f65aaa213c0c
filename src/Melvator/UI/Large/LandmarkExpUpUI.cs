/*
 * Screen where the player picks stored decorations to feed into a landmark as exp. Init loads the
 * landmark's model and level row and reads the two gold formula settings. FindDecos then groups
 * the eligible stored decorations and sizes the scroll list, and InitSlot fills each slot by
 * flattening those groups. Every slot tap goes through OnSelect, which keeps selectedList,
 * selectedExp and selectedGold in step and refreshes the labels via SetParams. OnExpUp opens the
 * confirm popup, whose confirm calls OnConfirm to send the request and, on success, swap in the
 * animation UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;

using Melvator.GameAction.Facility;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UI.small;
using Melvator.Util;

namespace Melvator.UI.Large
{
	public class LandmarkExpUpUI : UIBase
	{
		public UILabel LabelTitle;
		public UISprite IconDeco;
		public ScrollList list;
		public GameObject Slot;

		public UILabel LabelGold;
		public UILabel LabelExp;
		public UILabel LabelEarn;
		public UILabel LabelDescBlank;
		public UIProgressBar ProgressFake;
		public UIProgressBar ProgressCurrent;

		LandmarkInfoUI InfoUI;
		
		string objId;
		FacilityModel model;
		FacilityData data;
		LandmarkData landmarkData;

		SortedList<string, List<string>> itemList = new SortedList<string, List<string>>(); // 가지고 있는 장식 리스트(key = 가구 ID, value = 고유번호 리스트)
		/// <summary>
		/// Facility object ids currently chosen; OnSelect caps them at 10, and the list is passed
		/// as-is to the confirm popup and to the exp-up request.
		/// </summary>
		List<string> selectedList = new List<string>();
		
		int selectedExp;
		int selectedGold;
		/// <summary>
		/// Gold per decoration is exp × goldCalcParam1 + goldCalcParam2, e.g. with 2 and 5 a
		/// decoration worth 30 exp costs 65.
		/// </summary>
		int goldCalcParam1;
		int goldCalcParam2;
	
		/// <summary>
		/// Time.time of the last floating warning, used to show at most one warning every 3
		/// seconds.
		/// </summary>
		float floatingMessageTime;

		public void Init( string targetId, LandmarkInfoUI prevUI )
		{
			objId = targetId;
			InfoUI = prevUI;
			if ( !User.Instance.Facility.TryGetValue(objId, out model) ||
			     !User.Instance.TryGetLandmarkData(objId, out landmarkData) ) {
				UIManager.Instance.Close(this);
				return;
			}
			
			// 내부 랜드마크 사진
			UIHelper.SetDecoIcon(IconDeco, landmarkData.DataId, landmarkData.PrefabIdx, 0.75f);
			
			goldCalcParam1 = SettingData.GetSettingValueAsInteger("LandmarkGoldFomulaA", 1);
			goldCalcParam2 = SettingData.GetSettingValueAsInteger("LandmarkGoldFomulaB", 0);

			// Share of the current level's required exp already held, e.g. 40 of 100 gives 0.4.
			ProgressCurrent.value = (float)model.Exp / (float)landmarkData.Exp;
			
			LabelTitle.text = L.Format("Landmark.Info.Title", model.Level, L.Facility(model.DataId));

			// 스토리지에 가지고 있는 장식 찾기
			FindDecos();
			SetParams();
		}

		// 스토리지에 가지고 있는 탐험 촉진 가능한 장식 찾기
		void FindDecos()
		{
			// Counts every eligible stored decoration, not distinct data ids, so the total becomes
			// the scroll list's item count.
			int index = 0;
			foreach (var pair in User.Instance.Facility)
			{
				if (pair.Value.IsStored == false) { // 스토리지에 없으면 패스
					continue;
				}
				FacilityData data;
				if (ConstData.Instance.Facility.TryGetValue(pair.Value.DataId, out data) == false
				    || data.Type != FacilityType.Deco
				    || data.IntParams == null || data.IntParams.Count < 2 || data.IntParams[1] <= 0) { // 데이터가 존재하지 않거나, 장식타입이 아니거나, 파라미터 없거나, 경험치를 안가지고 있으면 패스
					continue;
				}
				
				if (itemList.ContainsKey(pair.Value.DataId)) { // 이미 리스트가 존재할 경우
					itemList[pair.Value.DataId].Add(pair.Key); // 기존 리스트에 아이템을 추가
				} else { // 처음 추가되는 아이템일 경우
					List<string> list = new List<string>();
					list.Add(pair.Key);
					itemList.Add(pair.Value.DataId, list); // 새로운 리스트 키값을 생성하여 추가
				}
				++index;
			}
			
			LabelDescBlank.gameObject.SetActive(index == 0);
			list.Init(index, InitSlot);
		}

		void InitSlot(ScrollListItem item, int index)
		{
			LandmarkExpUpSlot slot = item as LandmarkExpUpSlot;
			// SortedList iterates in key order, so each index maps to a fixed entry. With group A
			// holding 2 ids and group B holding 3, index 3 skips A (3 - 2 = 1) and lands on B's
			// second id.
			foreach (var v in itemList) { // 딕셔너리 <key = 장식 dataId, Value = string(Id) 리스트으로 되있음>
				var count = v.Value.Count;
				if (count <= index) { // 생성된 개수보다 index 값이 더 크다면
					index -= count; // 현재 리스트 개수만큼 index 감
					continue;
				}
				// 현재 인댁스가 리스트개수보다 낮을 경우
				string dataId = v.Key; 
				string objId = v.Value[index];
				slot.Id = objId;
				UIHelper.SetDecoIcon(slot.IconDeco, dataId, 0.75f);			
				// Keeps the check mark on a redrawn slot whose id is already selected.
				slot.IconCheck.gameObject.SetActive(selectedList.Contains(slot.Id));
				return;
			}
		}
		
		public void Close()
		{
			UIManager.Instance.Close(this);
		}
		
		public bool OnSelect(string objId)
		{
			FacilityModel model;
			FacilityData data;
			// Same eligibility rule as FindDecos: the decoration needs an exp value above zero in
			// IntParams[1].
			if (User.Instance.Facility.TryGetValue(objId, out model) == false || ConstData.Instance.Facility.TryGetValue(model.DataId, out data) == false || data.IntParams == null || data.IntParams.Count < 2 || data.IntParams[1] <= 0) {
				return false;
			}
			
			bool isTweening = selectedList.Contains(objId) == false; // true는 선택되었으니까 false는 해제
			if (isTweening == false) { // 선택 해제
				selectedList.Remove(objId);
				selectedExp -= data.IntParams[1];
				selectedGold -= (data.IntParams[1] * goldCalcParam1) + goldCalcParam2;
			} else { // 선택
				
				string message = null;
				if (selectedList.Count >= 10) { // 개수 초과
					message = L.Get("Landmark.Exp.LimitSelect");
					isTweening = false;
				} else if ((this.model.Exp + selectedExp) >= landmarkData.Exp) {
					message = L.Get("Landmark.Exp.LimitExp");
					isTweening = false;
				}
				
				if (isTweening == true) {
					selectedList.Add(objId);
					selectedExp += data.IntParams[1];
					selectedGold += (data.IntParams[1] * goldCalcParam1) + goldCalcParam2;
				} else if ((Time.time - floatingMessageTime) >= 3.0f && string.IsNullOrEmpty(message) == false) {
					floatingMessageTime = Time.time;
					FloatingMessage.Create(message);
				}
			}
			
			SetParams();
			// True only when the id was just added; a deselection or a refusal returns false, so
			// the slot hides its check mark.
			return isTweening;
		}
		
		void SetParams()
		{
			// Once the target is reached, the bar and label are held at full instead of showing
			// the overflow.
			if ( (selectedExp + model.Exp) >= landmarkData.Exp) {
				LabelExp.text = string.Format("{0}/{1}", (float)landmarkData.Exp, (float)landmarkData.Exp);
				ProgressFake.value = 1f;
			} else {
				LabelExp.text = string.Format("{0}/{1}", selectedExp + model.Exp, landmarkData.Exp);
				ProgressFake.value = (float)(selectedExp + model.Exp) / (float)landmarkData.Exp;
			}
			
			LabelEarn.text = string.Format("+{0}", selectedExp);
			LabelGold.text = selectedGold.ToString();
		}

		public void OnExpUp()
		{
			if ( selectedList.Count <= 0 ) {
				return;
			}

			LandmarkExpUpConfirmUI ui = UIManager.Instance.Open<LandmarkExpUpConfirmUI>();
			if ( ui != null ) {
				ui.MainUI = this;
				ui.Init(selectedList, selectedGold);
			}
		}

		public void OnConfirm()
		{
			UIManager.Instance.ShowIndicator();
			StartCoroutine(ConfirmCorourine());
		}

		public IEnumerator ConfirmCorourine()
		{
			FacilityLandmarkExpUpAction action = new FacilityLandmarkExpUpAction(User.Instance.Context, objId, selectedList, selectedExp);
			action.GameObject = gameObject;

			// Level and exp are read before the request, so the later popups can compare against
			// the values from before the request.
			int curLevel = model.Level;
			int curExp = model.Exp;
			ActionHelper<Response.ResponseLandmarkExpUp> helper = new ActionHelper<Response.ResponseLandmarkExpUp>(action, false, false);
			yield return helper.StartCoroutine((response) => {
				if ( User.Instance.Facility.ContainsKey(response.LandmarkId) ) {
					User.Instance.Facility[response.LandmarkId] = response.LandmarkModel;
				}
				model = User.Instance.Facility[response.LandmarkId];

				// 탐험 촉진 사용한 장식 뉴카운트 체크
				foreach ( var spendObj in response.SpendObjectIdList ) {
					if ( User.Instance.Facility.ContainsKey(spendObj) ) {
						// Each spent decoration's data id is read from its entry for the new-count
						// tracker before the entry is removed; the count is refreshed once after
						// the loop.
						FarmUI.Instance.bottom.deco.IsNewDeco(User.Instance.Facility[spendObj].DataId, true);
					}
					User.Instance.Facility.Remove(spendObj);
				}
				FarmUI.Instance.bottom.deco.UpdateNewCountDeco();
				
				UIManager.Instance.HideIndicator();
				if ( InfoUI != null ) {
					UIManager.Instance.Close(InfoUI);
				}
				UIManager.Instance.Close(this);

				model = User.Instance.Facility[objId];
				bool isLevelUp = model.Level > curLevel;
				LandmarkExpUpAnimUI ui = UIManager.Instance.Open<LandmarkExpUpAnimUI>();
				if ( ui != null ) {
					// level up이면 exp, level을 업데이트 되기 전의 값으로 넘기므로 user 데이터 수정한 다음 넘김
					ui.Init(objId, model.DataId, curExp, curLevel, isLevelUp);
				}
				return true;
			}, (response) => {
				UIManager.Instance.HideIndicator();
				return false;
			}, false);
		}
	}
}
