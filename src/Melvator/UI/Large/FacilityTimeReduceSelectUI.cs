/*
 * Lets the player choose which factory a decoration's time reduction applies to. InitCoroutine
 * builds one slot for each factory facility with track 0, ordered by data id, and preselects the
 * factory that already stores this decoration's id. It also shows the decoration icon, the
 * landmark stars and the reduction percent. Slot clicks toggle a single selection held in
 * selectedIdx and selectedFactoryObjectId. OnApply sends that selection to the server only when it
 * differs from the current one. While the applied factory still has unfinished production,
 * selection and apply are locked.
 */
namespace Melvator.UI.Large {
	using UnityEngine;
	using Melvator;
	using System.Collections.Generic;
	using Melvator.Farm;
	using Melvator.Model;
	using Melvator.Response;
	using Melvator.Types;
	using Melvator.UI.Slot;
	using Melvator.Data;
	using System.Collections;
	using Melvator.UI.small;
	using Melvator.GameAction.Factory;
	using Melvator.Action;

	/// <summary>
	/// Facility time reduce select UI.
	/// </summary>
	public class FacilityTimeReduceSelectUI : UIBase {
		public GameObject Slot;
		public UIGrid Grid;
		public UISprite IconDeco;
		public UIGrid GridStar;
		public List<GameObject> Stars;
		public UISprite IconFacility;
		public UILabel LabelWarning;
		public GameObject LabelSelect;
		public GameObject Effect;
		public GameObject EffectLight;

		public GameObject ContainerSelect;
		public UILabel LabelName;
		public UILabel LabelTimeReduce;

		public TweenRotation TweenRotate;

		public GameObject ContainerNoSelect;
		public UILabel LabelTimeReduceNoSelect;

		public GameObject BtnApply;
		public GameObject NoBtnApply;

		/// <summary>
		/// Scale tweens on the factory icon, cached by Init and retargeted by tween group in
		/// OnClickSlot.
		/// </summary>
		private TweenScale[] tweenScale;

		private List<FacilityTimeReduceSlot> slots;

		private FacilityModel decoModel;
		private string decoObjectId;
		/// <summary>
		/// True when the factory that currently holds the reduction has unfinished production;
		/// OnClickSlot and OnApply return early while it is set.
		/// </summary>
		private bool isAppliedFactoryProducing;
		
		/// <summary>
		/// Position of the chosen slot in slots, or -1 when no slot is chosen.
		/// </summary>
		private int selectedIdx = -1;
		private string selectedFactoryObjectId;

		/// <summary>
		/// 닫기 버튼 클릭
		/// </summary>
		public void OnClose() {
			UIManager.Instance.Close(this);
		}

		/// <summary>
		/// 초기화
		/// </summary>
		public void Init(string decoObjectId, FacilityModel decoModel, FacilityModel appliedFactoryModel,
			int timeReducePercent) {
			// The tween components are cached right away; the rest of setup runs in InitCoroutine.
			this.tweenScale = this.IconFacility.GetComponents<TweenScale>();
			this.StartCoroutine(this.InitCoroutine(decoObjectId, decoModel, appliedFactoryModel, timeReducePercent));
		}

		private IEnumerator InitCoroutine(string decoObjectId, FacilityModel decoModel, FacilityModel appliedFactoryModel,
			int timeReducePercent) {
			this.decoModel = decoModel;
			this.decoObjectId = decoObjectId;

			this.isAppliedFactoryProducing = false;
			if(appliedFactoryModel != null) {
				int completedCount = appliedFactoryModel.GetCompletedCount(User.Instance);
				// Unfinished jobs are the queued jobs minus the completed ones: 3 queued with 1
				// completed leaves 2, so the applied factory counts as producing.
				int remainCount = appliedFactoryModel.Producing.Count - completedCount;
				this.isAppliedFactoryProducing = remainCount > 0;	
			}

			List<Facility> facilities = new List<Facility>();
			foreach(KeyValuePair<string, Facility> e in Farm.Instance.Terrain.Facilities) {
				Facility facility = e.Value;

				if(facility.Data.Type != FacilityType.Factory) {
					continue;
				}

				// Only factories with track 0 are offered.
				if(facility.Data.Track != 0) {
					continue;
				}

				facilities.Add(facility);
			}

			// Slots follow data id order rather than dictionary order.
			facilities.Sort((Facility x, Facility y) =>
				x.DataId.CompareTo(y.DataId)
			);

			int idx = 0;
			this.slots = new List<FacilityTimeReduceSlot>();
			for(int i = 0; i < facilities.Count; i++) {
				Facility facility = facilities[i];
				
				GameObject newGo = NGUITools.AddChild(this.Grid.gameObject, this.Slot);
				newGo.SetActive(true);
				FacilityTimeReduceSlot slot = newGo.GetComponent<FacilityTimeReduceSlot>();

				// A slot is preselected when its factory stores this decoration's object id. With
				// an empty decoration id, nothing is preselected.
				bool isAppliedFacility = !string.IsNullOrEmpty(decoObjectId)
					&& decoObjectId.Equals(facility.Model.TimeReduceDecoObjectId);

				if(isAppliedFacility) {
					this.selectedFactoryObjectId = facility.ObjectId;
					this.selectedIdx = idx;
				}
				// idx matches the slot's position in slots, which OnClickSlot uses to tick the
				// right check mark.
				slot.SetInfo(this, idx++, decoObjectId, decoModel.DataId, facility, 
					this.isAppliedFactoryProducing, isAppliedFacility);
				this.slots.Add(slot);
			}

			this.Grid.Reposition();

			// The remaining setup runs one frame later.
			yield return null;

			FacilityData data = null;
			LandmarkData landmarkData = null;
			// A landmark decoration takes its icon from the landmark entry that matches both its
			// data id and its level. Other decorations, or a landmark with no matching level, use
			// the plain deco icon.
			if(ConstData.Instance.Facility.TryGetValue(decoModel.DataId, out data)
				&& data.DecoType == DecoType.Landmark) {
				landmarkData = ConstData.Instance.Landmark.Find(t =>
					t.DataId == decoModel.DataId && t.Level == decoModel.Level);
			}

			if(landmarkData == null) {
				UIHelper.SetDecoIcon(this.IconDeco, decoModel.DataId, 0.8333333f, false, false);
			} else {
				UIHelper.SetDecoIcon(this.IconDeco, landmarkData.DataId, landmarkData.PrefabIdx, 0.8333333f, false, false);
			}

			if(appliedFactoryModel != null) {
				// The fish farm icon is drawn at 0.8 and every other factory at 1.1; OnClickSlot
				// uses the same pair for its tween scales.
				float endScale = appliedFactoryModel.DataId == Define.FishFarmId ? 0.8f : 1.1f;
				UIHelper.SetFacilityIcon(this.IconFacility, appliedFactoryModel.DataId, endScale);
				this.LabelName.text = L.Facility(appliedFactoryModel.DataId);
			}

			this.LabelTimeReduce.text = L.Format("TimeReduce.2", timeReducePercent);
			this.LabelTimeReduceNoSelect.text = L.Format("TimeReduce.2", timeReducePercent);
			this.UpdateSelectUI(appliedFactoryModel != null);
			// Apply is offered at first only when a factory already holds the reduction and is
			// idle. A later slot click, possible only while idle, turns it on.
			this.BtnApply.SetActive(appliedFactoryModel != null && !this.isAppliedFactoryProducing);
			this.NoBtnApply.SetActive(appliedFactoryModel == null || this.isAppliedFactoryProducing);

			for(int i = 0; i < this.Stars.Count; i++) {
				this.Stars[i].SetActive(true);
			}

			// data is always set when landmarkData is, because the landmark lookup runs only after
			// the facility data was found. Ranks above 3 drop by 3, and 3 minus that many stars
			// are hidden from the front: rank 5 becomes 2 and hides Stars[0].
			if(landmarkData != null) {
				int rank = (int)data.Rank;
				if(rank > 3) {
					rank -= 3;
				}

				for(int i = 0; i < 3 - rank; i++) {
					this.Stars[i].gameObject.SetActive(false);
				}

				// The star grid is repositioned a frame later, after the hidden stars have been
				// deactivated.
				this.StartCoroutine(this.GridCoroutine(this.GridStar));
			}
		}

		private IEnumerator GridCoroutine(UIGrid grid) {
			yield return null;

			if(grid != null) {
				grid.Reposition();
			}

			yield return null;
		}

		public void OnClickSlot(int index, string objectId, string dataId) {
			if(this.isAppliedFactoryProducing) {
				return;
			}

			// Clicking the already selected slot clears the selection.
			bool isSelect = this.selectedIdx != index;

			if(isSelect) {
				this.selectedIdx = index;
				this.selectedFactoryObjectId = objectId;

				UIHelper.SetFacilityIcon(this.IconFacility, dataId, 1f);

				if(this.tweenScale != null && this.tweenScale.Length > 0) {
					// Group 1 shrinks from the target scale by 0.2, group 2 grows back, and group
					// 3 restarts toward the target. A fish farm uses 0.8 and 0.6; other factories
					// use 1.1 and 0.9.
					float scale = dataId == Define.FishFarmId ? 0.8f : 1.1f;

					for(int i = 0; i < this.tweenScale.Length; i++) {
						TweenScale tween = this.tweenScale[i];
						
						if(tween.tweenGroup == 1) {
							tween.from = new Vector3(scale, scale, 1f);
							tween.to = new Vector3(scale - 0.2f, scale - 0.2f, 1f);
						} else if(tween.tweenGroup == 2) {
							tween.from = new Vector3(scale - 0.2f, scale - 0.2f, 1f);
							tween.to = new Vector3(scale, scale, 1f);
						} else if(tween.tweenGroup == 3) {
							tween.ResetToBeginning();
							tween.to = new Vector3(scale, scale, 1f);
							tween.PlayForward();
						}
					}
				}

				if(this.TweenRotate != null) {
					this.TweenRotate.ResetToBeginning();
					this.TweenRotate.PlayForward();
				}

				this.LabelName.text = L.Facility(dataId);
				this.UpdateSelectUI(true);
			} else {
				this.selectedIdx = -1;
				// Deselecting leaves an empty id, and OnApply still sends it when the decoration
				// currently has a factory.
				this.selectedFactoryObjectId = string.Empty;

				this.IconFacility.spriteName = string.Empty;

				this.UpdateSelectUI(false);
			}

			// After any click the apply button is shown, even when the click restored the original
			// choice; in that case OnApply just closes.
			this.BtnApply.SetActive(true);
			this.NoBtnApply.SetActive(false);

			// With selectedIdx at -1, every check mark is cleared.
			for(int i = 0; i < this.slots.Count; i++) {
				this.slots[i].Check.SetActive(i == this.selectedIdx);
			}
		}

		public void OnApply() {
			if(this.isAppliedFactoryProducing) {
				return;
			}

			if(this.decoModel != null) {
				// No request is sent when nothing changed: either neither the decoration nor the
				// selection names a factory, or both name the same factory.
				if((string.IsNullOrEmpty(this.decoModel.TimeReduceFacilityObjectId) && string.IsNullOrEmpty(this.selectedFactoryObjectId))
					|| (!string.IsNullOrEmpty(this.decoModel.TimeReduceFacilityObjectId)
					&& this.decoModel.TimeReduceFacilityObjectId.Equals(this.selectedFactoryObjectId))) {
					this.OnClose();
					return;
				}
			}

			this.StartCoroutine(this.OnApplyCoroutine());
		}

		private IEnumerator OnApplyCoroutine() {
			// The indicator is hidden again in both callbacks.
			UIManager.Instance.ShowIndicator();

			FactorySetTimeReduceAction action = new FactorySetTimeReduceAction(User.Instance.Context, decoObjectId,
				selectedFactoryObjectId);
			action.GameObject = this.gameObject;

			ActionHelper<ResponseFacility>helper = new ActionHelper<ResponseFacility>(action);
			yield return helper.StartCoroutine(response => {
				UIManager.Instance.HideIndicator();

				AlertUI ui = UIManager.Instance.Open<AlertUI>();
				if(ui != null) {
					ui.Show(L.Get("Alert.Change.Ok", true));
				}

				// The window closes first. Effects play only when a factory was chosen and both it
				// and the decoration are still on the terrain.
				this.OnClose();

				if(!string.IsNullOrEmpty(this.selectedFactoryObjectId)
					&& Farm.Instance.Terrain.Facilities.ContainsKey(this.decoObjectId)
					&& Farm.Instance.Terrain.Facilities.ContainsKey(this.selectedFactoryObjectId)) {
					Deco deco = Farm.Instance.Terrain.Facilities[this.decoObjectId].GetComponent<Deco>();
					Factory factory = Farm.Instance.Terrain.Facilities[this.selectedFactoryObjectId].GetComponent<Factory>();
					
					if(factory != null) {
						factory.ShowFacilityTimeReduceEffect();
					}
					
					if(deco != null) {
						deco.ShowFacilityTimeReduceEffect();
					}
				}

				return true;
			}, response => {
				UIManager.Instance.HideIndicator();

				// A NotEmpty result shows the producing alert and returns true; any other failure
				// returns false.
				if(response.Result == ResultType.NotEmpty) {
					AlertUI ui = UIManager.Instance.Open<AlertUI>();
					if(ui != null) {
						ui.Show(L.Get("Alert.Factory.Producing"));
					}

					return true;
				}

				return false;
			});
		}

		private void UpdateSelectUI(bool isSelected) {
			this.ContainerSelect.SetActive(isSelected);
			this.ContainerNoSelect.SetActive(!isSelected);

			if(this.LabelWarning != null) {
				this.LabelWarning.text = !isSelected
					? L.Get("TimeReduce.WarningNoSelect")
					: L.Get("TimeReduce.WarningSelect");
			}
		}
	} // End of class FacilityTimeReduceSelectUI.
} // End of namespace Melvator.UI.Large.
