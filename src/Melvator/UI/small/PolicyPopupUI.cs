/*
 * Shows the policy-agreement popup: Init fills the title, the numbered body labels and the agree
 * button from localized strings, and the two policy buttons open the SDK's agreement screens.
 * OnAgree asks the SDK to record agreement, then plays a 0.2 s shrink-and-fade and runs the stored
 * callback before destroying the popup.
 */
using System.Collections.Generic;
using Melvator.Helper.SDKHelper;
using Melvator.UnityUtils;
using Melvator.UI.small;
using UnityEngine;
using System.Collections;
using Melvator.UI;

namespace Melvator.UI.small
{
	public class PolicyPopupUI : MonoBehaviour
	{
		public UILabel LabelTitle;
		public List<UILabel> LabelText;
		public UILabel LabelBtnOk;
		
		private EventDelegate callback;

		public void OnClose()
		{
			StartCoroutine(OnCloseCoroutine());
		}

		IEnumerator OnCloseCoroutine()
		{
			TweenScale tweenScale = GetComponent<TweenScale>();
			TweenAlpha tweenAlpha = GetComponent<TweenAlpha>();

			tweenAlpha.duration = 0.2f;
			
			tweenScale.PlayForward();
			tweenAlpha.PlayReverse();

			// The wait matches the 0.2 s alpha duration set above, so the callback runs only after
			// the fade ends.
			yield return new WaitForSeconds(0.2f);

			// SetCallback must have been called before the popup closes, because the callback is
			// executed with no null check.
			callback.Execute();
			
			Destroy(gameObject);
		}

		public void Init()
		{
			LabelTitle.text = L.Get ("Title.Policy");

			for (int i = 0, max = LabelText.Count; i < max; ++i)
			{
				// Body keys follow the list index, so three labels read "Text.Policy.0" to
				// "Text.Policy.2".
				LabelText[i].text = L.Get(string.Format("Text.Policy.{0}", i));
			}

			LabelBtnOk.text = L.Get("Btn.Agree");
		}

		public void SetCallback(EventDelegate callback)
		{
			this.callback = callback;
		}
		
		public void OnClickUsePolicy () 
		{
			SDKFactory.GetSDK().ShowAgreement(AgreementType.UsePolicy);
		}

		public void OnClickPrivacyPolicy()
		{
			SDKFactory.GetSDK().ShowAgreement(AgreementType.PrivacyPolicy);
		}
		
		public void OnAgree()
		{
            SDKHelper sdkHelper = SDKFactory.GetSDK();
            sdkHelper.Agree(() =>
            {
                Melvator.UnityUtils.GameSettings.IsPolicyAgreed = true;
                OnClose();
            },
            (error) =>
            {
                Debug.LogError("SDK ERROR" + error.message);
                OnClose();
            });
        }
	}
}
