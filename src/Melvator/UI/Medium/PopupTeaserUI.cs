/*
 * Shows the illustration, name and required level of a facility that is still locked. When no
 * texture is found at UI/Texture/<filename>.png, the popup closes itself and shows a floating
 * message with the required level instead.
 */
using UnityEngine;

namespace Melvator.UI.Medium
{
	public class PopupTeaserUI : UIBase
	{
		public UILabel Title;
		public UITexture Illust;
		public UILabel Label;

		// 閉じるボタン▲.
		public void Close()
		{
			UIManager.Instance.Close(this);
		}


		// 初期化.
		public void Init(string dataId ,int unlockLevel,string filename)
		{
			// イラスト読み込み.
			var path = string.Format("UI/Texture/{0}.png",filename);
			Illust.mainTexture = Assets.Load<Texture2D>(path);

			// イラストが無かった場合
			if(Illust.mainTexture == null)
			{
				Close();
				Melvator.UI.Screen.FloatingMessage.Create(L.Format("Tooltip.Open.RequireUserLevel",unlockLevel));
				return;
			}

			// 施設名設定.
			Title.text = L.Facility (dataId);
			// 必要レベル設定.
			Label.text = L.Format (string.Format ("OpenLevel.{0}", dataId), unlockLevel);
		}
	}
}
