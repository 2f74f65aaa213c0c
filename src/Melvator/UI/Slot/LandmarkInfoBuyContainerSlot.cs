/*
 * Base panel for a landmark info popup that compares two landmark levels side by side. Init takes
 * a facility data id and loads its facility data and every landmark row for it, sorted by
 * ascending level. It shows the lowest level on the left and the highest on the right, and closes
 * MainUI if anything is missing. The Ok and Cancel buttons forward to MainUI.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Farm;
using Types=Melvator.Types;

using Melvator.UI.Large;

namespace Melvator.UI.Slot
{
	public class LandmarkInfoBuyContainerSlot : MonoBehaviour 
	{
		public UISprite IconLeft;
		public UISprite IconRight;
		public UILabel LabelLevLeft;
		public UILabel LabelLevRight;
		public UILabel LabelTimeLeft;
		public UILabel LabelTimeRight;
		public UILabel LabelDP1Left;
		public UILabel LabelDP1Right;
		
		public UILabel LabelTitle;
		
		public LandmarkInfoUI MainUI;
		
		protected string objectId;
		protected string dataId;
		protected FacilityData facilityData;
		protected List<LandmarkData> landmarkList;

		public virtual void Init(string Id)
		{
			dataId = Id;
			GetLandmarkData();
			if (facilityData == null || landmarkList == null || landmarkList.Count <= 0) {
				UIManager.Instance.Close(MainUI);
				return;
			}
			
			LabelTitle.text = L.Format("Landmark.Info.Title", landmarkList[0].Level, L.Facility(landmarkList[0].DataId));
			FillLeft(landmarkList[0]);
			FillRight(landmarkList[landmarkList.Count-1]);
		}

		protected void GetLandmarkData()
		{
			ConstData.Instance.Facility.TryGetValue(dataId, out facilityData);
			landmarkList = ConstData.Instance.Landmark.FindAll(t => t.DataId == dataId);
			if ( landmarkList != null ) {
				// Sorting puts the lowest level at index 0 and the highest at the end, which Init
				// relies on for the left and right columns.
				landmarkList.Sort((lhs, rhs) => {
					return lhs.Level.CompareTo(rhs.Level);
				});
			}
		}

		protected void FillLeft(LandmarkData data, float IconScale = 1.75f)
		{
			if ( LabelLevLeft != null ) {
				LabelLevLeft.text = string.Format("Lv. {0}", data.Level);
			}
			
			// Each shown value adds the facility's base to the level's bonus. For example, base
			// GreenPoint 10 plus level GreenPoint 4 shows 14, and IntParams[0] of 5 plus Reduce 10
			// shows "15%". A missing IntParams entry counts as 0.
			int dp = facilityData.GreenPoint + data.GreenPoint;
			LabelDP1Left.text = string.Format("{0}", dp);

			int reduceTime = (facilityData.IntParams != null && facilityData.IntParams.Count >= 1) ? facilityData.IntParams[0] : 0;
			reduceTime += data.Reduce;
			LabelTimeLeft.text = string.Format("{0}%", reduceTime);

			UIHelper.SetDecoIcon(IconLeft, data.DataId, data.PrefabIdx, IconScale);
		}
		
		protected void FillRight(LandmarkData data, float IconScale = 1.75f)
		{
			if ( LabelLevRight != null ) {
				LabelLevRight.text = string.Format("Lv. {0}", data.Level);
			}
			
			int dp = facilityData.GreenPoint + data.GreenPoint;
			LabelDP1Right.text = string.Format("{0}", dp);
		
			int reduceTime = (facilityData.IntParams != null && facilityData.IntParams.Count >= 1) ? facilityData.IntParams[0] : 0;
			reduceTime += data.Reduce;
			LabelTimeRight.text = string.Format("{0}%", reduceTime);
			
			UIHelper.SetDecoIcon(IconRight, data.DataId, data.PrefabIdx, IconScale);
		}
		
		public void OnClickOk()
		{
			MainUI.OnBuy();
		}
		
		public void OnClickCancel()
		{
			MainUI.OnClose();
		}
	}
}
