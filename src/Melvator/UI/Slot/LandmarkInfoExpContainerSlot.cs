/*
 * Variant of the info panel for an owned landmark. Init takes a facility object id, compares its
 * current level with the next one and adds an exp bar. It closes MainUI when the object is missing
 * or either level row is not found.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Model;
using Melvator.Farm;
using Types=Melvator.Types;

using Melvator.UI.Large;

namespace Melvator.UI.Slot
{
	public class LandmarkInfoExpContainerSlot : LandmarkInfoBuyContainerSlot 
	{
		public UILabel LabelExp;
		public UISprite IconBottom;
		public UIProgressBar ProgressExp;

		LandmarkData curData;
		LandmarkData nextData;
		FacilityModel model;
		
		public override void Init(string Id)
		{
			objectId = Id;
			if ( !User.Instance.Facility.TryGetValue(objectId, out model) ) {
				UIManager.Instance.Close(MainUI);
				return;
			}
			dataId = model.DataId;
			GetLandmarkData();

			curData = landmarkList.Find(t => t.Level == model.Level);
			nextData = landmarkList.Find(t => t.Level == model.Level + 1);
			if ( curData == null || nextData == null ) {
				UIManager.Instance.Close(MainUI);
				return;
			}
				
			LabelTitle.text = L.Format("Landmark.Info.Title", model.Level, L.Facility(model.DataId));
			FillLeft(curData);
			FillRight(nextData);

			FillProgress();
		}

		void FillProgress()
		{
			UIHelper.SetDecoIcon(IconBottom, curData.DataId, curData.PrefabIdx, 0.75f);
			
			// Zero required exp is shown as full rather than dividing by zero; otherwise, e.g., 30
			// of 120 gives 0.25 and "30/120".
			if ( curData.Exp == 0 || nextData == null ) {
				ProgressExp.value = 1f;
				LabelExp.text = string.Empty;
			} else {
				ProgressExp.value = (float)model.Exp / (float)curData.Exp;
				LabelExp.text = string.Format("{0}/{1}", model.Exp, curData.Exp);
			}
		}
	}
}
