/*
 * Popup shown when landmark exp rose without a level-up; it shows the exp before and after, plus
 * the landmark icon. Closing it, including when Init fails, reopens LandmarkInfoUI in exp mode for
 * the same object.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Types;

using Melvator.UI.Large;

namespace Melvator.UI.small
{
	public class LandmarkExpUpResultUI : UIBase 
	{
		public UISprite IconDeco;
		public UILabel LabelLeftExp;
		public UILabel LabelRightExp;

		FacilityModel model;
		LandmarkData landmarkData;
		string objectId;
		
		// 경험치만 증가되었을 경우 팝업
		public void Init( string objectId, int oldExp )
		{
			this.objectId = objectId;
			if ( !User.Instance.Facility.TryGetValue(objectId, out model)
			  || !User.Instance.TryGetLandmarkData(model, out landmarkData) ) {
				OnClose();
				return;
			}

			LabelLeftExp.text = string.Format("{0}", oldExp);
			// Reads the model held in User, which the exp-up response has already replaced.
			LabelRightExp.text = string.Format("{0}", model.Exp);
			UIHelper.SetDecoIcon(IconDeco, landmarkData.DataId, landmarkData.PrefabIdx, 1.5f);
		}

		public override void OnBackBtn()
		{
			OnClose();
		}
		
		public void OnClose()
		{
			UIManager.Instance.Close(this);
			LandmarkInfoUI ui = UIManager.Instance.Open<LandmarkInfoUI>();
			if ( ui != null ) {
				ui.InitExp(objectId);
			}
		}
	}
}
