/*
 * Asks whether push notices are wanted. Accepting turns on every notice category in PlayerPrefs
 * and stops further asking. Rejecting only closes the popup, except on Android, where rejections
 * are counted.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.Context;
using Melvator.Util;
using Melvator.UnityUtils;


public class PushConfirmUI : UIBase {
	public UILabel label;
	
	public void OnOk()
	{
		// Every notice category is stored as 1, and the values are saved to disk at once.
		PlayerPrefs.SetInt("IsNoticeField", 1);
		PlayerPrefs.SetInt("IsNoticeLivestock", 1);
		PlayerPrefs.SetInt("IsNoticeFactoryItem", 1);
		PlayerPrefs.SetInt("IsNoticeSpecialFactoryItem", 1);
		PlayerPrefs.SetInt("IsNoticeFacility", 1);
		
		PlayerPrefs.SetInt("IsNoticeAdv", 1);	
		PlayerPrefs.SetInt("IsNoticeEvent", 1);	
		PlayerPrefs.SetInt("IsNoticeGeneral", 1);
		PlayerPrefs.Save();
		
		GameSettings.IsEndAskPush = true;
		PushConfirmChecker.IsOpened = false;
		UIManager.Instance.Close(this);
	}
	
	public void OnReject()
	{
		if (Melvator.Version.OSType == Melvator.Types.OSType.Android)
		{
			//안드로이드는 강제로 5회 거부되어질 시 묻지 않는다			
			GameSettings.PushRejectCount++;
			
			// The check is strict, so asking stops on the sixth rejection, when the count reaches
			// 6.
			if (GameSettings.PushRejectCount > 5)
			{
				GameSettings.IsEndAskPush = true;
			}
		}
		
		PushConfirmChecker.IsOpened = false;
		UIManager.Instance.Close(this);
	}
	
	public void SetLabel(string str)
	{
		if (null == label)
			return;

		label.text = str;
	}
}
